namespace Dorrivan.DeviceAppEvo.Database.SealChecks
{
    using System;
    using Core;
    using Libs.App.Extensions;
    using SQLite;

    internal class SealCheckDataObject
    {
        /// <summary>
        /// Seal checks are identified only by this generated Id.
        /// </summary>
        [AutoIncrement]
        [PrimaryKey]
        public int Id { get; set; }

        /// <summary>
        /// Timestamp of when the seal check object was created inside this app
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Timestamp of when the seal check was read from the device (as opposed to the device internal timestamps)
        /// </summary>
        public DateTime DateRecorded { get; set; }

        public string DeviceDesignation { get; set; }

        public string Location { get; set; }

        public string Approval { get; set; }

        public string Remarks { get; set; }

        public string ImageFileName { get; set; }

        public string DeviceSerialNumber { get; set; }

        /// <summary>
        /// Copies values from the seal check, presumably by matching property names.
        /// </summary>
        public static SealCheckDataObject FromSealCheck(SealCheck sealCheck)
        {
            var result = sealCheck.CopyTo<SealCheckDataObject>();
            return result;
        }

        public SealCheck ToSealCheck()
        {
            return this.CopyTo<SealCheck>();
        }
    }
}
