/*
 * A Xamarin.Forms picker control whose bindable properties back an inner Picker defined in XAML.
 * Setting the two-way SelectedItem stores a display name taken from the item's ToString or
 * NullValue, then raises SelectedItemChanged with the item's position in ItemsSource. Calling
 * Focus or tapping the frame focuses the inner picker, and its unfocus is relayed through
 * Unfocused.
 */
using System;
using System.Collections;
using System.Linq;
using Dorrivan.DeviceAppEvo.Views.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomPicker
    {
	    public static readonly BindableProperty ItemsSourceProperty =
		    BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CustomPicker));

	    public static readonly BindableProperty NullValueProperty =
		    BindableProperty.Create(nameof(NullValue), typeof(string), typeof(CustomPicker), null, 
			    propertyChanged: OnNullValueChanged);

	    public static readonly BindableProperty SelectedItemProperty =
		    BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CustomPicker), null, BindingMode.TwoWay,
			    propertyChanged: OnSelectedItemChanged);

	    public static readonly BindableProperty SelectedItemNameProperty =
		    BindableProperty.Create(nameof(SelectedItemName), typeof(string), typeof(CustomPicker));

	    public static readonly BindableProperty TitleProperty =
		    BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomPicker));

	    public event EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;
	    public event Action<View> Unfocused;

	    public CustomPicker()
		{
			InitializeComponent();
		}

	    public IEnumerable ItemsSource
	    {
		    get => (IEnumerable) GetValue(ItemsSourceProperty);
		    set => SetValue(ItemsSourceProperty, value);
	    }

	    public string NullValue
	    {
		    get => (string)GetValue(NullValueProperty);
		    set => SetValue(NullValueProperty, value);
	    }

	    public object SelectedItem
	    {
		    get => GetValue(SelectedItemProperty);
		    set => SetValue(SelectedItemProperty, value);
	    }

	    public string SelectedItemName
	    {
		    // An unset name reads as NullValue, so a change to NullValue must also notify
		    // SelectedItemName.
		    get => (string)GetValue(SelectedItemNameProperty) ?? NullValue;
		    set => SetValue(SelectedItemNameProperty, value);
	    }
	    public string Title
	    {
		    get => (string)GetValue(TitleProperty);
		    set => SetValue(TitleProperty, value);
	    }

	    public void Focus()
	    {
		    Picker.Focus();
	    }

	    /// <summary>
	    /// Raises Unfocused with this control as the sender rather than the inner picker.
	    /// </summary>
	    protected virtual void InvokeUnfocused()
	    {
		    Unfocused?.Invoke(this);
	    }

		private static void OnNullValueChanged(BindableObject bindable, object oldvalue, object newvalue)
	    {
		    var ctl = bindable as CustomPicker;
		    // Only raises a notification: the stored name is not rewritten, and the getter's
		    // fallback supplies the new NullValue text.
		    ctl?.OnPropertyChanged(nameof(SelectedItemName));
	    }

		private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
	    {
		    var ctl = bindable as CustomPicker;
		    if (ctl != null)
		    {
			    // A null item stores the NullValue in effect at this moment, so a later NullValue
			    // change does not replace this stored text.
			    ctl.SelectedItemName = newValue?.ToString() ?? ctl.NullValue;
			    // The index is found by copying ItemsSource into a list on each change. For items
			    // ["A","B"] and "B" it gives 1; a missing item gives -1, and a null ItemsSource
			    // leaves null, which the next line turns into -1.
			    int? selectedIndex = ctl.ItemsSource?.Cast<object>().ToList().IndexOf(newValue);
			    ctl.SelectedItemChanged?.Invoke(ctl, new SelectedItemChangedEventArgs(newValue, selectedIndex ?? -1));
		    }
			
	    }

		private void ClickableFrame_OnClick(object sender, EventArgs e)
		{
			Picker.Focus();
		}

		private void OnPickerUnfocused(object sender, FocusEventArgs e)
	    {
		    InvokeUnfocused();
	    }

		private void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
		{
		}
    }
}
