using System;

namespace SeltaVia
{
    /// <summary>
    /// The terminal has accepted the whole access-control file; ends the forced transfer.
    /// </summary>
    [Serializable]
    public class AccFileEndSuccessException : Exception
    {
        public AccFileEndSuccessException()
        {
        }

        public AccFileEndSuccessException(string message)
            : base(message)
        {
        }

        protected AccFileEndSuccessException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
