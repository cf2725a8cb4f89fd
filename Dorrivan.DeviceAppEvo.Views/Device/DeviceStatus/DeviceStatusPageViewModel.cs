/*
 * Builds the rows of a device status table for one device and refreshes them while the page is
 * open. When the page is navigated to, OnNavigatingTo reads a device from the "device" navigation
 * parameter, builds its rows and remembers its serial number. Later device updates arrive through
 * OnUpdatedDevice, and only those with that serial number rebuild the rows. Rows are built in one
 * of two fixed layouts depending on the device state. Each rebuild replaces the whole InfoRows
 * array through SetProperty.
 */
using JetBrains.Annotations;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Devices.Contracts;
using Dorrivan.Libs.App.Globalization.Contracts;
using Prism.Navigation;

namespace Dorrivan.DeviceAppEvo.Views.DeviceStatus
{
    public class DeviceStatusPageViewModel : UpdatedDevicesViewModel, IWifiViewModel
    {
        private readonly IDeviceTypeMapper _deviceTypeMapper;
        /// <summary>
        /// Holds the whole table. It is always swapped for a new array and never edited in place,
        /// so each refresh goes through the property setter.
        /// </summary>
        private InfoRow[] _infoRows;
        /// <summary>
        /// Links the page to one device. It is null until navigation supplies a device, so until
        /// then only a device whose SerialNumber is null would count as current.
        /// </summary>
        private string _serialNumber;
        /// <summary>
        /// Starts as true and is only changed by callers of the public setter.
        /// </summary>
        private bool _wifiAvailable = true;

        public DeviceStatusPageViewModel(INavigationService navigationService, IStringLocalizer stringLocalizer,
            IDeviceTypeMapper deviceTypeMapper)
            : base(navigationService, stringLocalizer)
        {
            _deviceTypeMapper = deviceTypeMapper;
            // The handler must be attached here, before the first navigation, or the rows and
            // serial number are never set.
            NavigatingTo += OnNavigatingTo;
        }

        public InfoRow[] InfoRows
        {
            get => _infoRows;
            private set => SetProperty(ref _infoRows, value);
        }

        public bool WifiAvailable
        {
            get => _wifiAvailable;
            set => SetProperty(ref _wifiAvailable, value);
        }

        /// <summary>
        /// Updates for other devices are ignored, so the table keeps showing the device the page
        /// was opened with.
        /// </summary>
        public override void OnUpdatedDevice(Core.Device device)
        {
            if (IsCurrentDevice(device))
                UpdateData(device);
        }

        /// <summary>
        /// This page defines no commands, so the override is left empty.
        /// </summary>
        protected override void InitializeCommands()
        {
        }

        /// <summary>
        /// Both Disconnected and OfflineReconnecting count as not connected; every other state is
        /// treated as connected.
        /// </summary>
        private static bool IsConnected(Core.Device device)
        {
            return device.State != DeviceState.Disconnected && device.State != DeviceState.OfflineReconnecting;
        }

        private bool IsCurrentDevice(Core.Device device)
        {
            return device.SerialNumber == _serialNumber;
        }

        /// <summary>
        /// If the parameter is missing or is not a Device, the rows and serial number stay as they
        /// were.
        /// </summary>
        private void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.TryGetValue("device", out Core.Device device))
            {
                UpdateData(device);
                _serialNumber = device.SerialNumber;
            }
        }

        private void UpdateData(Core.Device device)
        {
            InfoRows = GetInfoRowsForDevice(device);
        }

        private InfoRow[] GetInfoRowsForDevice(Core.Device device)
        {
            // Both layouts have the same twelve rows in the same order, so the table keeps its
            // shape when the state changes; only the counter values differ.
            return !IsConnected(device) ? GetRowsForNotConnectedDevice(device) : GetRowsForConnectedDevice(device);
        }

        /// <summary>
        /// The parameterless InfoRow is a spacer row with a null label, an empty value and no
        /// automation IDs. The Identification and Counters rows act as headings with empty values.
        /// Counters use ToString() and the maintenance date uses the "d" format.
        /// </summary>
        private InfoRow[] GetRowsForConnectedDevice(Core.Device device)
        {
            return new[]
                   {
                       new InfoRow(this["Identification"], string.Empty, "DesignationIdentification",
                           "ValueIdentification"),
                       new InfoRow(this["SerialNumber"], device.SerialNumber, "DesignationSerialNumber", "ValueSerialNumber"),
                       new InfoRow(this["DeviceType"], GetDeviceType(device.TypeShorthand), "DesignationDeviceType", "ValueDeviceType"),
                       new InfoRow(this["Designator"], device.Designation, "DesignationDesignator", "ValueDesignator"),
                       new InfoRow(this["IPAddress"], device.IpAddress, "DesignationIPAddress", "ValueIPAddress"),
                       new InfoRow(),
                       new InfoRow(this["Counters"], string.Empty, "DesignationCounters", "ValueCounters"),
                       new InfoRow(this["BatchesTotal"], device.BatchesTotal.ToString(), "DesignationBatchesTotal",
                           "ValueBatchesTotal"),
                       new InfoRow(this["BatchesSuccessful"], device.BatchesSuccessful.ToString(),
                           "DesignationBatchesSuccessful", "ValueBatchesSuccessful"),
                       new InfoRow(this["BatchesDay"], device.BatchesDay.ToString(), "DesignationBatchesDay",
                           "ValueBatchesDay"),
                       new InfoRow(this["MaintenanceCounter"], device.MaintenanceCounter.ToString(), "DesignationMaintenanceCounter", "ValueMaintenanceCounter"),
                       new InfoRow(this["MaintenanceDate"], device.MaintenanceDate.ToString("d"), "DesignationMaintenanceDate", "ValueMaintenanceDate")
                   };
        }

        /// <summary>
        /// The identification rows match the connected layout, but every counter and the
        /// maintenance date show "-". For example, a device in OfflineReconnecting state shows "-"
        /// for BatchesTotal even if it carries a count.
        /// </summary>
        private InfoRow[] GetRowsForNotConnectedDevice(Core.Device device)
        {
            return new[]
                   {
                       new InfoRow(this["Identification"], string.Empty, "DesignationIdentification",
                           "ValueIdentification"),
                       new InfoRow(this["SerialNumber"], device.SerialNumber, "DesignationSerialNumber", "ValueSerialNumber"),
                       new InfoRow(this["DeviceType"], GetDeviceType(device.TypeShorthand), "DesignationDeviceType", "ValueDeviceType"),
                       new InfoRow(this["Designator"], device.Designation, "DesignationDesignator", "ValueDesignator"),
                       new InfoRow(this["IPAddress"], device.IpAddress, "DesignationIPAddress", "ValueIPAddress"),
                       new InfoRow(),
                       new InfoRow(this["Counters"], string.Empty, "DesignationCounters", "ValueCounters"),
                       new InfoRow(this["BatchesTotal"], "-", "DesignationBatchesTotal",
                           "ValueBatchesTotal"),
                       new InfoRow(this["BatchesSuccessful"], "-",
                           "DesignationBatchesSuccessful", "ValueBatchesSuccessful"),
                       new InfoRow(this["BatchesDay"], "-", "DesignationBatchesDay",
                           "ValueBatchesDay"),
                       new InfoRow(this["MaintenanceCounter"], "-", "DesignationMaintenanceCounter", "ValueMaintenanceCounter"),
                       new InfoRow(this["MaintenanceDate"], "-", "DesignationMaintenanceDate", "ValueMaintenanceDate")
                   };
        }

        private string GetDeviceType(string typeShorthand)
        {
            // Converts the short type code stored on the device into the full type name shown in
            // the table.
            var typeMapping = _deviceTypeMapper.GetMappingByShorthand(typeShorthand);

            return typeMapping.FullTypeName;
        }
    }

    public class InfoRow
    {
        /// <summary>
        /// Every parameter is optional, so new InfoRow() gives Designation null and Value "". The
        /// two automation IDs are stored as given and may be null.
        /// </summary>
        public InfoRow(string designation = null, [CanBeNull] string value = "", [CanBeNull] string automationIdDesignation = null, [CanBeNull] string automationIdValue = null)
        {
            Designation = designation;
            Value = value;
            AutomationIdDesignation = automationIdDesignation;
            AutomationIdValue = automationIdValue;
        }

        public string Designation { get; }
        public string Value { get; }
        [CanBeNull]
        public string AutomationIdDesignation { get; }
        [CanBeNull]
        public string AutomationIdValue { get; }
    }
}
