/*
 * Keeps a lock-guarded list of event listeners and pushes each event to every listener whose Id
 * flags include the event's Id, each call on its own new thread. A listener is held at most once,
 * and one whose Notify throws is dropped from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brabenia.TimeCard.Core.Rmi;
using System.Threading;

namespace Brabenia.TimeCard.Agent.Rmi
{
    public class EventMgr : TimeCardRmiMgr, IEventMgr
    {
        private List<EventListener> listeners = new List<EventListener>();

        public EventMgr()
            : base()
        {
        }

        public void RegisterListener(EventListener listener)
        {
            lock (listeners)
            {
                // Removing before adding keeps one entry per listener and moves a re-registered
                // one to the end.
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
            EventListener[] current;
            lock (listeners)
            {
                // Copying under the lock lets threads started below remove failed listeners
                // without disturbing this loop.
                current = listeners.ToArray();
            }

            foreach (EventListener l in current)
            {
                // Listener Id A|B receives event A; an event Id of zero matches every listener.
                if (l.Id.HasFlag(e.Id))
                {
                    Thread thread = new Thread(StartClientNotify);
                    thread.Start(new object[]{l, e});
                }
            }
        }

        private void StartClientNotify(object parameter)
        {
            object[] parameters = (object[])parameter;
            EventListener l = (EventListener)parameters[0];
            Event e = (Event)parameters[1];

            try
            {
                l.Notify(e);
            }
            catch
            {
                // Any exception drops the listener, so it gets no later events until it registers
                // again.
                lock (listeners)
                {
                    listeners.Remove(l);
                }
            }
        }
    }
}
