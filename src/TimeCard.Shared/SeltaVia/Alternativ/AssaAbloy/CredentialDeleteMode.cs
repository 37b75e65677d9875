/*
 * Credential deletion modes valued 0 to 4, with DeleteSingle at 4.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public enum CredentialDeleteMode
    {
        Reserved,
        DeleteAllDynamic,
        DeleteAllStatic,
        DeleteAllDynamicAndStatic,
        DeleteSingle
    }
}
