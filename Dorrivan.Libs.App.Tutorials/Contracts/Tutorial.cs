namespace Dorrivan.Libs.App.Tutorials.Contracts
{
    public class Tutorial
    {
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The preview picture's bytes; empty when the list has none.
        /// </summary>
        public byte[] PreviewImage { get; set; }

        public string VideoId { get; set; }
    }
}
