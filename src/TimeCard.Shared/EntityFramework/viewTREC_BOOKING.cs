/*
 * A plain data shape for a booking row with subsystem, person, time, type code and description,
 * plus an image string and optional X and Y location values.
 */
using System;

using Newtonsoft.Json;

using NLog;
using System.Data.Entity;

namespace Brabenia.TimeCard.EntityFramework
{
    public class viewTREC_BOOKING
    {
        public int Id { get; set; }

        public int eSubSystem { get; set; }

        public int refPerson { get; set; }

        public DateTime BookingTime { get; set; }

        public int eType { get; set; }

        public string Description { get; set; }

        public string Image { get; set; }

        public double? LocationX { get; set; }

        public double? LocationY { get; set; }
    }
}
