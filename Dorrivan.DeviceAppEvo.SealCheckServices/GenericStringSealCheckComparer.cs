/*
 * Orders seal checks by a string property, ignoring case by lowercasing both sides, and counts a
 * missing value as empty.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class GenericStringSealCheckComparer : ISealCheckComparer
    {
        private readonly string _propertyName;

        public GenericStringSealCheckComparer(string propertyName)
        {
            _propertyName = propertyName;
        }

        public int Compare(SealCheck x, SealCheck y)
        {
            // A null value becomes empty, so it sorts first. For example, "abc" against "ABD"
            // compares "abc" with "abd" ordinally, giving a negative number that Math.Sign turns
            // into -1.
            return Math.Sign(String.CompareOrdinal(
                x.GetPropertyValue<string>(_propertyName)?.ToLower() ?? String.Empty,
                y.GetPropertyValue<string>(_propertyName)?.ToLower() ?? String.Empty));
        }
    }
}
