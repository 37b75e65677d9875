/*
 * Builds the frame that asks for a group's activator state: a single op-code byte followed by the
 * device group ID bytes, with nothing after them.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    public class GetActivatorStateCommand : Command<AAIpHub>
    {
        /// <summary>
        /// Op-Code
        /// </summary>
        public PDUid PduID
        {
            get { return PDUid.GetActivatorStateCommand; }
        }

        public GetActivatorStateCommand(AAIpHub device, ID deviceGroupID)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(deviceGroupID.ToByteArray());
        }
    }
}
