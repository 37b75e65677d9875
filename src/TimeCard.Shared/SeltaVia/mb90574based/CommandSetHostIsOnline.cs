/*
 * Sends 0x02, 0x2F and one flag byte to the application, 1 when IsOnline is true and 0 otherwise.
 */
using System;

namespace SeltaVia.mb90574based
{
    public class CommandSetHostIsOnline : CommandMB90574<MB90574Based>
    {
        public CommandSetHostIsOnline(MB90574Based device, Boolean IsOnline) : base(device, TargetApp.ID_APPLIC)
        {
            byte online = 0;

            if (IsOnline)
                online = 1;

            bytes.Add((byte)0x02);
            bytes.Add((byte)0x2f);
            bytes.Add(online);
        }
    }
}
