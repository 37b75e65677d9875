/*
 * Entity class holding a STATE int for a KEY_DOOR value and its UPDATETIME.
 */
using System;

namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class DOORSTATE
    {
        public int PK_DOORSTATE { get; set; }
        public int KEY_DOOR { get; set; }
        public int STATE { get; set; }
        public DateTime UPDATETIME { get; set; }
    }
}
