/*
 * Contract for devices that encrypt and decrypt telegrams; Decrypt also takes a length.
 */
namespace SeltaVia
{
    public interface ICryptDevice
    {
        bool UseCryptFeatures { get; }
        byte[] Encrypt(byte[] telegram);
        byte[] Decrypt(byte[] telegram, int length);
    }
}
