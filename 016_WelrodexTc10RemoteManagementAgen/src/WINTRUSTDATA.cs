/*
 * Native-memory helpers for the Authenticode check. WINTRUST_FILE_INFO is the file description
 * WinVerifyTrust reads, laid out sequentially for marshaling. UnmanagedPointer owns a raw
 * allocation and frees it with the routine that matches how it was made. AuthenticodeTools holds
 * both in using blocks, so the memory is released once the native call returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Welrodex.Tc10RemoteManagementAgent
{
    /// <summary>
    /// Selects the free routine UnmanagedPointer uses, and it must match the allocator that
    /// produced the pointer.
    /// </summary>
    internal enum AllocMethod
    {
        HGlobal,
        CoTaskMem
    };

    /// <summary>
    /// The WINTRUST_FILE_INFO structure is passed as the pWVTData parameter to the WinVerifyTrust function when verifying trust of a file
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct WINTRUST_FILE_INFO : IDisposable
    {
        public uint cbStruct;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;

        public WINTRUST_FILE_INFO(
            string fileName,
            Guid subject)
        {
            // cbStruct holds the marshaled size of this struct, which the native API reads as the
            // structure's size.
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
            pcwszFilePath = fileName;

            // A non-empty subject GUID gets its own HGlobal copy, which Dispose releases.
            // Guid.Empty leaves the pointer at zero with nothing to free.
            if (subject != Guid.Empty)
            {
                pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                Marshal.StructureToPtr(subject, pgKnownSubject, true);
            }
            else
            {
                pgKnownSubject = IntPtr.Zero;
            }
            hFile = IntPtr.Zero;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (pgKnownSubject != IntPtr.Zero)
            {
                Marshal.DestroyStructure(pgKnownSubject, typeof(Guid));
                Marshal.FreeHGlobal(pgKnownSubject);
            }
        }
    }

    /// <summary>
    /// Smart pointer to automatically manage unmanaged memory.
    /// 
    /// This pointer does not guarantee type-safety!
    /// </summary>
    internal sealed class UnmanagedPointer : IDisposable
    {
        private IntPtr m_ptr;
        private AllocMethod m_meth;

        internal UnmanagedPointer(IntPtr ptr, AllocMethod method)
        {
            m_meth = method;
            m_ptr = ptr;
        }

        /// <summary>
        /// The finalizer frees the memory if Dispose was never called, and Dispose(true) suppresses
        /// it.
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
                // Zeroing after the free makes a second Dispose, or the finalizer after Dispose,
                // do nothing.
                m_ptr = IntPtr.Zero;
            }
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The conversion hands out the raw address without transferring ownership, so the value
        /// must not be used after Dispose.
        /// </summary>
        public static implicit operator IntPtr(UnmanagedPointer ptr)
        {
            return ptr.m_ptr;
        }


    }
}
