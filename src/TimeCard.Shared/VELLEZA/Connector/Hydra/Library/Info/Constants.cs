/*
 * Holds two string constants: a connector alias and a longer identification-token name that begins
 * with that same alias.
 */
namespace VELLEZA.Connector.Hydra.Library.Info
{
    public class Constants
    {
        public const string Alias = "VELLEZA.Connector.Hydra";
        public const string Identification_Token = "VELLEZA.Connector.Hydra.Identification.Token";
    }
}
