/*
 * A credential block of type SourceDetails. Its two payload bytes are a MainDetails code followed
 * by an additional-details byte. The second constructor decodes the block from a buffer through
 * the base-class parser instead.
 */
namespace SeltaVia.Alternativ.AssaAbloy.Credentials
{
  public class CBSourceDetails : CredentialBlock
  {
    public override UintVar ValidBits { get; protected set; }
    public override byte[] Credential { get; protected set; }

    public CBSourceDetails(MainDetails main, byte additionalDetails)
      : base(CredentialBlockType.SourceDetails)
    {
      Credential = new byte[2];
      Credential[0] = (byte)main;
      Credential[1] = additionalDetails;
    }

    public CBSourceDetails(byte[] data, int startindex)
    : base(CredentialBlockType.SourceDetails, data, startindex)
    {
    }
  }
}
