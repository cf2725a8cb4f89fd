/*
 * Renders a CustomEntry that selects all text on focus, keeps the keyboard out of fullscreen mode,
 * forwards the editor action to the element's OnCompleted, and can drop its background for a flat
 * look. Element property changes reach Entry_OnPropertyChanged, which dispatches through a table
 * keyed by property name, so only FlatAppearance triggers work. OnElementChanged moves that
 * subscription from the old element to the new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
            // Maps a property name to the action run when it changes; names missing from the table
            // are ignored.
            _propertyChangedHandlers = new Dictionary<string, Action>
            {
                { nameof(CustomEntry.FlatAppearance), OnFlatAppearanceChanged }
            };
        }

        private readonly Dictionary<string, Action> _propertyChangedHandlers;

        private CustomEntry CustomEntry => Element as CustomEntry;

        /// <summary>
        /// False until the native control exists and the element is a CustomEntry with
        /// FlatAppearance set.
        /// </summary>
        private bool ShouldMakeFlat => Control != null && CustomEntry != null && CustomEntry.FlatAppearance;

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Done only for the first element, right after the native control is created.
            if (e.OldElement == null) Control.SetSelectAllOnFocus(true);
            UnsubscribeEvents(e.OldElement);
            SubscribeEvents(e.NewElement);
            if (ShouldMakeFlat) FlattenLayout();

            // The handler is added only for the first element and reads the current one, so a
            // renderer that gets a new element forwards EditorAction once.
            if (e.OldElement == null) Control.EditorAction += (sender, args) => { CustomEntry.OnCompleted(sender, args); };

            DisableFullscreenKeyboardInLandscapeMode();
        }

        private void UnsubscribeEvents(Entry entry)
        {
            if (entry != null)
            {
                entry.PropertyChanged -= Entry_OnPropertyChanged;
            }
        }

        private void SubscribeEvents(Entry entry)
        {
            if (entry != null)
            {
                entry.PropertyChanged += Entry_OnPropertyChanged;
            }
        }

        private void Entry_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Action action;
            if (_propertyChangedHandlers.TryGetValue(e.PropertyName, out action))
            {
                action();
            }
        }

        private void OnFlatAppearanceChanged()
        {
            // Applies only the flat look; a change to false takes no action here.
            if (ShouldMakeFlat) FlattenLayout();
        }

        private void FlattenLayout()
        {
            var transparentBackground = new Android.Graphics.Drawables.ColorDrawable(Color.Transparent);
            Control.Background = transparentBackground;
            // Left padding 10, top and bottom 15, right unchanged; Android padding is in pixels,
            // so the visible size depends on screen density.
            Control.SetPadding(10, 15, Control.PaddingRight, 15);
        }

        private void DisableFullscreenKeyboardInLandscapeMode()
        {
            // Assigning replaces any ImeOptions set before; NoExtractUi keeps the keyboard from
            // covering the screen with its own editor in landscape.
            if (Control != null) Control.ImeOptions = ImeAction.ImeFlagNoExtractUi;
        }
    }
}
