/*
 * Answers absence requests in two phases that share the device's AbsencesToSend array. With both
 * parameters zero, the list is loaded and stored on the device. The reply is then only a header,
 * with the count in Param_1 and the application's next value in Param_2. With Param_1 equal to 1,
 * Param_2 indexes the stored array, and the reply carries that record encoded by GetBytes. Any
 * other combination adds nothing to the telegram bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brabenia.TimeCard.EntityFramework;

namespace SeltaVia.mb90574based
{
    public class ResponseSendAbsence : ResponseMB90574<MB90574Based>
    {
        public ResponseSendAbsence(RequestSendAbsence request) : base(request)
        {
            var device = this.Device;
            if (this.Param_1 == 0 && this.Param_2 == 0)
            {
                Log.Debug("Abwesenheitsinfos werden generiert...");

                int next;
                var absences = device.DevApp.GetABSENCEs(device, out next);

                this.Device.AbsencesToSend = absences;
                
                this.Param_1 = absences.Length;
                this.Param_2 = next;

                this.bytes.AddRange(GenerateResultWithHeader(null));
            }
            else if (this.Param_1 == 1)
            {
                Log.Debug("Abwesenheitsdaten werden generiert...");

                var abss = this.Device.AbsencesToSend;
                
                // The first phase must have run for this device. A missing list, or an index
                // outside 0 to Length-1, throws instead of reading out of range.
                if (abss == null || this.Param_2 < 0 || abss.Length <= this.Param_2)
                    throw new InvalidOperationException("invalid absence");


                var s = abss[this.Param_2];

                Log.Debug("Abwesenheit: {0} ({1})", s.Name, s.Token);

                this.bytes.AddRange(GenerateResultWithHeader(GetBytes(s)));
            }
        }

        /// <summary>
        /// Lays out one absence as 16 bytes: signature -1 and an unused zero as two Int16, the ID
        /// as one byte, a zero, the token as five ASCII bytes, a zero and four fill bytes. That is
        /// 2+2+1+1+5+1+4 = 16.
        /// </summary>
        public static byte[] GetBytes(tblABSENCE absence)
        {
            var rect = new List<byte>();

            rect.AddRange(BitConverter.GetBytes((Int16)(-1))); // signature
            rect.AddRange(BitConverter.GetBytes((Int16)(0)));  // unused
            // The cast keeps only the low eight bits, so ID 300 is sent as 44.
            rect.Add((byte)absence.Id);  // ID
            rect.Add(0);

            byte[] name = PDU.UTF8toASCIIByteArray(absence.Token);
            // Array.Resize truncates longer tokens to five bytes and pads shorter ones with zeros.
            Array.Resize(ref name, 5);
            rect.AddRange(name);// Name
            rect.Add(0);

            byte[] fill = new byte[4];
            rect.AddRange(fill);

            if (rect.Count != 16)
            {
                throw new System.IO.InvalidDataException("internal absence copy error");
            }

            return rect.ToArray();
        }


    }
}
