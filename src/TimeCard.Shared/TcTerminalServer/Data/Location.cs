/*
 * A position fix with an accuracy value, plus a static great-circle distance helper.
 */
using System;
using System.Web;

namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    public class Location
    {
        public float Accuracy { get; set; }
        public double Altitude { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// An Accuracy of exactly 10 counts as neither fine nor vague.
        /// </summary>
        public bool IsFineLocation { get { if (this.Accuracy < 10) return true; return false; } }
        public bool IsVagueLocation { get { if (this.Accuracy > 10) return true; return false; } }
        public DateTime Time { get; set; }

        /// <summary>
        /// The defaults set Accuracy to 100, so a new Location is vague until Accuracy is changed.
        /// </summary>
        public Location()
        {
            this.Accuracy = 100;
            this.Altitude = 857;
            this.Latitude = 48.049646;
            this.Longitude = 8.208190;
            this.Time = System.DateTime.Now;
        }
        /// <summary>
        /// Uses the spherical law of cosines: the central angle in degrees times 60 times 1.1515
        /// gives statute miles. 'K' converts to kilometres, 'N' to nautical miles, and any other
        /// char returns miles. Example: from (0,0) to (1,0) this gives 69.09 miles, 111.19 km or
        /// about 60.0 nautical miles.
        /// </summary>
        public static double CalculateDistance(double lat1, double lon1, double lat2, double lon2, char unit)
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515;
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return (dist);
        }

        private static double deg2rad(double deg)
        {
            return (deg * System.Math.PI / 180.0);
        }

        private static double rad2deg(double rad)
        {
            return (rad / System.Math.PI * 180.0);
        }
    }
}
