/*
 * Adds four seal checks on fresh databases, deletes one, then runs the filter and the sorter
 * resolved from the container over what is left. Location holds the day number, so the result is
 * checked as a list of days. The cases show that null, empty and blank filter text keep all rows,
 * text matches designations case-insensitively and dates as dd.MM, and ties in designation sort
 * newest first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dorrivan.DeviceAppEvo.Core;
using Dorrivan.DeviceAppEvo.Database.Contracts;
using Dorrivan.DeviceAppEvo.SealCheckServices;
using Dorrivan.DeviceAppEvo.SealCheckServices.Contracts;
using Prism.Ioc;
using Xunit;

namespace DeviceAppEvo.Tests.Domain
{
    public class SealChecksTests
    {
        [Theory]
        [InlineData(null, SealCheckSortColumn.DateCreated, SortDirection.Descending, "3,2,1")]
        [InlineData("vacu", SealCheckSortColumn.DeviceDesignation, SortDirection.Ascending, "3,1")]
        [InlineData("", SealCheckSortColumn.DeviceDesignation, SortDirection.Ascending, "2,3,1")]
        [InlineData("01.03", SealCheckSortColumn.Location, SortDirection.Descending, "1")]
        [InlineData(" ", SealCheckSortColumn.Location, SortDirection.Ascending, "1,2,3")]
        public async Task Stored_seal_checks_are_found_by_text_and_sorted_with_the_newest_first_on_ties(
            string filterText, SealCheckSortColumn column, SortDirection direction, string expectedLocations)
        {
            var container = DomainData.Load(new SealCheckServicesModule());
            var repository = container.Resolve<ISealCheckRepository>();
            // Vacuklav and vacuklav differ only in case, so they tie when sorting by designation;
            // vacu finds both and gives 3,1.
            foreach (var (designation, day) in new[] { ("Vacuklav", 1), ("MELAtherm", 2), ("vacuklav", 3), ("Deleted", 4) })
            {
                repository.AddSealCheck(new SealCheck { DeviceDesignation = designation, Location = $"{day}", DateCreated = new DateTime(2024, 3, day) });
            }
            // Deletes the instance read back from the repository, leaving days 1, 2 and 3.
            repository.DeleteSealCheck((await repository.GetAllSealChecksAsync()).Single(s => s.DeviceDesignation == "Deleted"));

            var settings = new FilterSettings { FilterText = filterText, SortColumn = column, SortDirection = direction };
            var found = container.Resolve<ISealCheckFilter>().FilterSealChecks(await repository.GetAllSealChecksAsync(), settings);
            var sorted = container.Resolve<ISealCheckSorter>().SortSealChecks(found, settings);

            Assert.Equal(expectedLocations, string.Join(",", sorted.Select(s => s.Location)));
        }
    }
}
