using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// A table view whose section headers are drawn in GroupHeaderColor.
    /// </summary>
    public class ColoredTableView : TableView
    {
        public static readonly BindableProperty GroupHeaderColorProperty = BindableProperty.Create(nameof(GroupHeaderColor), typeof(Color), typeof(ColoredTableView), Color.Default);

        public Color GroupHeaderColor
        {
            get { return (Color)GetValue(GroupHeaderColorProperty); }
            set { SetValue(GroupHeaderColorProperty, value); }
        }
    }
}
