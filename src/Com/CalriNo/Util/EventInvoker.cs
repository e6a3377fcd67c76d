using System;

namespace Com.CalriNo.Util
{
    /// <summary>
    /// An event held back for later: its args and the handler to raise it with.
    /// </summary>
    internal class EventInvoker
    {
        private readonly Action invoke;

        private EventInvoker(EventArgs e, Action invoke)
        {
            Event = e;
            this.invoke = invoke;
        }

        internal static EventInvoker Create<T>(object sender, T e, EventHandler<T> handler) where T : EventArgs
        {
            return new EventInvoker(e, () => handler(sender, e));
        }

        internal EventArgs Event { get; private set; }

        internal void InvokeEvent()
        {
            invoke();
        }
    }
}
