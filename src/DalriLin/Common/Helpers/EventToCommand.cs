/*
 * Lets XAML run an ICommand when a named event fires. Setting the attached Event property
 * subscribes a static handler to that event by reflection, and the handler later reads the
 * attached Command from the sender and executes it. Command and Event may be set in either order,
 * since Command is only looked up when the event is raised.
 */
using System;

namespace DalriLin.Common.Helpers
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    class EventToCommand
    {
        public static readonly DependencyProperty CommandProperty =
          DependencyProperty.RegisterAttached("Command",
                                                 typeof(ICommand),
                                                 typeof(EventToCommand));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        public static readonly DependencyProperty EventProperty =
            DependencyProperty.RegisterAttached("Event", 
                                                    typeof(string), 
                                                    typeof(EventToCommand),
            new PropertyMetadata(EventPropertyChangedCallback));

        public static string GetEvent(DependencyObject obj)
        {
            return (string)obj.GetValue(EventProperty);
        }

        public static void SetEvent(DependencyObject obj, string value)
        {
            obj.SetValue(EventProperty, value);
        }

        public static void EventPropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var newEvent = (string)args.NewValue;
            // GetEvent finds only public events on the runtime type; an unknown name leaves the
            // element unsubscribed, and a null name makes GetEvent throw.
            var eventInfo = obj.GetType().GetEvent(newEvent);
            if (eventInfo != null)
            {
                var miOnEvent = typeof(EventToCommand)
                                     .GetMethod("OnEvent", 
                                        BindingFlags.NonPublic | BindingFlags.Static);

                // CreateDelegate needs the event's handler type to accept (object,
                // RoutedEventArgs), as RoutedEventHandler for Click does; other handler types make
                // it throw.
                eventInfo.GetAddMethod().Invoke(obj, new object[] { 
                    Delegate.CreateDelegate(
                          eventInfo.EventHandlerType, miOnEvent) });
            }
        }

        private static void OnEvent(object sender, RoutedEventArgs e)
        {
            var obj = (UIElement)sender;
            if (obj != null)
            {
                var command = obj.GetValue(CommandProperty) as ICommand;
                if (command != null && command.CanExecute(null))
                {
                    // The command gets a null parameter for both CanExecute and Execute.
                    command.Execute(null);
                }
            }
        }
    }
}
