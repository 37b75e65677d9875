/*
 * Remoting callback: as a MarshalByRefObject it is called by reference from another process.
 * ClientCallbackNotify forwards each event to the subscribed NotifyListener handlers.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Messaging;

namespace Brabenia.TimeCard.Core.Rmi
{
    public class ClientCallback : MarshalByRefObject
    {
        public event NotifyListener NotifyListener;

        public ClientCallback(NotifyListener listener = null)
        {
            this.NotifyListener += listener;
        }

        /// <summary>
        /// OneWay means the remote caller does not wait for the handlers and gets no result or
        /// exception back. With no handlers, the event is dropped.
        /// </summary>
        [OneWay]
        public void ClientCallbackNotify(Event e)
        {
            if (this.NotifyListener != null)
                this.NotifyListener(e);
        }
    }
}
