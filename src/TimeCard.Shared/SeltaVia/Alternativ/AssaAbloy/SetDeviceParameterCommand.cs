/*
 * Builds the frame that writes parameters to an end device: the op-code byte, the device ID bytes,
 * then the serialized block array of parameter commands. The commands are also logged at debug
 * level.
 */
namespace SeltaVia.Alternativ.AssaAbloy
{
    /// <summary>
    /// Ermöglicht das Einstellen von Werten im Endgerät. 
    /// </summary>
    public class SetDeviceParameterCommand : Command<AAIpHub>
    {
        /// <summary>
        /// Op-Code
        /// </summary>
        public PDUid PduID
        {
            get { return PDUid.SetDeviceParameterCommand; }
        }

        public SetDeviceParameterCommand(AAIpHub device, DeviceID id, BlockArray<DeviceParameterCmdBlock> commands)
            : base(device)
        {
            bytes.Add((byte)PduID);
            bytes.AddRange(id.ToByteArray());
            bytes.AddRange(commands.ToByteArray());
            Log.Debug(commands);
        }
    }
}
