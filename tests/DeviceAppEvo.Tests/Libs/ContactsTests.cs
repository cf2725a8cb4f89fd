/*
 * Groups a fixed list of five contacts through the grouper factory, using a given filter text,
 * sort column and order. Each group is formatted as header:names so a whole grouping compares as
 * one string.
 */
using System.Linq;
using Dorrivan.Libs.App.Contacts;
using Dorrivan.Libs.App.Contacts.Contracts;
using Dorrivan.Libs.App.Core;
using Xunit;

namespace DeviceAppEvo.Tests.Libs
{
    public class ContactsTests
    {
        private static readonly Contact[] Contacts =
        {
            new Contact { GivenName = "Anna", FamilyName = "Zeller" },
            new Contact { GivenName = "Bert", FamilyName = "adams" },
            new Contact { GivenName = "Carl" },
            new Contact { GivenName = "Dan", FamilyName = "Able" },
            new Contact { CompanyName = "9 Tech" },
        };

        /// <summary>
        /// Each group becomes "Header:Name1,Name2", taking the given name or, when there is none,
        /// the company name.
        /// </summary>
        private static string[] Grouped(string filter, ContactSortColumn column, ContactSortOrder order) =>
            new OrderedContactGrouperFactory().CreateContactGrouper(filter, column, order).GroupContacts(Contacts)
                .Select(g => g.GroupHeader + ":" + string.Join(",", g.Select(c => c.GivenName ?? c.CompanyName))).ToArray();

        /// <summary>
        /// Ascending, "9 Tech" lands under "#", and Carl without a family name falls under C by his
        /// given name. "Able" and "adams" share A regardless of case, with Dan (Able) before Bert.
        /// Descending reverses both the groups and the names inside them.
        /// </summary>
        [Theory]
        [InlineData(ContactSortOrder.Ascending, "#:9 Tech|A:Dan,Bert|C:Carl|Z:Anna")]
        [InlineData(ContactSortOrder.Descending, "Z:Anna|C:Carl|A:Bert,Dan|#:9 Tech")]
        public void Contacts_are_grouped_by_the_first_letter_of_the_first_name_present(ContactSortOrder order, string expected)
        {
            Assert.Equal(expected, string.Join("|", Grouped(null, ContactSortColumn.FamilyName, order)));
        }

        [Theory]
        [InlineData(ContactSortColumn.FamilyName, "A:Dan|Z:Anna")]
        [InlineData(ContactSortColumn.GivenName, "A:Anna|D:Dan")]
        public void The_filter_matches_given_or_family_name_ignoring_case(ContactSortColumn column, string expected)
        {
            // "AN" matches Anna's given name and Dan's given name ignoring case. The headers then
            // come from the family name (Able, Zeller) or from the given name.
            Assert.Equal(expected, string.Join("|", Grouped("AN", column, ContactSortOrder.Asc)));
        }
    }
}
