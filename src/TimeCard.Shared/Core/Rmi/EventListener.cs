/*
 * Serializable filter that pairs an event id and action with a NotifyListener delegate. The
 * one-argument constructor selects EventId.All with EventAction.Unknow, and the three-argument
 * constructor narrows both after calling it.
 */
using System;

namespace Brabenia.TimeCard.Core.Rmi
{
    [Serializable]
    public class EventListener
    {
        public EventId Id { get; set; }
        public EventAction Action { get; set; }
        public NotifyListener Notify { get; private set; }

        public EventListener(NotifyListener notifyListener)
        {
            this.Id = EventId.All;
            this.Action = EventAction.Unknow;
            this.Notify = notifyListener;
        }

        public EventListener(EventId onlyEvents, EventAction actionOnly, NotifyListener notifyListener) : this(notifyListener)
        {
            this.Id = onlyEvents;
            this.Action = actionOnly;
        }
    }
}
