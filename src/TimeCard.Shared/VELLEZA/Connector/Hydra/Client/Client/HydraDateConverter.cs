using Newtonsoft.Json.Converters;

namespace VELLEZA.Connector.Hydra.Client.Client
{
    /// <summary>
    /// Writes and reads the model properties that carry a calendar date as an ISO date without time.
    /// </summary>
    public class HydraDateConverter : IsoDateTimeConverter
    {
        public HydraDateConverter()
        {
            DateTimeFormat = "yyyy-MM-dd";
        }
    }
}
