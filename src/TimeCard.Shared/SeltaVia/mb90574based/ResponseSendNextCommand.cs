/*
 * Hands the device the next queued command. If the device's Commands queue is not empty, one
 * command is dequeued, logged as hex and sent as the payload behind the result header. Otherwise
 * only the header is sent. Each response removes at most one command from the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SeltaVia.mb90574based
{
    public class ResponseSendNextCommand : ResponseMB90574<MB90574Based>
    {
        public ResponseSendNextCommand(RequestSendNextCommand request) : base(request)
        {
            var device = this.Device;
            
            if(device.Commands.Any())
            {
                Log.Info("Neue Anfrage aus der Warteschlange wird generiert...");
                var newCmd = (Telegram<MB90574Based>)device.Commands.Dequeue();
                Log.Info("PDU gesendet: " + BitConverter.ToString(newCmd.bytes.ToArray()));
                this.bytes.AddRange((IEnumerable<byte>)GenerateResultWithHeader(newCmd.ToArray()));
                return;
            }

            this.bytes.AddRange((IEnumerable<byte>)GenerateResultWithHeader(null));
        }
    }
}
