/*
 * Renders the items of a HelpImage sequence as views stacked in a StackLayout, creating one view
 * per item from ItemTemplate. Each item is wrapped in a HelpImageViewModel together with its
 * position, and that wrapper becomes the view's binding context. The stack is rebuilt only when
 * Items is set to a non-null value, so ItemTemplate has to be set before Items.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dorrivan.DeviceAppEvo.Views.Support;



namespace Dorrivan.DeviceAppEvo.Views.Assistant.AssistantAddDeviceHelp
{
    /// <summary>
    /// Implementation of a ItemsControl, that is suitable for small amount of items and supports dynamic resources.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpImageList : ContentView
    {
        /// <summary>
        /// Its change handler rebuilds every child view, and setting it to null leaves the current
        /// views in place.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(propertyName: "Items",
                                                                                        returnType: typeof(IEnumerable<HelpImage>),
                                                                                        declaringType: typeof(HelpImageList),
                                                                                        defaultBindingMode: BindingMode.OneWay,
                                                                                        propertyChanged: OnItemsChanged);

        /// <summary>
        /// It has no change handler, so replacing the template later does not rebuild views that
        /// already exist.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(propertyName: "ItemTemplate",
                                                                                               returnType: typeof(DataTemplate),
                                                                                               declaringType: typeof(HelpImageList),
                                                                                               defaultBindingMode: BindingMode.OneWay,
                                                                                               propertyChanged: null);

        public HelpImageList()
        {
            InitializeComponent();
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public IEnumerable<HelpImage> Items
        {
            get { return (IEnumerable<HelpImage>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue == null) return;

            var typedBindable = bindable as HelpImageList;
            if (typedBindable != null)
            {
                typedBindable.AddItemViews();
            }
        }

        private void AddItemViews()
        {
            // Clearing first keeps views from an earlier Items value from piling up.
            StackLayout.Children.Clear();

            // The Select index gives each wrapper its position in Items, which the last-item check
            // compares against.
            foreach (var helpImage in Items.Select((helpImage, index) => new HelpImageViewModel(helpImage, index)))
            {
                var view = CreateViewForHelpImage(helpImage);

                if (IsLastItem(helpImage))
                {
                    HideSpacer(view);
                }

                StackLayout.Children.Add(view);
            }
        }

        private View CreateViewForHelpImage(HelpImageViewModel helpImage)
        {
            // The template's root must be a View, and each call yields a fresh instance for each
            // item.
            var itemView = ItemTemplate.CreateContent() as View;
            itemView.BindingContext = helpImage;

            return itemView;
        }

        private void HideSpacer(View view)
        {
            // The template must contain an element named "BoxView", which here acts as the spacer
            // between items.
            var box = view.FindByName<BoxView>("BoxView");

            box.IsVisible = false;
        }

        private bool IsLastItem(HelpImageViewModel helpImage)
        {
            // For three items, only the one with index 2 equals Count() - 1, so only that item
            // hides its spacer.
            return helpImage.Index == Items.Count() - 1;
        }
    }
}
