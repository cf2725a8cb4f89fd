/*
 * Narrows a sequence of seal checks to those matching the filter text held in the filter settings,
 * and returns the input as it is when there is no usable text. The match test passes five
 * displayed fields to the MatchesAny extension, which decides what counts as a match.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Dorrivan.Libs.App.Extensions;

namespace Dorrivan.DeviceAppEvo.SealCheckServices
{
    internal class SealCheckFilter : ISealCheckFilter
    {
        public IEnumerable<SealCheck> FilterSealChecks(IEnumerable<SealCheck> sealChecks, FilterSettings filterSettings)
        {
            // Null, empty or whitespace-only text means no filtering, so the same sequence object
            // comes back. filterSettings itself must not be null, since its FilterText is read
            // directly.
            if (this.TryGetFilterText(filterSettings, out var filterText))
            {
                return this.FilterSealChecks(sealChecks, filterText);
            }

            return sealChecks;
        }

        private bool TryGetFilterText(FilterSettings filterSettings, out string filterText)
        {
            if (!string.IsNullOrWhiteSpace(filterSettings.FilterText))
            {
                filterText = filterSettings.FilterText;

                return true;
            }

            filterText = null;

            return false;
        }

        private IEnumerable<SealCheck> FilterSealChecks(IEnumerable<SealCheck> sealChecks, string filterText)
        {
            // Where is lazy: the test runs once per check only when the result is enumerated.
            return sealChecks.Where(sealCheck => this.MatchesFilterText(sealCheck, filterText));
        }

        private bool MatchesFilterText(SealCheck sealCheck, string filterText)
        {
            return filterText.MatchesAny(
                sealCheck.DeviceDesignation,
                sealCheck.Location,
                sealCheck.Approval,
                sealCheck.Remarks,
                sealCheck.DateCreatedDisplay);
        }
    }
}
