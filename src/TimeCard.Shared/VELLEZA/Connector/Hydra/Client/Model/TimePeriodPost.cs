using System.Runtime.Serialization;

namespace VELLEZA.Connector.Hydra.Client.Model
{
    /// <summary>
    /// A time period to create. The product's code only passes it on inside its parent model.
    /// </summary>
    [DataContract]
    public class TimePeriodPost
    {
    }
}
