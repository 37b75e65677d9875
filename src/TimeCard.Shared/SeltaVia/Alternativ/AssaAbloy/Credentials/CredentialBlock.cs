/*
 * Base class for the typed credential blocks carried in credential telegrams. A block is encoded
 * as an Int16 type, an Int16 payload length, a UintVar of valid bits and then the payload bytes.
 * The parsing constructor checks that the stored type matches the subclass type. ReadCredential
 * reads the type first and dispatches to the matching subclass, so a caller can decode a block
 * without knowing its kind.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SeltaVia.Alternativ.AssaAbloy.Credentials
{
  public abstract class CredentialBlock : BlockClass
  {
    public CredentialBlockType Type { get; private set; }
    public virtual UintVar ValidBits { get; protected set; }
    public virtual byte[] Credential { get; protected set; }

    public CredentialBlock(CredentialBlockType type, int validBits = 8, byte[] credential = null)
    {
      Type = type;
      ValidBits = new UintVar((byte)8);
      Credential = credential == null ? new byte[0] : credential;
    }

    /// <summary>
    /// This constructor throws ArgumentException when the type at startindex differs from the
    /// expected one. Any other failure, such as the declared length running past the array, is
    /// wrapped in an ArgumentException.
    /// </summary>
    public CredentialBlock(CredentialBlockType type, byte[] data, int startindex)
    {
      Type = type;
      try
      {
        int index = startindex;
        if (PDU.CheckConvertInt16(data, index) != (int)type)
          throw new ArgumentException("invalid credential block");
        index += 2;
        Int16 credLength = PDU.CheckConvertInt16(data, index);
        index += 2;
        ValidBits = new UintVar(data, index);
        index += ValidBits.Length;
        Credential = new byte[credLength];
        Array.Copy(data, index, Credential, 0, credLength);
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("Parse Credential Block", e);
      }
    }

    /// <summary>
    /// The 4 counts the two Int16 header fields. For example, a 1-byte ValidBits and a 4-byte
    /// credential give a length of 4 + 1 + 4 = 9.
    /// </summary>
    public override int Length => 4 + ValidBits.Length + Credential.Length;

    public override byte[] ToByteArray()
    {
      List<byte> bytes = new List<byte>();
      // BitConverter writes the two Int16 fields in the machine's byte order.
      bytes.AddRange(BitConverter.GetBytes((Int16)Type));
      bytes.AddRange(BitConverter.GetBytes((Int16)Credential.Length));
      bytes.AddRange(ValidBits.Data);
      bytes.AddRange(Credential);

      return bytes.ToArray();
    }

    public override string ToString()
    {
      return $"{Type.ToString()} {Credential.Length} bytes ";
    }

    /// <summary>
    /// Only DynamicData, SourceDetails, MifareUID and PIN are decoded; any other type value throws
    /// ArgumentException naming the type.
    /// </summary>
    public static CredentialBlock ReadCredential(byte[] data, int startindex)
    {
      try
      {
        CredentialBlockType bt = (CredentialBlockType)PDU.CheckConvertInt16(data, startindex);
        switch (bt)
        {
          case CredentialBlockType.DynamicData:
            return new CBDynamicDataBrabenia(data, startindex);
          case CredentialBlockType.SourceDetails:
            return new CBSourceDetails(data, startindex);
          case CredentialBlockType.MifareUID:
            return new CBMifareUID(data, startindex);
          case CredentialBlockType.PIN:
            return new CBPin(data, startindex);
          default:
            throw new ArgumentException($"Credential Block {bt.ToString()} not implemented");
        }
      }
      catch (ArgumentException ae)
      {
        throw ae;
      }
      catch (Exception e)
      {
        throw new ArgumentException("Parse Credential Block", e);
      }
    }
  }
}
