namespace Dorrivan.Libs.App.Core
{
    /// <summary>
    /// A phone book entry. FamilyName, GivenName and CompanyName are read by name for sorting and
    /// grouping, so their names must stay as they are.
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// The phone book's own id of the contact.
        /// </summary>
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string CompanyName { get; set; }
        public string[] PhoneNumbers { get; set; }
        public string[] FaxNumbers { get; set; }
        public string[] EMailAddresses { get; set; }
        public string[] Addresses { get; set; }
    }
}
