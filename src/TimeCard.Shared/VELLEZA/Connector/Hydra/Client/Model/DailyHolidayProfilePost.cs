using System.Runtime.Serialization;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// A daily holiday profile to create. The product's code only passes it on inside its parent model.
    /// </summary>
    [DataContract]
    public class DailyHolidayProfilePost
    {
    }
}
