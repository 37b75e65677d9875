/*
 * Answers a person request. It asks the device application for a person container, using the
 * number in Param_2 and a flag for whether Param_1 is zero, and encodes the result as a 128-byte
 * record. When no person is found, Param_1 becomes 0 and only the header is sent. Otherwise
 * Param_1 becomes 1 and the record includes the person's main access key. When info logging is on,
 * the time of each of the three stages is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brabenia.TimeCard.EntityFramework;
using System.Diagnostics;

namespace SeltaVia.mb90574based
{
    public class ResponseSendPerson : ResponseMB90574<MB90574Based>
    {
        public ResponseSendPerson(RequestMB90574<MB90574Based> request) : base(request)
        {
            // The stopwatch exists only when info logging is enabled. Every later use checks the
            // same flag, so it is never touched while null.
            Stopwatch stp = null;
            if (Log.IsInfoEnabled)
            {
                stp = new Stopwatch();
                stp.Start();
            }
            Log.Debug("Personeninfo (Typ: {0}, Nr: {1} wird generiert...", this.Param_1, this.Param_2);

            // The boolean argument is true only when Param_1 is zero. The logger name is taken
            // from the device's Dbo.
            ResponseSendPersonContainer ret = this.Device.DevApp.GetPersonResponseContainer(this.Device, this.Param_2, this.Param_1 == 0, this.Device.Dbo.GetLoggerName());
            if(Log.IsInfoEnabled)
            {
                stp.Stop();
                Log.Info(string.Format("StopWatch: GetPersonResponseContainer in {0} ms", stp.ElapsedMilliseconds));
                stp.Restart();
            }

            // In the reply, Param_1 doubles as the found flag: 0 for no person, 1 for a record.
            if (ret.Person == null)
            {
                this.Param_1 = 0;
                this.bytes.AddRange(GenerateResultWithHeader(null));
                return;
            }

            this.Param_1 = 1;

            Log.Debug("Person: {0} {1}", ret.Person.Firstname, ret.Person.Surname);
            tblACCESS_KEY ackey = this.Device.DevApp.GetPERSON_MAINACCESS(ret.Person);

            if (Log.IsInfoEnabled)
            {
                stp.Stop();
                Log.Info(string.Format("StopWatch: GetPERSON_MAINACCESS in {0} ms", stp.ElapsedMilliseconds));
                stp.Restart();
            }

            this.bytes.AddRange(GenerateResultWithHeader(GetBytes(ret, ackey.AccessKey)));

            if (Log.IsInfoEnabled)
            {
                stp.Stop();
                Log.Info(string.Format("StopWatch: GenerateResultWithHeader(GetBytes( in {0} ms", stp.ElapsedMilliseconds));
                stp.Restart();
            }
        }

        /// <summary>
        /// Builds the fixed 128-byte person record. The fields are: four header bytes, the personal
        /// number and the card key as UInt32, a 22-byte name plus a zero, a 32-byte description
        /// plus a zero, seven Gleitzeit bytes plus a zero, the coming flag and a zero, Urlaub and
        /// Resturlaub as six bytes plus a zero each, the current project, 21 bytes of access data
        /// and 11 fill bytes.
        /// </summary>
        public static byte[] GetBytes(ResponseSendPersonContainer data, string ackey)
        {
            var rect = new List<byte>();

            rect.AddRange(BitConverter.GetBytes((Int16)(-1))); // signature
            rect.AddRange(BitConverter.GetBytes((Int16)(0)));  // unused
            // A missing personal number is sent as 0.
            rect.AddRange(BitConverter.GetBytes((UInt32)data.Person.PersonalNo.GetValueOrDefault(0))); // Personal number
            // UInt32.Parse throws unless the key is a decimal number between 0 and 4294967295.
            rect.AddRange(BitConverter.GetBytes(UInt32.Parse(ackey))); // card key master
            byte[] fullname = PDU.UTF8toASCIIByteArray(data.Person.Firstname + " " + data.Person.Surname);
            // The name is truncated or zero-padded to exactly 22 bytes, so longer names are cut.
            Array.Resize(ref fullname, 22);
            rect.AddRange(fullname); // Fullname (22 Bytes)
            rect.Add(0);                                       // unused

            // The description is always empty, which yields 32 zero bytes.
            byte[] descr = PDU.UTF8toASCIIByteArray("");
            Array.Resize(ref descr, 32);
            rect.AddRange(descr); // Descr (32 Bytes)
            rect.Add(0);

            byte[] gleitzeit = PDU.UTF8toASCIIByteArray(data.Gleitzeit);
            Array.Resize(ref gleitzeit, 7);
            rect.AddRange(gleitzeit);
            rect.Add(0);
            rect.Add(data.Comming ? (byte)1 : (byte)0);        // Comming
            rect.Add(0);                                       // unused

            byte[] urlaub = PDU.UTF8toASCIIByteArray(data.Urlaub);
            Array.Resize(ref urlaub, 6);
            rect.AddRange(urlaub); // Urlaub
            rect.Add(0);

            byte[] resturlaub = PDU.UTF8toASCIIByteArray(data.Resturlaub);
            Array.Resize(ref resturlaub, 6);
            rect.AddRange(resturlaub); // Resturlaub
            rect.Add(0);

            rect.AddRange(BitConverter.GetBytes(data.CurrentProject)); // Current Project

            // Missing access data is replaced, on the container itself, by 21 zero bytes. Any
            // other length than 21 throws.
            if (data.Acc_data == null)
                data.Acc_data = new byte[21];

            if (data.Acc_data.Length != 21)
            {
                throw new System.IO.InvalidDataException("invalid access control person data");
            }

            rect.AddRange(data.Acc_data); // ZUKO Data

            byte[] fill = new byte[11];
            rect.AddRange(fill);

            // The fixed fields add up to 124 bytes. The total is 128 only when CurrentProject
            // encodes to four bytes.
            if (rect.Count != 128)
            {
                throw new System.IO.InvalidDataException("internal person copy error");
            }

            return rect.ToArray();
        }


    }
}
