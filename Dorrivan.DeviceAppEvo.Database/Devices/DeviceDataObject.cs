/*
 * Row shape of the devices table in the data database, converted to and from Device by
 * DeviceRepository.
 */
namespace Dorrivan.DeviceAppEvo.Database.Devices
{
    using System;
    using Core;
    using SQLite;

    internal class DeviceDataObject
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// Unique indexes on Designation and SerialNumber make inserting a duplicate of either
        /// throw a SQLiteException.
        /// </summary>
        [Unique]
        public string Designation { get; set; }

        [Unique]
        public string SerialNumber { get; set; }

        public string DeviceType { get; set; }

        public string IpAddress { get; set; }

        public DateTime Timestamp { get; set; }

        public DateTime TimestampAdded { get; set; }

        public int Ordinal { get; set; } = Int32.MaxValue;
    }
}
