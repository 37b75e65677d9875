/*
 * Checks Authenticode signatures on files through the Windows WinVerifyTrust API and by inspecting
 * the signing certificate. WinVerifyTrust(string) builds a WINTRUST_FILE_INFO for the path and
 * copies the action GUID and trust data into HGlobal memory owned by UnmanagedPointer instances.
 * It then calls the native function, and IsTrusted treats a zero result as trusted. Each of the
 * two signer checks reads the signer certificate from the file and requires both a fixed common
 * name in its subject and a thumbprint from a fixed list.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Welrodex.Tc10RemoteManagementAgent
{
    /// <summary>
    /// Selects which Marshal free function UnmanagedPointer calls for its memory.
    /// </summary>
    [Flags]
    internal enum AllocMethod
    {
        HGlobal,
        CoTaskMem
    }

    /// <summary>
    /// Check for memory allocated on the HGlobal or CoTaskMem heaps.
    /// </summary>
    internal sealed class UnmanagedPointer : IDisposable
    {
        /// <summary>
        /// Reset to zero after freeing, so a second Dispose or the finaliser does not free the same
        /// block again.
        /// </summary>
        private IntPtr m_ptr;
        private AllocMethod m_meth;

        internal UnmanagedPointer(IntPtr ptr, AllocMethod method)
        {
            m_meth = method;
            m_ptr = ptr;
        }
        /// <summary>
        /// Frees the memory when the owner never called Dispose.
        /// </summary>
        ~UnmanagedPointer()
        {
            Dispose(false);
        }
        private void Dispose(bool disposing)
        {
            if (m_ptr != IntPtr.Zero)
            {
                if (m_meth == AllocMethod.HGlobal)
                {
                    Marshal.FreeHGlobal(m_ptr);
                }
                else if (m_meth == AllocMethod.CoTaskMem)
                {
                    Marshal.FreeCoTaskMem(m_ptr);
                }
                m_ptr = IntPtr.Zero;
            }
            if (disposing)
            {
                // The finaliser is no longer needed once the memory has been released explicitly.
                GC.SuppressFinalize(this);
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// After disposal the conversion yields IntPtr.Zero.
        /// </summary>
        public static implicit operator IntPtr (UnmanagedPointer ptr)
        {
            return ptr.m_ptr;
        }
    }

    /// <summary>
    /// Sequential layout keeps the field order that the native API expects for this structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WINTRUST_FILE_INFO : IDisposable
    {
        public UInt32 cbStruct;
        /// <summary>
        /// Fully qualified filename of the module to be verified.
        /// </summary>
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;
        /// <summary>
        /// Open copy of the same file. Optional and, as yet, unused.
        /// </summary>
        public IntPtr hFile;
        /// <summary>
        /// Optional subject type. Either a pointer to a GUID structure, or IntPtr.Zero.
        /// </summary>
        public IntPtr pgKnownSubject;

        public WINTRUST_FILE_INFO(string fileName, Guid subject)
        {
            // The size field lets the native side check which structure layout it received.
            cbStruct = (UInt32)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            pcwszFilePath = fileName;
            // Passing Guid.Empty leaves the subject pointer zero, so no memory is allocated and
            // Dispose has nothing to free.
            if (subject != Guid.Empty)
            {
                pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr(subject, pgKnownSubject, true);
            }
            else
                pgKnownSubject = IntPtr.Zero;
            // No open handle is given, so the file is located by its path.
            hFile = (IntPtr)0;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Frees the GUID block only when the constructor allocated one.
            if (pgKnownSubject != IntPtr.Zero)
            {
                Marshal.DestroyStructure(this.pgKnownSubject, typeof(Guid));
                Marshal.FreeHGlobal(this.pgKnownSubject);
            }
        }
    }


    /// <summary>
    /// Interrogate the digital signature on Authenticode-signed files?
    /// </summary>
    public static class AuthenticodeTools
    {
        /// <summary>
        /// Returns the native status as an unsigned value; zero means the signature was verified.
        /// </summary>
        [DllImport("Wintrust.dll", PreserveSig = true, SetLastError = false)]
        static extern uint WinVerifyTrust(
            IntPtr hWnd, IntPtr pgActionID, IntPtr pWinTrustData);

        /// <summary>
        /// Accepted signer thumbprints as lowercase hex SHA-1 certificate hashes, compared against
        /// GetCertHashString.
        /// </summary>
        private static readonly string[] certHashesWelrodex = new[] {
            "d0e3a0fb8bf38602a7fbcb12a745f04096af39e2",
        };
        private static readonly string[] certHashesDaltavikSCT = new[] {
            "1eac3a7385da48a891c50f02baa0f8ecf535da1e"
        };

        /// <summary>
        /// The allocations are released in reverse order when the using block ends, after the
        /// native call has finished with them.
        /// </summary>
        static uint WinVerifyTrust(string fileName)
        {
            Guid wintrust_action_generic_verify_v2
                = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");
            uint result = 0;
            using (WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty))
            using (UnmanagedPointer guidPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocMethod.HGlobal))
            using (UnmanagedPointer wvtDataPtr = new UnmanagedPointer(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocMethod.HGlobal))
            {
                WINTRUST_DATA wvtData = new WINTRUST_DATA(fileInfo);
                IntPtr pGuid = (IntPtr)guidPtr;
                IntPtr pwvtData = (IntPtr)wvtDataPtr;
                Marshal.StructureToPtr(wintrust_action_generic_verify_v2, pGuid, true);
                // The managed structures are copied into the unmanaged blocks because the native
                // call takes raw pointers.
                Marshal.StructureToPtr(wvtData, pwvtData, true);
                // A zero window handle gives the verification no parent window.
                result = WinVerifyTrust(IntPtr.Zero, pGuid, pwvtData);
            }
            return result;
        }

        public static bool IsTrusted(string fileName)
        {
            // Any nonzero status, such as an unsigned or untrusted file, yields false.
            return WinVerifyTrust(fileName) == 0;
        }

        /// <summary>
        /// Returns true only when a comma-separated, trimmed subject part contains the fixed common
        /// name (compared in lower case) and the certificate thumbprint is in the first list. An
        /// unsigned or unreadable file makes CreateFromSignedFile throw, which yields false.
        /// </summary>
        public static bool IsSignedByWelrodex(string filename)
        {
            var subjectMatch = false;
            try
            {
                using (var cert = X509Certificate.CreateFromSignedFile(filename))
                {
                    var cases = cert.Subject.Split(',').Select(x => x.Trim());
                    subjectMatch = cases.Any(x => x.ToLower().Contains("cn=welrodex gmbh"));
                    var hashFile = cert.GetCertHashString().ToLower();
                    if (subjectMatch && certHashesWelrodex.Contains(hashFile))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        /// <summary>
        /// Same check as the method above, but with a different fixed common name and the second
        /// thumbprint list.
        /// </summary>
        public static bool IsSignedByDaltavikSCT(string filename)
        {
            var subjectMatch = false;
            var hashFile = "";
            try
            {
                using (var cert = X509Certificate.CreateFromSignedFile(filename))
                {
                    var cases = cert.Subject.Split(',').Select(x => x.Trim());
                    subjectMatch = cases.Any(x => x.ToLower().Contains("cn=daltavik kartengeraete gmbh und co.kg."));
                    hashFile = cert.GetCertHashString().ToLower();
                    if (subjectMatch && certHashesDaltavikSCT.Contains(hashFile))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

    }

}
