namespace Dorrivan.Libs.App.UserInterface.LandingPage
{
    /// <summary>
    /// One page of the landing page: an animation file with a title and a subtitle.
    /// </summary>
    public class LandingPageElement
    {
        public string Animation { get; set; }

        /// <summary>
        /// Whether the animation plays as soon as the element is shown.
        /// </summary>
        public bool Play { get; set; }

        public string Title { get; set; }

        public string Subtitle { get; set; }
    }
}
