/*
 * Bindable item for one cause and solution pair whose solution can be shown or hidden.
 * ToggleShowSolutionCommand flips ShowSolution, and the setter raises PropertyChanged so a bound
 * view updates. Instances come from CreateFromCauseAndSolution, and their text is fixed after
 * that.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;


namespace Dorrivan.DeviceAppEvo.Views.Troubleshooting
{
    public class SolutionViewModel : INotifyPropertyChanged
    {
        private bool _showSolution;

        internal SolutionViewModel()
        {
            ToggleShowSolutionCommand = new Command( OnToggleShowSolution );
        }

        public string Cause { get; private set; }

        public bool ShowSolution
        {
            get => _showSolution;

            set
            {
                // Setting the current value again raises no notification.
                if( value == _showSolution )
                    return;

                _showSolution = value;

                OnPropertyChanged();
            }
        }

        public string Solution { get; private set; }

        public Command ToggleShowSolutionCommand { get; }

        public string Preface { get; private set; }

        public static SolutionViewModel CreateFromCauseAndSolution( string cause, string solution, string preface )
        {
            // The object initializer runs after the internal constructor, so the command is
            // already wired.
            return new SolutionViewModel { Cause = cause, Solution = solution, Preface = preface };
        }

        /// <summary>
        /// Called from the ShowSolution setter, CallerMemberName supplies "ShowSolution" as the
        /// property name.
        /// </summary>
        protected virtual void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }

        private void OnToggleShowSolution()
        {
            ShowSolution = !ShowSolution;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
