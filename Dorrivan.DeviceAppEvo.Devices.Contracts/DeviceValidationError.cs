/*
 * Set of reasons a device can fail validation or import.
 */
namespace Dorrivan.DeviceAppEvo.Devices.Contracts
{
    using System;

    /// <summary>
    /// Each member is a distinct power of two, so errors combine by bitwise OR, e.g.
    /// EmptyDesignator | DuplicateIpAddress = 8 + 2 = 10.
    /// </summary>
    [Flags]
    public enum DeviceValidationError
    {
        None = 0,
        InvalidIpAddress = 1,
        DuplicateIpAddress = 2,
        DuplicateDesignator = 4,
        EmptyDesignator = 8,
        DeviceMismatchError = 16,
        DuplicateDesignation = 32,
        InvalidDesignation = 64,
        WrongSerialNumber = 128,
        DeviceNameIsEmpty = 256,
        DeviceNameIsTooLong = 512,
        IpAddressIsEmpty = 1024,
        IpAddressIsInvalid = 2048,
        ImportFailed = 4096
    }
}
