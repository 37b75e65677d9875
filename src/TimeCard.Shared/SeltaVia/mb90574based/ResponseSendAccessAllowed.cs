/*
 * Answers an access check. The device application must implement IAccDeviceApplication, which
 * decides the AccessCode for the card and may supply a visitor name. The 128-byte payload holds
 * the code in byte 0 and up to 20 ASCII bytes of the name from byte 1, with all other bytes zero.
 */
using System;
using System.Linq;
using System.Text;

namespace SeltaVia.mb90574based
{
    public class ResponseSendAccessAllowed : ResponseMB90574<MB90574Based>
    {
        /// <summary>
        /// State to Access
        /// </summary>
        public readonly AccessCode AllowedState;

        public string VisitorName { get;private set; }

        public ResponseSendAccessAllowed(RequestSendAccessAllowed request) : base(request)
        {
            if(!(this.Device.DevApp is IAccDeviceApplication))
            {
                throw new InvalidOperationException("Interface not implemented");
            }

            this.AllowedState = (this.Device.DevApp as IAccDeviceApplication).IsAccessAllowed(this.Device, request.CardNo);
            Log.Debug("CardNo: {0} {1}", request.CardNo, this.AllowedState.ToString());

            string visitor;
            (this.Device.DevApp as IAccDeviceApplication).IsVisitor(request.CardNo, out visitor);
            // Param_1 is set to 1 for every reply built here, whatever access code was decided.
            Param_1 = 1;
            this.VisitorName = visitor;
            this.bytes.AddRange(GenerateResultWithHeader(GetBytes()));
        }

        private byte[] GetBytes()
        {
            var rect = new byte[128];

            rect[0] = (byte)this.AllowedState;

            if (!String.IsNullOrEmpty(this.VisitorName))
            {
                byte[] name = Encoding.ASCII.GetBytes(this.VisitorName);
                // Longer names are cut, so a 25-character name contributes only its first 20
                // bytes. Encoding.ASCII turns non-ASCII characters into '?'.
                Array.Copy(name, 0, rect, 1, Math.Min(20, name.Length));
            }
            
            return rect;
        }
    }
}
