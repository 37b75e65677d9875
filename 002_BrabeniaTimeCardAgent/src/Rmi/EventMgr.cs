/*
 * Keeps a lock-guarded list of remote event listeners and passes each event to those whose Id
 * flags include the event's Id. Registering a listener that is already present moves it to the end
 * instead of adding it twice. Notify copies the list under the lock, then starts one thread per
 * matching listener. A listener whose callback throws is removed from the list by that thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brabenia.TimeCard.Core.Rmi;
using System.Threading;

namespace Brabenia.TimeCard.Agent.Rmi
{
    public class EventMgr : TimeCardRmiMgr, IEventMgr
    {
        private List<EventListener> listeners = new List<EventListener>();

        public void RegisterListener(EventListener listener)
        {
            lock (listeners)
            {
                // Removing and then re-adding keeps exactly one entry for the listener and puts it
                // last.
                if (listeners.Contains(listener))
                {
                    listeners.Remove(listener);
                }

                listeners.Add(listener);
            }
        }

        public void UnregisterListener(EventListener listener)
        {
            lock (listeners)
            {
                if (listeners.Contains(listener))
                {
                    listeners.Remove(listener);
                }
            }

        }

        public bool IsAlive()
        {
            return true;
        }

        public void Notify(Event e)
        {
            EventListener[] snapshot;
            lock (listeners)
            {
                // Callbacks work from this copy, so they run without holding the lock, and
                // removals made by StartClientNotify cannot disturb the enumeration.
                snapshot = listeners.ToArray();
            }
            foreach (EventListener eventListener in snapshot)
            {
                // HasFlag matches only when every bit of e.Id is also set in the listener's Id.
                if (eventListener.Id.HasFlag(e.Id))
                {
                    Thread t = new Thread(new ParameterizedThreadStart(StartClientNotify));
                    t.Start(new object[] { eventListener, e });
                }
            }
        }

        private void StartClientNotify(object parameter)
        {
            object[] param = (object[])parameter;
            EventListener eventListener = (EventListener)param[0];
            Event e = (Event)param[1];
            try
            {
                eventListener.Notify(e);
            }
            catch
            {
                // Any failure in the remote call, of any kind, drops the listener permanently
                // until it registers again.
                lock (listeners)
                {
                    listeners.Remove(eventListener);
                }
            }
        }
    }
}
