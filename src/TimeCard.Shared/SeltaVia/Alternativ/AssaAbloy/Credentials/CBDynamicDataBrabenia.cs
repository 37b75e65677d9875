/*
 * Credential block of type DynamicData holding a card number, built either from the number or by
 * parsing a byte array through the base class.
 */
using System;

namespace SeltaVia.Alternativ.AssaAbloy.Credentials
{
    public class CBDynamicDataBrabenia : CredentialBlock
    {
        public int CardNo { get; private set; }
        public override UintVar ValidBits { get; protected set; }
        public override byte[] Credential { get; protected set; }

        public CBDynamicDataBrabenia(int brabeniaCardNo) : base(CredentialBlockType.DynamicData)
        {
            CardNo = brabeniaCardNo;
            // BitConverter yields four bytes in the machine's byte order.
            Credential = BitConverter.GetBytes(brabeniaCardNo);
        }

        public CBDynamicDataBrabenia(byte[] data, int startindex) : base(CredentialBlockType.DynamicData, data, startindex)
        {
            CardNo = PDU.CheckConvertInt32(Credential, 0);
        }

        public override string ToString()
        {
            return $"BRABENIA CardNo: {CardNo}";
        }
    }
}
