/*
 * Shows one collapsible entry for each item in a bindable array of solutions. Setting Solutions
 * raises OnPropertyChanged, which clears the stack layout and adds a
 * CollapsableSpecificSolutionView for each item, using that item as its BindingContext.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrivan.DeviceAppEvo.Views.Troubleshooting;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorrivan.DeviceAppEvo.Views.IssueSolution 
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpecificSolutionsView : ContentView
    {
        /// <summary>
        /// No default value is given, so Solutions starts as null and the layout stays empty until
        /// a value is set.
        /// </summary>
        public static readonly BindableProperty SolutionsProperty = BindableProperty.Create(nameof(Solutions), typeof(SolutionViewModel[]), typeof(SpecificSolutionsView));

        public SpecificSolutionsView()
        {
            InitializeComponent();
        }

        public SolutionViewModel[] Solutions
        {
            get { return (SolutionViewModel[])GetValue(SolutionsProperty); }
            set { SetValue(SolutionsProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null) 
        {
            base.OnPropertyChanged(propertyName);

            // Property changes are routed through this override, so each new Solutions value
            // rebuilds the entries here.
            if(propertyName == nameof(Solutions))
                PopulateSubviewsForIssues();
        }

        private void AddSubviews(IEnumerable<View> views)
        {
            foreach (var view in views)
                SolutionsStackLayout.Children.Add(view);
        }

        private IEnumerable<View> CreateSubviewsForIssues()
        {
            // A null Solutions yields an empty sequence, so the cleared layout stays empty. Select
            // is lazy, so the views are built while AddSubviews enumerates them.
            return Solutions?.Select(issue => new CollapsableSpecificSolutionView { BindingContext = issue })
                    ?? Enumerable.Empty<View>();
        }

        private void PopulateSubviewsForIssues()
        {
            // A new Solutions value replaces the entries of the previous one.
            SolutionsStackLayout.Children.Clear();
            var views = CreateSubviewsForIssues();
            AddSubviews(views);
        }
    }
}
