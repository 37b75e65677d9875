/*
 * Event data carrying one message string, set once in the constructor and read-only afterwards.
 */
using System;

namespace Brabenia.TimeCard.DbMgr.Direct
{
    public class ActionEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public ActionEventArgs(string s)
        {
            Message = s;
        }
    }
}
