/*
 * Renders a FloatingActionMenuView as a FloatingActionMenu whose main button reports clicks to
 * this renderer as its click listener. A click toggles the menu when the element has menu items
 * and otherwise runs the element's Command. Each menu item becomes a mini FloatingActionButton
 * whose Click is looked up in _buttonCommands to find that item's command, after which the menu
 * closes. The element's State becomes Opening or Closing when the renderer starts an animation,
 * and Opened or Closed when the native MenuToggle event fires. A change to MenuItems tears down
 * all buttons and handlers and rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Views;
using Clans.Fab;
using Dorrivan.DeviceAppEvo.Droid.CustomRenderers;
using Dorrivan.DeviceAppEvo.Views.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(FloatingActionMenuView), typeof(FloatingActionButtonRenderer))]
namespace Dorrivan.DeviceAppEvo.Droid.CustomRenderers
{
    public class FloatingActionButtonRenderer : ViewRenderer<FloatingActionMenuView, FloatingActionMenu>,
        View.IOnClickListener
    {
        /// <summary>
        /// Links each item button to its item's command; it is cleared and its click handlers
        /// detached before a rebuild, so it holds only the current item buttons.
        /// </summary>
        private readonly Dictionary<FloatingActionButton, ICommand> _buttonCommands = new Dictionary<FloatingActionButton, ICommand>();

        /// <summary>
        /// Fallback for a button with no stored command or a null one, so ButtonOnClick can always
        /// call Execute.
        /// </summary>
        private readonly ICommand _nopCommand = new Command(() => { });

        public FloatingActionButtonRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// CanExecute is asked with null, the same parameter later passed to Execute.
        /// </summary>
        private bool CanExecuteElementCommand => Element?.Command != null && Element.Command.CanExecute(null);

        private bool HasMenuItems => Element.MenuItems.Any();

        public void OnClick(View v)
        {
            if (Control == null)
            {
                return;
            }

            // Menu items take precedence: with any items present, a main-button click never runs
            // the element's Command.
            if (HasMenuItems)
            {
                ToggleMenu();
                return;
            }

            if (CanExecuteElementCommand)
            {
                Element.Command.Execute(null);
            }
        }

        protected override FloatingActionMenu CreateNativeControl()
        {
            var nativeFab = new FloatingActionMenu(Context)
            {
                Clickable = true,
                LayoutParameters = new ViewGroup.LayoutParams(-2, -2)
            };

            nativeFab.SetOnMenuButtonClickListener(this);
            nativeFab.RequestLayout();

            nativeFab.MenuToggle += FloatingActionMenu_OnMenuToggle;

            return nativeFab;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<FloatingActionMenuView> e)
        {
            if (Control == null)
            {
                // The native menu is created only once; later element changes reuse it.
                SetNativeControl(CreateNativeControl());
            }

            // Handlers move from the old element to the new one, so a replaced element no longer
            // drives this control.
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= ElementOnPropertyChanged;
                e.OldElement.Close -= ElementOnClose;
            }

            if (e.NewElement != null)
            {
                var element = e.NewElement;

                UpdateAppearance(element);
                UpdateMenuItems(element.MenuItems);

                element.PropertyChanged += ElementOnPropertyChanged;
                element.Close += ElementOnClose;

                Control.ContentDescription = element.AutomationId;
            }
        }

        private void AddMenuItem(FloatingActionMenuItem floatingActionMenuItem)
        {
            var fab = CreateButtonForMenuItem(floatingActionMenuItem);

            Control.AddMenuButton(fab);

            SetUpEventsForButton(fab, floatingActionMenuItem);
        }

        private void AddMenuItems(List<FloatingActionMenuItem> floatingActionMenuItems)
        {
            if (floatingActionMenuItems != null && floatingActionMenuItems.Any())
            {
                foreach (var floatingActionMenuItem in floatingActionMenuItems)
                {
                    AddMenuItem(floatingActionMenuItem);
                }
            }
        }

        private void ButtonOnClick(object sender, EventArgs eventArgs)
        {
            // The item's command runs before the close animation starts.
            GetButtonCommand(sender).Execute(null);
            CloseAnimated();
        }

        private void CloseAnimated()
        {
            Element.State = FloatingActionMenuState.Closing;
            Control.Close(true);
        }

        private FloatingActionButton CreateButtonForMenuItem(FloatingActionMenuItem floatingActionMenuItem)
        {
            return new FloatingActionButton(Context)
            {
                LabelText = floatingActionMenuItem.Label,
                ButtonSize = (int) FabButtonSize.Mini,
                ColorNormal = floatingActionMenuItem.Color.ToAndroid(),
                ColorPressed = floatingActionMenuItem.Color.ToAndroid()
            };
        }

        private void ElementOnClose(object sender, EventArgs e)
        {
            CloseAnimated();
        }

        private void ElementOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var element = sender as FloatingActionMenuView;

            if (element == null)
            {
                return;
            }

            if (propertyChangedEventArgs.PropertyName == nameof(FloatingActionMenuView.MenuItems))
            {
                UpdateMenuItems(element.MenuItems);
            }
        }

        private void FloatingActionMenu_OnMenuToggle(object sender, FloatingActionMenu.MenuToggleEventArgs menuToggleEventArgs)
        {
            var state = menuToggleEventArgs.Opened ? FloatingActionMenuState.Opened : FloatingActionMenuState.Closed;
            Element.State = state;
        }

        private ICommand GetButtonCommand(object o)
        {
            var fab = o as FloatingActionButton;

            if (fab != null && _buttonCommands.ContainsKey(fab) && _buttonCommands[fab] != null)
            {
                return _buttonCommands[fab];
            }

            return _nopCommand;
        }

        private void InitializeMenu()
        {
            // Two default buttons with no label and no command mapping are added after every
            // reset, before the item buttons; their clicks do not reach ButtonOnClick.
            Control.AddMenuButton(new FloatingActionButton(Context));
            Control.AddMenuButton(new FloatingActionButton(Context));
        }

        private void OpenAnimated()
        {
            Element.State = FloatingActionMenuState.Opening;
            Control.Open(true);
        }

        private void ResetButtonEvents()
        {
            foreach (var floatingActionButton in _buttonCommands.Keys)
            {
                floatingActionButton.Click -= ButtonOnClick;
            }

            _buttonCommands.Clear();
        }

        private void ResetMenuButtons()
        {
            Control.RemoveAllMenuButtons();
            InitializeMenu();
        }

        private void SetUpEventsForButton(FloatingActionButton button, FloatingActionMenuItem floatingActionMenuItem)
        {
            // Dictionary.Add throws on a duplicate key; each item gets a newly created button, so
            // each key is new.
            _buttonCommands.Add(button, floatingActionMenuItem.Command);
            button.Click += ButtonOnClick;
        }

        private void ToggleMenu()
        {
            // The open state is read before Toggle so State follows the direction: a closed menu
            // gives Opening, an open one Closing, and MenuToggle later sets Opened or Closed.
            var shouldOpenMenu = !Control.IsOpened;
            Control.Toggle(true);

            if (shouldOpenMenu)
            {
                OpenAnimated();
            }
            else
            {
                CloseAnimated();
            }
        }

        private void UpdateAppearance(FloatingActionMenuView floatingActionMenuView)
        {
            Control.MenuButtonColorNormal = floatingActionMenuView.Color.ToAndroid();
            Control.MenuButtonColorPressed = floatingActionMenuView.Color.ToAndroid();
            Control.MenuButtonLabelText = floatingActionMenuView.Label;
            // Element margins are truncated to whole numbers and applied as padding of the native
            // menu, so a left margin of 16.7 becomes 16.
            Control.SetPadding(
                (int) floatingActionMenuView.Margin.Left,
                (int) floatingActionMenuView.Margin.Top,
                (int) floatingActionMenuView.Margin.Right,
                (int) floatingActionMenuView.Margin.Bottom);
        }

        private void UpdateMenuItems(List<FloatingActionMenuItem> floatingActionMenuItems)
        {
            // Handlers are detached and the map cleared before the native buttons are removed,
            // then the items are added again from scratch.
            ResetButtonEvents();
            ResetMenuButtons();
            AddMenuItems(floatingActionMenuItems);
        }
    }
}
