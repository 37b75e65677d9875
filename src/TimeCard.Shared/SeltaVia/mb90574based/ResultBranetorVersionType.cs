/*
 * Reads a version text from the reply. At least nine bytes are required. The whole payload is
 * decoded as ASCII and trailing NUL padding is trimmed. ToString returns that text unchanged.
 */
using System;
using System.Text;

namespace SeltaVia.mb90574based
{
    public class ResultBranetorVersionType : ResultMB90574<MB90574Based, CommandGetBranetorVersion>
    {
        public string VersionMessage { get; private set; }

        public ResultBranetorVersionType(CommandGetBranetorVersion cmd, byte[] data) : base(cmd, data, TargetApp.ID_APPLIC)
        {
        }
        
        public override void Parse(byte[] data)
        {

            if (data == null || data.Length < 9)
            {
                throw new AcknowledgeException (Ack.LEN_ERROR, "Bonobox version data");
            }
            
            this.VersionMessage = new ASCIIEncoding().GetString(data).TrimEnd((char)0);

            base.Parse(data);
        }

        public override string ToString()
        {
            return this.VersionMessage;
        }
    }
}
