/*
 * Hooks a named event of a view by reflection and sends each firing to a bound command.
 * OnAttachedTo finds the event, builds a delegate to OnEvent and subscribes it, and
 * OnDetachingFrom undoes those steps. Between the two, the behavior's binding context follows the
 * view's, so a Command binding resolves against the same view model as the page.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalneTix
{
    /// <summary>
    /// Runs Command when the named event of the attached control fires. With an EventArgsConverter the
    /// command receives the converted event arguments, otherwise the arguments themselves.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty EventArgsConverterProperty = BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        /// <summary>
        /// The view this behavior is attached to, kept so that binding-context changes can be
        /// copied from it.
        /// </summary>
        View associatedObject;
        EventInfo eventInfo;
        /// <summary>
        /// The exact delegate that was added at attach time; removing the handler needs this same
        /// instance.
        /// </summary>
        Delegate handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IValueConverter EventArgsConverter
        {
            get { return (IValueConverter)GetValue(EventArgsConverterProperty); }
            set { SetValue(EventArgsConverterProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            associatedObject = bindable;
            bindable.BindingContextChanged += OnBindingContextChanged;
            // EventName must already be set when the behavior is attached. An unknown name gives
            // null from GetRuntimeEvent and ends here as an ArgumentException.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: can't register the '{EventName}' event.");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // The delegate is built for the event's own handler type. OnEvent takes object for
            // both parameters, so it can bind to EventHandler and to its generic forms with any
            // reference-type arguments.
            handler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The null check covers a detach after an attach that threw before eventInfo was set.
            eventInfo?.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            // The view's binding context is copied on every change, because the behavior's own
            // Command binding needs a source to resolve against.
            BindingContext = associatedObject?.BindingContext;
        }

        void OnEvent(object sender, object eventArgs)
        {
            if (Command == null)
                return;
            // The converter gets no parameter and no culture. ItemTappedConverter, for example,
            // turns ItemTappedEventArgs into the tapped item.
            var parameter = EventArgsConverter != null ? EventArgsConverter.Convert(eventArgs, typeof(object), null, null) : eventArgs;
            // If the command refuses the parameter, the event is skipped with no error.
            if (Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
