/*
 * Serves as the abstract base for import handlers. It keeps a database context passed in at
 * construction, and leaves the actual import to derived classes through Import. Derived classes
 * report progress by calling AddText or its warning and error wrappers, which raise
 * OnImportUpdateStatus. It also offers small conversion helpers for hex strings, SHA-256 hashes,
 * device flags and numeric IPv4 addresses.
 */
using Brabenia.TimeCard.Import.UpdateHandler;
using System;
using System.Security.Cryptography;
using System.Text;
using Brabenia.TimeCard.EntityFramework;
using System.ComponentModel;
using System.Net;
using Brabenia.TimeCard.Enum;

namespace Brabenia.TimeCard.DbMgr
{
    public abstract class CtxImport: IImportUpdateHandler, IDisposable
    {
       
        /// <summary>
        /// Only derived classes can assign this; nothing in this class sets it.
        /// </summary>
        public ImportModul iModul { get; protected set; }

        protected ContextTIMECARD Ctx { get; private set; }

        public CtxImport(ContextTIMECARD ctx)
        {
            this.Ctx = ctx;
        }

        public abstract void Import(ImportModul modul, params object[] args);

        public event ImportUpdateStatusHandler OnImportUpdateStatus;

        public virtual void Dispose()
        {
           
        }

        protected void AddText(string text, InfoState state = InfoState.OK, Exception ex = null)
        {
            // With no subscribers, the message is silently dropped.
            if(OnImportUpdateStatus != null)
                OnImportUpdateStatus(text,state,ex);
        }

        protected void AddWarning(string text, WarningException ex = null)
        {
            AddText(text, InfoState.Warning,ex);
        }

        /// <summary>
        /// Wraps the plain warning text in a WarningException so subscribers always receive an
        /// exception object to inspect.
        /// </summary>
        protected void AddWarning(string text , string warning )
        {
            AddText(text, InfoState.Warning, new WarningException(warning));
        }

        protected void AddError(string text, Exception ex = null)
        {
            AddText(text, InfoState.Error, ex);
        }


        protected void AddError(string text, string errortext)
        {
            AddText(text, InfoState.Error, new Exception(errortext));
        }

        /// <summary>
        /// Trims, uppercases and strips spaces, then parses each pair of characters as one byte.
        /// For example, " 0a 1F" becomes "0A1F", which yields the two bytes 0x0A and 0x1F.
        /// </summary>
        protected byte[] HexStringToByteArray(string hexString)
        {

            hexString = hexString.Trim().ToUpper().Replace(" ", "");

            var bArray = new byte[hexString.Length / 2];

            for (var i = 0; i < hexString.Length; i += 2)
            {

                //get the hexadecimal representation from the string

                //convert it to base 16 and assign it to the byte array.

                bArray[i / 2] = System.Convert.ToByte(hexString.Substring(i, 2), 16);

            }

            return bArray;

        }

        protected byte[] GetSha256FromString(string strData)

        {

            // Encoding.ASCII turns any non-ASCII character into '?' before hashing, so the
            // resulting 32-byte hash covers that substituted text.
            var message = Encoding.ASCII.GetBytes(strData);
            using (var shaM = new SHA256Managed())
            {
                var code = shaM.ComputeHash(message);

                return code;
            }



        }

        /// <summary>
        /// Flags are tested in a fixed order and the first set bit wins. A value with both the
        /// network and WLAN bits set yields Network, and zero yields Unknown.
        /// </summary>
        protected DeviceType GetDeviceType(int tc6No)
        {
            if ((tc6No & (int)DeviceAutomatic.Official_Network_Module) > 0)
            {
                return DeviceType.Network;
            }
            else if ((tc6No & (int)DeviceAutomatic.Official_WLAN_Module) > 0)
            {
                return DeviceType.WLAN;
            }
            else if ((tc6No & (int)DeviceAutomatic.Official_Industrial_Module) > 0)
            {
                return DeviceType.IndustrialModule;
            }
            else if((tc6No & (int)DeviceAutomatic.Official_Ethernet_Module) > 0)
            {
                return DeviceType.ETHERNET;
            }
            else if ((tc6No & (int)DeviceAutomatic.TcOnline) > 0)
            {
                return DeviceType.Network;
            }
            else if((tc6No & (int)DeviceAutomatic.TcOnline_Local) > 0)
            {
                return DeviceType.Network;
            }
            else if((tc6No & (int)DeviceAutomatic.TcOnline_Cloud) > 0)
            {
                return DeviceType.CloudModul;
            }
            else if ((tc6No & (int)DeviceAutomatic.FromLaptop) > 0)
            {
                return DeviceType.TIMECARD;
            }
            else
            {
                return DeviceType.Unknown;
            }
        }

        protected string GetDeviceIP(long ip)
        {
            // IPAddress(long) reads the value as IPv4 with the low-order byte as the first octet,
            // so 0x0100007F prints as 127.0.0.1. Values beyond 32 bits throw
            // ArgumentOutOfRangeException.
            return new IPAddress(ip).ToString();

        }

    }
}
