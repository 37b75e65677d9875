using System;

namespace SeltaVia
{
    /// <summary>
    /// A telegram was not acknowledged as expected: Ack names the code (length error, comm
    /// error, missing confirmation ...).
    /// </summary>
    [Serializable]
    public class AcknowledgeException : Exception
    {
        public Ack Ack { get; private set; }

        public AcknowledgeException(Ack ack)
            : this(ack, null)
        {
        }

        public AcknowledgeException(Ack ack, string message)
            : base(string.IsNullOrEmpty(message) ? string.Format("Acknowledge {0}", ack) : string.Format("Acknowledge {0}: {1}", ack, message))
        {
            Ack = ack;
        }

        protected AcknowledgeException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
