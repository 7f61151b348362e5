using System;
using System.Linq;
using System.Reflection;

namespace LanvaVan.Utils.General
{
    public sealed class ReflectionHelper
    {
        /// <summary>
        /// Clears the events of the specified object (useme, anonymous methods are stored in the events and cannot be unsubscribed). 
        /// http://stackoverflow.com/questions/91778/how-to-remove-all-event-handlers-from-an-event
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="eventName">Name of the event.</param>
        public static void ClearEvent(object instance, string eventName)
        {
            // Looks up the backing field by the event name, so this only works for field-like
            // events. An unknown name does nothing.
            FieldInfo fi = FindFieldInfo(instance, eventName);
            if (fi != null)
            {
                fi.SetValue(instance, null);
            }
        }

        /// <summary>
        /// Replaces the event listeners.
        /// http://stackoverflow.com/questions/35279055/c-sharp-serialize-multicasting-delgate
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="eventName">Name of the event.</param>
        /// <param name="replace">The replace.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static MulticastDelegate ReplaceEventListeners(object instance, string eventName, MulticastDelegate replace)
        {
            // Returns the previous delegate, or null if none was set, so the caller can restore it
            // later.
            FieldInfo fi = FindFieldInfo(instance, eventName);
            if (fi == null)
            {
                throw new ArgumentException(string.Format("Event with name \"{0}\" not found for type \"{1}\".", eventName, instance.GetType()));
            }
            MulticastDelegate original = fi.GetValue(instance) as MulticastDelegate;
            fi.SetValue(instance, replace);
            return original;
        }

        /// <summary>
        /// Finds the field information.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="eventName">Name of the event.</param>
        /// <returns></returns>
        private static FieldInfo FindFieldInfo(object instance, string eventName)
        {
            // Searches non-public instance fields from the runtime type up through the base types.
            // GetField does not return private fields of base classes, so each level is checked on
            // its own.
            FieldInfo fi = null;
            Type t = instance.GetType();
            do
            {
                fi = t.GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance);
                t = t.BaseType;
            } while (fi == null && t != null);
            return fi;
        }
    }
}
