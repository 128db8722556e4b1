/*
 * Invokes an event delegate only when it has subscribers, and chooses which sender the handlers
 * receive. The static overloads pass either null or an explicitly given owner as the sender. The
 * instance Notify overloads pass the owner stored at construction. Every variant exists for both
 * plain EventHandler and EventHandler<T>.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class EventNotifier
    {
        /// <summary>
        /// Sender passed by both Notify overloads. It is null if the notifier was built with null.
        /// </summary>
        private readonly object _eventOwner;

        public EventNotifier(object owner)
        {
            _eventOwner = owner;
        }

        public static void NotifyEvent<T>(EventHandler handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                // Handlers receive a null sender in these two overloads, so they cannot identify
                // the source from that argument.
                handler(null, args);
            }
        }

        public static void NotifyEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(null, args);
            }
        }

        public static void NotifyEvent<T>(object eventOwner, EventHandler handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(eventOwner, args);
            }
        }

        public static void NotifyEvent<T>(object eventOwner, EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(eventOwner, args);
            }
        }

        public void Notify<T>(EventHandler handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(_eventOwner, args);
            }
        }

        public void Notify<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(_eventOwner, args);
            }
        }
    }
}
