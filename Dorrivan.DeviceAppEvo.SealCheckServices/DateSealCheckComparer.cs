/*
 * Orders two seal checks by a DateTime that GetPropertyValue fetches from each, using the property
 * name given at construction.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class DateSealCheckComparer : ISealCheckComparer
    {
        private readonly string _propertyName;

        public DateSealCheckComparer(string propertyName)
        {
            _propertyName = propertyName;
        }

        public int Compare(SealCheck x, SealCheck y)
        {
            var xDateTime = x.GetPropertyValue<DateTime>(_propertyName);
            var yDateTime = y.GetPropertyValue<DateTime>(_propertyName);

            // DateTime.CompareTo compares the tick values only, so an earlier x gives a negative
            // result.
            return xDateTime.CompareTo(yDateTime);
        }
    }
}
