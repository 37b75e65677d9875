/*
 * Decodes four 32-bit counters, for reads, writes, erased pages and errors, from the first 16
 * bytes in host byte order. Null or shorter data leaves all four at zero without raising an error.
 * ToString labels the counters with the command's statistic type.
 */
using System;

namespace SeltaVia.mb90574based
{
    public class ResultStatistic : ResultMB90574<MB90574Based, CommandGetStatistic>
    {
        public int Read { get; private set; }

        public int Write { get; private set; }

        public int ErasePages { get; private set; }

        public int Errors { get; private set; }

        public ResultStatistic(CommandGetStatistic cmd, byte[] data) : base(cmd, data, TargetApp.ID_APPLIC)
        {
            if (data != null && data.Length >= 16)
            {
                Read = BitConverter.ToInt32(data, 0);
                Write = BitConverter.ToInt32(data, 4);
                ErasePages = BitConverter.ToInt32(data, 8);
                Errors = BitConverter.ToInt32(data, 12);
            }
        }

        public override string ToString()
        {
            return string.Format("Statistic {0}: Read {1}, Write {2}, ErasePage {3}, Error {4}", 
                this.Command.SType.ToString(), this.Read, this.Write, this.ErasePages, this.Errors);
        }
    }
}
