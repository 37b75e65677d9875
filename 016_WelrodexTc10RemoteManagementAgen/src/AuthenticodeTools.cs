/*
 * Answers two questions about a signed file. The first is whether Windows accepts its Authenticode
 * signature, checked by a P/Invoke call to WinVerifyTrust with native buffers built from the
 * structs in WINTRUSTDATA.cs. The second is whether the signer certificate's subject carries a
 * fixed common name.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Welrodex.Tc10RemoteManagementAgent
{
    public static class AuthenticodeTools
    {
        [DllImport("Wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern uint WinVerifyTrust(
            IntPtr hWnd,
            IntPtr pgActionID,
            IntPtr pWinTrustData);

        /// <summary>
        /// Marshals the action GUID and the trust data into HGlobal blocks and passes their
        /// addresses with no window handle. It returns the raw status, and the using blocks free
        /// all three native allocations once the call returns.
        /// </summary>
        private static uint WinVerifyTrust(string fileName)
        {
            Guid wintrust_action_generic_verify_v2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
            uint result = 0;
            using (WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            using (UnmanagedPointer guidPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocMethod.HGlobal))
            using (UnmanagedPointer wvtDataPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocMethod.HGlobal))
            {
                WINTRUST_DATA data = new WINTRUST_DATA(fileInfo);
                IntPtr pGuid = (IntPtr)guidPtr;
                IntPtr pData = (IntPtr)wvtDataPtr;
                Marshal.StructureToPtr(wintrust_action_generic_verify_v2, pGuid, true);
                Marshal.StructureToPtr(data, pData, true);
                result = WinVerifyTrust(IntPtr.Zero, pGuid, pData);
            }

            return result;
        }
        public static bool IsTrusted(string fileName)
        {
            // WinVerifyTrust reports success as zero, so every other status, including that for an
            // unsigned file, counts as untrusted.
            return WinVerifyTrust(fileName) == 0;
        }

        public static bool IsSignedByWelrodex(string filename)
        {
            try
            {
                using (X509Certificate x509 = X509Certificate.CreateFromSignedFile(filename))
                {
                    // The subject is split on commas and each part is trimmed. The common-name
                    // match is case-insensitive and only needs a substring of any one part. Any
                    // exception, such as for an unsigned or unreadable file, yields false.
                    var pairs = x509.Subject.Split(',').Select(x => x.Trim());
                    return pairs.Any(x => x.ToLower().Contains("cn=welrodex gmbh"));
                }
            } catch (Exception)
            {
                return false;
            }
        }
    }
}
