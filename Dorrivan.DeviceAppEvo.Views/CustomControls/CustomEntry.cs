/*
 * An Entry that, on the base Completed event, moves focus to Successor, or drops focus when
 * Successor is null. It then raises its own Completed event carrying itself. That event hides
 * Entry.Completed, so the constructor subscribes to the base one explicitly. FlatAppearance is a
 * bindable flag that nothing here reads.
 */
using System;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty FlatAppearanceProperty = BindableProperty.Create(nameof(FlatAppearance), typeof(bool), typeof(CustomEntry), false);
        public static readonly BindableProperty SuccessorProperty = BindableProperty.Create(nameof(Successor), typeof(View), typeof(CustomEntry), null);
        public CustomEntry()
        {
            base.Completed += OnCompleted;
        }

        public event Action<CustomEntry> Completed;

        public View Successor
        {
            get { return (View)GetValue(SuccessorProperty); }
            set { SetValue(SuccessorProperty, value); }
        }

        public bool FlatAppearance
        {
            get { return (bool)GetValue(FlatAppearanceProperty); }
            set { SetValue(FlatAppearanceProperty, value); }
        }

        public void InvokeCompleted()
        {
            // Lets callers raise Completed without any focus change.
            Completed?.Invoke(this);
        }

        public void OnCompleted(object sender, EventArgs e)
        {
            if (Successor == null)
            {
                this.Unfocus();
            }
            else
            {
                Successor.Focus();
            }
            InvokeCompleted();
        }
    }
}
