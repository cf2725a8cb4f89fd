/*
 * Holds the values a platform renderer needs to draw a floating action button and its menu, and
 * has no drawing or click logic of its own. The renderer reads the bindable properties and writes
 * the menu's state back into State.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    /// <summary>
    /// A floating action button. Without menu items a click runs Command; with them it opens the
    /// menu, whose State the platform renderer keeps up to date. Raising Close shuts the menu.
    /// </summary>
    public class FloatingActionMenuView : View
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FloatingActionMenuView), null);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(FloatingActionMenuView), Color.Default);
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(FloatingActionMenuView), null);
        /// <summary>
        /// The defaultValueCreator gives each view its own new empty list. Items added to one
        /// view's default list therefore never show up in another's, and MenuItems is not null
        /// unless it is set to null.
        /// </summary>
        public static readonly BindableProperty MenuItemsProperty = BindableProperty.Create(nameof(MenuItems), typeof(List<FloatingActionMenuItem>), typeof(FloatingActionMenuView), null,
            defaultValueCreator: bindable => new List<FloatingActionMenuItem>());
        /// <summary>
        /// Stays Unknown until something, such as the renderer, sets a state.
        /// </summary>
        public static readonly BindableProperty StateProperty = BindableProperty.Create(nameof(State), typeof(FloatingActionMenuState), typeof(FloatingActionMenuView), FloatingActionMenuState.Unknown);

        public event EventHandler Close;

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public List<FloatingActionMenuItem> MenuItems
        {
            get { return (List<FloatingActionMenuItem>)GetValue(MenuItemsProperty); }
            set { SetValue(MenuItemsProperty, value); }
        }

        public FloatingActionMenuState State
        {
            get { return (FloatingActionMenuState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
    }
}
