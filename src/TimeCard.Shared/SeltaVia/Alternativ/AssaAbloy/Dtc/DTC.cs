/*
 * Holds a diagnostic trouble code as three bytes. Byte 0 is the source, byte 1 packs the category
 * in its high nibble and the category type in its low nibble, and byte 2 packs the enumeration
 * above the reserved nibble. The code can be parsed from a buffer, built from a UInt32, or built
 * from its fields. ToByteArray returns the internal array itself.
 */
using System;
using System.Text;

namespace SeltaVia.Alternativ.AssaAbloy.Dtc
{
  public class DTC : BlockClass
  {
    public Category Category { get; private set; }
    public byte CategoryType { get; private set; }
    public SourceType Source { get; private set; }
    public byte Enumeration { get; private set; }
    public byte Reserved { get; private set; }

    /// <summary>
    /// The UInt32 path takes bytes 1 to 3 of BitConverter's four-byte output, skipping byte 0.
    /// </summary>
    public DTC(UInt32 value) : this(BitConverter.GetBytes(value), 1)
    {
    }

    /// <summary>
    /// Always 3 bytes; Length and ToByteArray report this array.
    /// </summary>
    protected byte[] data = new byte[3];
    
    public DTC(byte[] data, int startindex = 0)
    {
      try
      {
        Array.Copy(data, startindex, this.data, 0, this.data.Length);

        // For example, byte 1 = 0x52 gives Category 5 and CategoryType 2, and byte 2 = 0x30 gives
        // Enumeration 3 and Reserved 0.
        byte b = this.data[1];
        Category = (Category)(b >> 4);
        CategoryType = (byte)(b & 0xF);
        Source = (SourceType)this.data[0];
        b = this.data[2];
        Enumeration = (byte)(b >> 4);
        Reserved = (byte)(b & 0xF);
      }
      catch (Exception e)
      {
        throw new ArgumentException("DTC", e);
      }
    }

    public DTC(Category category, byte categoryType, SourceType source, byte enumeration, byte reserved = 0)
    {
      Category = category;
      CategoryType = categoryType;
      Source = source;
      Enumeration = enumeration;
      Reserved = reserved;
      // This constructor writes the category byte at index 1 and the source at index 0, the same
      // layout that parsing reads.
      byte b = (byte)category;
      b <<= 4;
      b |= categoryType;
      this.data[1] = b;
      this.data[0] = (byte)source;
      b = enumeration;
      b <<= 4;
      b |= reserved;
      this.data[2] = b;
    }

    public override int Length => data.Length;

    public override byte[] ToByteArray() => data;
  }
}
