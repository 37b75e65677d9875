/*
 * Credential block type codes; MifareUID (0x0200) and DynamicData (0x0201) share the high byte
 * 0x02.
 */
namespace SeltaVia.Alternativ.AssaAbloy.Credentials
{
    public enum CredentialBlockType
    {
        Unknown = 0x0000,
        Custom = 0x10,
        SourceDetails = 0x0100,
        MifareUID = 0x0200,
        DynamicData = 0x0201,
        iClassAccessId = 0x0300,
        ISO14443Buid = 0x0400,
        ISO15693uid = 0x0500,
        LegicUid = 0x0600,
        SIO = 0x0700,
        PIN = 0x0800
    }
}
