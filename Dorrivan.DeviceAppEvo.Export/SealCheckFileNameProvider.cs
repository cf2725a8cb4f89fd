/*
 * Builds the HTML file name for a shared seal check from its creation date and its recording date
 * and time.
 */
using System;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Export.Contracts;

namespace Dorrivan.DeviceAppEvo.Export
{
    public class SealCheckFileNameProvider : ISealCheckFileNameProvider
    {
        public string GetFileName(SealCheck sealCheck)
        {
            var dateCreatedFormatted = GetFormattedDate(sealCheck.DateCreated);
            var dateRecordedFormatted = GetFormattedDate(sealCheck.DateRecorded);
            var timeRecordedFormatted = GetFormattedTime(sealCheck.DateRecorded);

            // The result has the shape SealCheck_yyyyMMdd_yyyyMMdd_HHmmss.html with a 24-hour
            // clock, so two seal checks that share both dates and the recorded second get the same
            // name.
            return $"SealCheck_{dateCreatedFormatted}_{dateRecordedFormatted}_{timeRecordedFormatted}.html";
        }

        private string GetFormattedDate(DateTime dateTime)
        {
            return dateTime.ToString("yyyyMMdd");
        }

        private string GetFormattedTime(DateTime dateTime)
        {
            return dateTime.ToString("HHmmss");
        }
    }
}
