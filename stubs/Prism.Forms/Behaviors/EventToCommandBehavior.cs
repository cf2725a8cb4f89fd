// Stand-in for Prism.Forms (Prism.Behaviors.EventToCommandBehavior): runs Command when the named event of the element
// it is attached to fires, with a value read from the event args (EventArgsParameterPath) or converted from them
// (EventArgsConverter). It takes the element's BindingContext, so "{Binding ...}" reaches the view model.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        /// <summary>
        /// Changing EventName after the behavior is attached does not move the handler here; Prism
        /// re-subscribes to the new event.
        /// </summary>
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsParameterPathProperty =
            BindableProperty.Create(nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        private VisualElement _associatedObject;
        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string EventArgsParameterPath
        {
            get => (string)GetValue(EventArgsParameterPathProperty);
            set => SetValue(EventArgsParameterPathProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedObjectBindingContextChanged;

            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                         ?? throw new ArgumentException($"EventToCommandBehavior: Can't find any event named '{EventName}' on attached type");
            _handler = GetType().GetMethod(nameof(OnEventRaised), BindingFlags.Instance | BindingFlags.NonPublic)
                .CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _eventInfo.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnAssociatedObjectBindingContextChanged;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnAssociatedObjectBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _associatedObject.BindingContext;
        }

        /// <summary>
        /// The path is walked property by property from the event args ("Item.Page"); a null on the way ends it.
        /// </summary>
        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            if (Command == null)
            {
                return;
            }

            // Prism starts from its CommandParameter property, which this stub lacks, so only the
            // event args can feed the parameter.
            object parameter = null;
            if (!string.IsNullOrEmpty(EventArgsParameterPath))
            {
                parameter = eventArgs;
                foreach (var propertyName in EventArgsParameterPath.Split('.'))
                {
                    var property = parameter.GetType().GetRuntimeProperty(propertyName)
                                   ?? throw new MissingMemberException($"EventToCommandBehavior: Unable to find property '{propertyName}' on '{parameter.GetType()}'");
                    parameter = property.GetValue(parameter);
                    if (parameter == null)
                    {
                        break;
                    }
                }
            }

            if (parameter == null && eventArgs != null && eventArgs != EventArgs.Empty && EventArgsConverter != null)
            {
                // The converter parameter is null here; Prism passes its
                // EventArgsConverterParameter property, which this stub lacks.
                parameter = EventArgsConverter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture);
            }

            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
