/*
 * Credential block of type PIN holding the PIN as ASCII bytes, built from a string or parsed from
 * a byte array through the base class.
 */
using System;
using System.Text;

namespace SeltaVia.Alternativ.AssaAbloy.Credentials
{
    public class CBPin : CredentialBlock
    {
        public string Pin { get; private set; }
        public override UintVar ValidBits { get; protected set; }
        public override byte[] Credential { get; protected set; }

        public CBPin(string pin) : base(CredentialBlockType.PIN)
        {
            // A null or empty PIN throws.
            if (pin == null ||  pin.Length <= 0) throw new ArgumentException("PIN");
            Pin = pin;
            Credential = new byte[pin.Length];
            // ASCII encodes each char as one byte, so the credential length equals the string
            // length, with non-ASCII chars becoming '?'.
            Array.Copy(Encoding.ASCII.GetBytes(pin), Credential, Credential.Length);
        }

        public CBPin(byte[] data, int startindex) : base(CredentialBlockType.PIN, data, startindex)
        {
            Pin = Encoding.ASCII.GetString(Credential);
        }

        public override string ToString()
        {
            return $"PIN: {Pin.Length} Sign";
        }
    }
}
