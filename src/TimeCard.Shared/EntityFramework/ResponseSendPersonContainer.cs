/*
 * Groups a person entity, an access-key entity, a boolean, three strings, an integer and a byte
 * array into one plain, settable object so they can be passed around together.
 */
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class ResponseSendPersonContainer
    {
        public tblPERSON Person { get; set; }

        public tblACCESS_KEY Access { get; set; }

        public bool Comming { get; set; }

        public string Gleitzeit { get; set; }
        public string Urlaub { get; set; } 
        public string Resturlaub { get; set; }
        public int CurrentProject { get; set; }
        public byte[] Acc_data { get; set; }
    }
}
