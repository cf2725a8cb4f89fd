/*
 * Builds the settings table's platform-dependent rows in code, on top of sections declared in
 * XAML. The constructor loads the XAML first, then adds the Android local backup rows and a
 * DEBUG-only row. The iOS backup rows are added when the IsiCloudAvailable bindable property
 * becomes true and removed when it becomes false. Fields keep those rows between the two calls.
 * Each generated row gets localized text and a command that is bound by name against the binding
 * context.
 */
using System;
using System.Diagnostics;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Dorrivan.DeviceAppEvo.Views.Support;
using Dorrivan.Libs.App.Globalization.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.Settings
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Changes run OnIsiCloudAvailableChanged. Because the default is false, no iCloud rows
        /// exist until a binding supplies true.
        /// </summary>
        public static readonly BindableProperty IsiCloudAvailableProperty =
            BindableProperty.Create( propertyName: nameof( IsiCloudAvailable ),
                returnType: typeof( bool ),
                declaringType: typeof( SettingsPage ),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnIsiCloudAvailableChanged );

        private readonly IStringLocalizer _stringLocalizer;
        /// <summary>
        /// Both fields hold the exact instances AddiOSCells inserted, so RemoveiOSCells can take
        /// them out again. They stay null until the first add.
        /// </summary>
        private MenuCell _iCloudBackupCell;
        private MenuCell _iCloudRestoreCell;

        public SettingsPage( IStringLocalizer stringLocalizer )
        {
            _stringLocalizer = stringLocalizer;
            // Must run before AddDynamicCells, because BackupTableSection and
            // GeneralSettingsSection are created by the XAML load.
            InitializeComponent();
            AddDynamicCells();
        }

        public bool IsiCloudAvailable
        {
            get => (bool) GetValue( IsiCloudAvailableProperty );
            set => SetValue( IsiCloudAvailableProperty, value );
        }

        /// <summary>
        /// BindableProperty needs a static callback, so the type check recovers the page instance
        /// before delegating.
        /// </summary>
        private static void OnIsiCloudAvailableChanged( BindableObject bindable, object oldValue, object newValue )
        {
            if( bindable is SettingsPage page )
            {
                page.UpdateiOSCells();
            }
        }

        private void UpdateiOSCells()
        {
            if( IsiCloudAvailable )
            {
                AddiOSCells();
            }
            else
            {
                RemoveiOSCells();
            }
        }

        /// <summary>
        /// The null checks skip removal when the rows were never created.
        /// </summary>
        private void RemoveiOSCells()
        {
            if( _iCloudBackupCell != null )
            {
                BackupTableSection.Remove( _iCloudBackupCell );
            }

            if( _iCloudRestoreCell != null )
            {
                BackupTableSection.Remove( _iCloudRestoreCell );
            }
        }

        private void AddAndroidCells()
        {
            MenuCell localBackupCell = CreateCell( "Settings_LocalBackup", "LocalBackupCommand" );
            AddBackupCell( localBackupCell );

            MenuCell localRestoreCell = CreateCell( "Settings_LocalRestore", "LocalRestoreCommand" );
            AddBackupCell( localRestoreCell );
        }

        /// <summary>
        /// With Conditional("DEBUG"), calls to this method, including the one in AddDynamicCells,
        /// are dropped from non-DEBUG builds.
        /// </summary>
        [Conditional( "DEBUG" )]
        private void AddForgetMelaviewIpCell()
        {
            MenuCell forgetMelaviewIpCell = CreateCell( "Settings_ForgetMelaviewIp", "ForgetMelaviewIpCommand" );
            GeneralSettingsSection.Add( forgetMelaviewIpCell );
        }

        [Conditional( "DEBUG" )]
        private void AddOnboardingCell()
        {
            CustomSwitchCell onboardingCell = new CustomSwitchCell {Text = "Debug: Onboarding anzeigen"};
            // TwoWay lets flipping the switch write back to ShowOnboarding on the binding context.
            onboardingCell.SetBinding( CustomSwitchCell.IsToggledProperty, "ShowOnboarding", BindingMode.TwoWay );
            GeneralSettingsSection.Add( onboardingCell );
        }

        [Conditional( "DEBUG" )]
        private void AddCrashCell()
        {
            // Throws on tap, so a DEBUG build can trigger an unhandled exception from the UI.
            void OnCellOnTapped( object s, EventArgs e )
            {
                throw new InvalidOperationException();
            }

            var crashCell = new MenuCell {Text = "Crash"};
            crashCell.Tapped += OnCellOnTapped;
            crashCell.SetDynamicResource( MenuCell.TextColorProperty, "DefaultSettingsTableTextColor" );
            GeneralSettingsSection.Add( crashCell );
        }

        private void AddBackupCell( Cell cell )
        {
            BackupTableSection.Add( cell );
        }

        /// <summary>
        /// Android gets the local file backup and restore cells once at construction, DEBUG builds
        /// the cell that forgets the MELAview address; iOS cells come and go later through
        /// IsiCloudAvailable.
        /// </summary>
        private void AddDynamicCells()
        {
            RunOnPlatform( "Android", AddAndroidCells );
            AddForgetMelaviewIpCell();
        }

        private void AddiOSCells()
        {
            _iCloudBackupCell = CreateCell( "Settings_iBackup", "iCloudBackupCommand" );
            AddBackupCell( _iCloudBackupCell );

            // Only the restore row shows a disclosure indicator.
            _iCloudRestoreCell = CreateCell( "Settings_iRestore", "iCloudRestoreCommand", true );
            AddBackupCell( _iCloudRestoreCell );
        }

        private MenuCell CreateCell( string localizedTextKey, string commandName, bool showDisclosureIndicator = false )
        {
            var cell = new MenuCell {Text = _stringLocalizer.GetString( localizedTextKey )};
            // The command name is used as a binding path, resolved against the cell's binding
            // context rather than the page itself.
            cell.SetBinding( MenuCell.CommandProperty, commandName );
            cell.DisclosureIndicator = showDisclosureIndicator;
            // Uses the resource key instead of the translated text, so UI tests find the row in
            // every language.
            cell.AutomationId = localizedTextKey;
            cell.SetDynamicResource( MenuCell.TextColorProperty, "DefaultSettingsTableTextColor" );

            return cell;
        }

        /// <summary>
        /// Compares against Device.RuntimePlatform. For example, "Android" runs the action only on
        /// Android, and any other platform skips it.
        /// </summary>
        private void RunOnPlatform( string platformToCheck, Action onPlatform )
        {
            if( Device.RuntimePlatform == platformToCheck )
            {
                onPlatform();
            }
        }

        private void SettingsPage_OnPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            try
            {
            }
            catch( Exception )
            {
                //Ignore
            }
        }
    }
}
