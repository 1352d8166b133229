/*
 * Routes events by string key. Subscribe combines the handlers for a key into one multicast
 * delegate, UnSubscribe removes one, and FireEvent invokes the combined delegate with the given
 * sender and arguments. Firing a key with no subscribers does nothing.
 */
using System;
using System.Collections.Concurrent;

namespace UEventPools
{
    public delegate void MulticastDelegate(object sender, EventArgs e);

    /// <summary>
    /// Аргумент события пула: один параметр любого типа.
    /// </summary>
    public class ElementEventArgs : EventArgs
    {
        public object Param { get; set; }

        public ElementEventArgs(object param)
        {
            Param = param;
        }

        /// <summary>
        /// Throws InvalidCastException if e is not an ElementEventArgs.
        /// </summary>
        public static bool GetBoolValueFromEventArg(EventArgs e)
        {
            return Convert.ToBoolean(((ElementEventArgs)e).Param);
        }

        public static int GetIntValueFromEventArg(EventArgs e)
        {
            return Convert.ToInt32(((ElementEventArgs)e).Param);
        }
    }

    /// <summary>
    /// Пул событий: подписчики по ключу (имя из EventPoolAllowedEvents).
    /// </summary>
    public class UEventPool
    {
        private readonly ConcurrentDictionary<string, MulticastDelegate> _events = new ConcurrentDictionary<string, MulticastDelegate>();

        public void Subscribe(string key, MulticastDelegate handler)
        {
            _events.AddOrUpdate(key, handler, (k, old) => old + handler);
        }

        public void UnSubscribe(string key, MulticastDelegate handler)
        {
            // On an unknown key a null entry is added. Removing a handler that isn't there leaves
            // the delegate unchanged, and removing the last one leaves null, which FireEvent
            // skips.
            _events.AddOrUpdate(key, (MulticastDelegate)null, (k, old) => old - handler);
        }

        /// <summary>
        /// Снимает всех подписчиков ключа.
        /// </summary>
        public void UnPublish(string key)
        {
            _events.TryRemove(key, out _);
        }

        public void FireEvent(string key)
        {
            FireEvent(key, null, EventArgs.Empty);
        }

        public void FireEvent(string key, EventArgs e)
        {
            FireEvent(key, null, e);
        }

        public void FireEvent(string key, object sender, EventArgs e)
        {
            MulticastDelegate handler;
            // The delegate is read once, so handlers added or removed during the call don't affect
            // this firing. An exception from one handler stops the rest and reaches the caller.
            if (_events.TryGetValue(key, out handler))
                handler?.Invoke(sender, e);
        }
    }
}
