/*
 * Pairs SuspendEvents, which takes a caller's EventInvoker list, with ResumeEvents.
 */
using System.Collections.Generic;
using Com.CalriNo.Util;

namespace Com.CalriNo.TickUpDownVolume
{
    internal interface ISuspendEvents
    {
        void SuspendEvents(List<EventInvoker> suspendedEvents);
        void ResumeEvents();
    }
}
