/*
 * A routing effect that the platform layer resolves by the id passed to the base constructor. It
 * carries a command and its parameter, plus a separate item-tapped command and parameter, as
 * attached properties that any view can set from XAML. OnClickAction raises ClickEvent with the
 * given element as the sender.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelvoLio.Shared.Effects
{
    public class LongPressedEffect : RoutingEffect
    {
        /// <summary>
        /// The string must match the resolution group and effect name under which a platform effect
        /// is exported; if nothing matches, the effect has no platform behaviour.
        /// </summary>
        public LongPressedEffect() : base("BralevoMobile.LongPressedEffect")
        {
        }
        /// <summary>
        /// The change callback stores the new value back on the same view through SetCommand; a
        /// value that is not an ICommand becomes null.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), (object)null, propertyChanged: (b, o, n) => SetCommand(b, n as ICommand));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressedEffect), (object)null);

        /// <summary>
        /// Follows the same pattern as CommandProperty, held separately so it can be bound
        /// independently of Command.
        /// </summary>
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.CreateAttached("ItemTappedCommand", typeof(ICommand), typeof(LongPressedEffect), (object)null, propertyChanged: (b, o, n) => SetItemTappedCommand(b, n as ICommand));

        public static readonly BindableProperty ItemTappedCommandParameterProperty = BindableProperty.CreateAttached("ItemTappedCommandParameter", typeof(object), typeof(LongPressedEffect), (object)null);

        /// <summary>
        /// Reads the attached command from any bindable object, returning null when none was set.
        /// </summary>
        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(BindableObject view)
        {
            return view.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }

        public static ICommand GetItemTappedCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(ItemTappedCommandProperty);
        }

        public static void SetItemTappedCommand(BindableObject view, ICommand value)
        {
            view.SetValue(ItemTappedCommandProperty, value);
        }

        public static object GetItemTappedCommandParameter(BindableObject view)
        {
            return view.GetValue(ItemTappedCommandParameterProperty);
        }

        public static void SetItemTappedCommandParameter(BindableObject view, object value)
        {
            view.SetValue(ItemTappedCommandParameterProperty, value);
        }

        public event EventHandler ClickEvent;
        /// <summary>
        /// With no subscribers this does nothing.
        /// </summary>
        public void OnClickAction(Element element, EventArgs args)
        {
            ClickEvent?.Invoke(element, args);
        }
    }
}
