using Dorrivan.DeviceAppEvo.Views.Behaviors;
using Dorrivan.DeviceAppEvo.Views.Troubleshooting;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.IssueSolution
{
    /// <summary>
    /// One specific solution of an issue, bound to a SolutionViewModel: the preface and cause form a
    /// header that shows or hides the solution when tapped.
    /// </summary>
    public class CollapsableSpecificSolutionView : ContentView
    {
        public CollapsableSpecificSolutionView()
        {
            var header = new StackLayout { Spacing = 0, Margin = new Thickness(0, 8, 0, 0) };
            header.Children.Add(CreateLabel(nameof(SolutionViewModel.Preface), "CollapsibleSolutionHeaderStyle"));
            header.Children.Add(CreateLabel(nameof(SolutionViewModel.Cause), "CollapsibleSolutionHeaderStyle"));

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(SolutionViewModel.ToggleShowSolutionCommand));
            header.GestureRecognizers.Add(tap);

            var solution = new Label { LineBreakMode = LineBreakMode.WordWrap };
            solution.SetBinding(Label.TextProperty, nameof(SolutionViewModel.Solution));
            solution.SetDynamicResource(StyleProperty, "DorrivanMenuEntryLabelStyle");
            solution.SetBinding(IsVisibleProperty, nameof(SolutionViewModel.ShowSolution));

            Content = new StackLayout { Spacing = 4, Children = { header, solution } };
        }

        /// <summary>
        /// A header line; hidden while empty, since not every solution has a preface.
        /// </summary>
        private static Label CreateLabel(string path, string style)
        {
            var label = new Label { LineBreakMode = LineBreakMode.WordWrap };
            label.SetBinding(Label.TextProperty, path);
            label.SetDynamicResource(StyleProperty, style);
            label.Behaviors.Add(new HideEmptyLabelBehavior());
            return label;
        }
    }
}
