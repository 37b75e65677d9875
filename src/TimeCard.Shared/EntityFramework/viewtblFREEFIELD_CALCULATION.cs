/*
 * A plain data shape linking a free field to a calculation by id, with the field's name and a
 * string value.
 */
using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewtblFREEFIELD_CALCULATION
    {
        public int Id { get; set; }

        public int refFreeField { get; set; }

        public int refCalculation { get; set; }

        public string Value { get; set; }

        public string Name { get; set; }
    }
}
