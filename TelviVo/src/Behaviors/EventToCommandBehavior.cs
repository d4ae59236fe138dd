/*
 * Connects a view's event, found by name through reflection, to an ICommand. Attaching subscribes
 * a delegate to OnEvent and copies the view's BindingContext onto the behavior, so a bound Command
 * resolves against the view's data. Detaching removes both subscriptions.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelviVo.Behaviors
{
    /// <summary>
    /// Runs Command each time the element raises the event named by EventName.
    /// </summary>
    public class EventToCommandBehavior : Behavior<Xamarin.Forms.View>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        Xamarin.Forms.View _element;
        EventInfo _eventInfo;
        Delegate _handler;

        public string EventName { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(Xamarin.Forms.View bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;
            // Behaviors don't inherit the view's binding context, so it is copied now and again on
            // every later change.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;

            // EventName must be set before attaching, and a name the view's type lacks throws
            // here.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event named {EventName}");
            // OnEvent's (object, EventArgs) signature binds to any handler type whose argument
            // type derives from EventArgs.
            _handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(Xamarin.Forms.View bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            _element = null;
            base.OnDetachingFrom(bindable);
        }

        void OnElementBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _element?.BindingContext;
        }

        void OnEvent(object sender, EventArgs eventArgs)
        {
            // The event args are the parameter for both CanExecute and Execute, and with no
            // Command set the event is ignored.
            if (Command != null && Command.CanExecute(eventArgs))
            {
                Command.Execute(eventArgs);
            }
        }
    }
}
