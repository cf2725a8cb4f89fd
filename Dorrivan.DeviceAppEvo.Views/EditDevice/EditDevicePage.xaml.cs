/*
 * Edit page that keeps a bindable GridInsets in step with the base page's ContentInsets, merged
 * with a fixed 16-unit inset, and moves keyboard focus from Designation to IpAddressEntry.
 */
using Dorrivan.DeviceAppEvo.Views.CustomControls;

using Prism.Mvvm;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dorrivan.DeviceAppEvo.Views.Support.Extensions;
using Dorrivan.Libs.App.SafeAreaInsets.Contracts;

namespace Dorrivan.DeviceAppEvo.Views.EditDevice
{
  public partial class EditDevicePage : ContentPageBase
  {
    public EditDevicePage(ISafeAreaInsetsService safeAreaInsetsService) : base(safeAreaInsetsService)
    {
      InitializeComponent();
    }

    /// <summary>
    /// Defaults to a uniform 16-unit Thickness; using the const above its declaration works because
    /// const values are fixed at compile time.
    /// </summary>
    public static readonly BindableProperty GridInsetsProperty = BindableProperty.Create(
      nameof(GridInsets),
      typeof(Thickness),
      typeof(EditDevicePage),
      new Thickness(DEFAULT_INSET_THICKNESS));

    private const double DEFAULT_INSET_THICKNESS = 16.0;

    public Thickness GridInsets
    {
      get { return (Thickness)GetValue(GridInsetsProperty); }
      set { SetValue(GridInsetsProperty, value); }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
      base.OnPropertyChanged(propertyName);

      // Only a ContentInsets change recomputes GridInsets; other property names just pass through
      // to the base.
      if (propertyName == nameof(ContentInsets))
      {
        GridInsets = ContentInsets.Merge(new Thickness(DEFAULT_INSET_THICKNESS));
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      // Runs on every appearance, so returning to the page puts focus back on Designation.
      Designation.Focus();
    }

    private void OnDesignationCompleted(CustomEntry sender)
    {
      IpAddressEntry.Focus();
    }
  }
}
