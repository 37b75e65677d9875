/*
 * Credential block of type MifareUID holding a tag UID, either given directly or parsed from a
 * byte array by the base class.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy.Credentials
{
    public class CBMifareUID : CredentialBlock
    {
        public override UintVar ValidBits { get; protected set; }
        public override byte[] Credential { get; protected set; }

        public CBMifareUID(byte[] uid) : base(CredentialBlockType.MifareUID)
        {
            // Only a UID of exactly seven bytes is accepted; null or any other length throws.
            if (uid == null || uid.Length != 7) throw new ArgumentException("MIFARE UID");
            Credential = new byte[uid.Length];
            Array.Copy(uid, Credential, Credential.Length);
        }

        public CBMifareUID(byte[] data, int startindex) : base(CredentialBlockType.MifareUID, data, startindex)
        {
        }

        public override string ToString()
        {
            return $"Mifare Uid: {BitConverter.ToString(Credential)}";
        }
    }
}
