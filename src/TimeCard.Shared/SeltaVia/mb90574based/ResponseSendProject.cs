/*
 * Serves the device's project list in two phases that share the device's ProjectsToSend list. When
 * Param_1 is zero and Param_2 is zero or one, the list is fetched and stored, and its count is
 * returned in Param_1 with no payload. Each later request with Param_1 equal to 1 sends the first
 * remaining project as a 32-byte record and removes it. Projects therefore go out in list order
 * whatever Param_2 holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brabenia.TimeCard.EntityFramework;

namespace SeltaVia.mb90574based
{
    public class ResponseSendProject : ResponseMB90574<MB90574Based>
    {
        public ResponseSendProject(RequestSendProject request) : base(request)
        {
            if (this.Param_1 == 0 && (this.Param_2 == 0 || this.Param_2 == 1))
            {
                Log.Debug("Projektinfos werden generiert...");

                var projs = this.Device.DevApp.GetPROJECTs(this.Device);

                // A null result becomes an empty list, so the reply count is 0 instead of the call
                // throwing.
                var temp = projs != null ? projs.ToList() : new List<tblPROJECT>();

                this.Device.ProjectsToSend = temp;
                
                this.Param_1 = temp.Count;
                this.Param_2 = 1;

                Log.Debug("Zugewiesene Projekte: {0}, Status: {1}", this.Param_1, this.Param_2);

                this.bytes.AddRange(GenerateResultWithHeader(null));
            }
            else if (this.Param_1 == 1)
            {
                Log.Debug("Projektdaten werden generiert...");

                var prjs = this.Device.ProjectsToSend;

                // Requesting data before the first phase, or after every project has been sent,
                // throws.
                if(prjs == null || prjs.Count <= 0)
                    throw new InvalidOperationException("project not exist");

                var s = prjs[0];

                this.Param_2 = 1;

                Log.Debug("Projekt: {0} ({1}) No: {2}", s.Name, s.Token, s.Number);


                this.bytes.AddRange(GenerateResultWithHeader(GetBytes(s)));
                // The project is removed only after encoding succeeds, so one that makes GetBytes
                // throw stays at the front.
                prjs.RemoveAt(0);
                this.Device.ProjectsToSend = prjs;
            }
            
            
        }

        public static byte[] GetBytes(tblPROJECT project)
        {
            // Numbers above 9999999, so more than seven decimal digits, are rejected. A null
            // number passes and is sent as 0.
            if(project.Number != null && project.Number > 9999999)
            {
                throw new System.IO.InvalidDataException("project number overflow (> 9999999)");
            }

            var rect = new List<byte>();

            rect.AddRange(BitConverter.GetBytes((Int16)(-1))); // signature
            rect.AddRange(BitConverter.GetBytes((Int16)(0)));     // unused
            rect.AddRange(BitConverter.GetBytes((UInt32)(project.Number.GetValueOrDefault()))); // Projektnummer
            // Token is used when present, and Name only when Token is null. The result is then
            // truncated or zero-padded to 16 bytes.
            byte[] name = Brabenia.TimeCard.EntityFramework.PDU.UTF8toASCIIByteArray(project.Token ?? project.Name);
            Array.Resize(ref name, 16);
            rect.AddRange(name);// Name

            rect.Add(0);
            rect.Add(0);
            
            byte[] another = new byte[6];
            rect.AddRange(another);

            // The record is 2+2+4+16+1+1+6 = 32 bytes.
            if (rect.Count != 32)
            {
                throw new System.IO.InvalidDataException("internal project copy error");
            }

            return rect.ToArray();
        }
    }
}
