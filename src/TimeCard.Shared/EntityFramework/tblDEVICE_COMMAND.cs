/*
 * Holds one command for a device with an execution time, an optional validation span, two optional
 * int parameters and an optional byte array of arguments.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblDEVICE_COMMAND
    {
        public int Id { get; set; }
        public int refDevice { get; set; }
        public System.DateTime ExecuteTime { get; set; }
        public Nullable<System.TimeSpan> Validation { get; set; }
        public int Command { get; set; }
        /// <summary>
        /// The Rellaistest comment in tblDEVICE.Action names Param_1 as the relay and Param_2 as
        /// its number of seconds.
        /// </summary>
        public Nullable<int> Param_1 { get; set; }
        public Nullable<int> Param_2 { get; set; }
        public byte[] Arguments { get; set; }
    
        public virtual tblDEVICE tblDEVICE { get; set; }
    }
}
