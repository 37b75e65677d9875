namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// \brief Base class of all data blocks of a telegram
    /// </summary>
    public abstract class BlockClass
    {

        /// <summary>
        /// \brief Returns the length of this block
        /// </summary>
        public abstract int Length { get; }

        /// <summary>
        /// \brief Returns the block in a byte array
        /// </summary>
        public abstract byte[] ToByteArray();
    }
}
