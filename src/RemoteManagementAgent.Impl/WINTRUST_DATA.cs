/*
 * Lays out the WINTRUST_DATA structure for WinVerifyTrust in the native field order. The
 * constructor fills every field for a check of a single file, and copies the given
 * WINTRUST_FILE_INFO into unmanaged memory that pFile points to.
 */
using System;
using System.Runtime.InteropServices;

namespace Welrodex.Tc10RemoteManagementAgent
{
    /// <summary>
    /// The WINTRUST_DATA structure passed as pWVTData to WinVerifyTrust: verify one file, with no
    /// user interface and no revocation check.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WINTRUST_DATA
    {
        private const uint WTD_UI_NONE = 2;
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        private const uint WTD_STATEACTION_IGNORE = 0;
        private const uint WTD_SAFER_FLAG = 0x100;
        private const uint WTD_UICONTEXT_EXECUTE = 0;

        /// <summary>
        /// LayoutKind.Sequential marshals the fields in declaration order, so their order and
        /// widths must stay as they are to match the native structure.
        /// </summary>
        public uint cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public uint dwUIChoice;
        public uint fdwRevocationChecks;
        public uint dwUnionChoice;
        /// <summary>
        /// Points to a copy of the WINTRUST_FILE_INFO in unmanaged memory.
        /// </summary>
        public IntPtr pFile;
        public uint dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public uint dwProvFlags;
        public uint dwUIContext;

        public WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
        {
            // WinVerifyTrust reads cbStruct to learn the size of the structure it was given, so
            // this is the marshalled size and not the managed one.
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
            pPolicyCallbackData = IntPtr.Zero;
            pSIPClientData = IntPtr.Zero;
            dwUIChoice = WTD_UI_NONE;
            fdwRevocationChecks = WTD_REVOKE_NONE;
            dwUnionChoice = WTD_CHOICE_FILE;
            pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
            // The block is freshly allocated and sized for WINTRUST_FILE_INFO. The false argument
            // is there because the block holds no earlier structure that would need freeing first.
            Marshal.StructureToPtr(fileInfo, pFile, false);
            dwStateAction = WTD_STATEACTION_IGNORE;
            hWVTStateData = IntPtr.Zero;
            pwszURLReference = IntPtr.Zero;
            dwProvFlags = WTD_SAFER_FLAG;
            dwUIContext = WTD_UICONTEXT_EXECUTE;
        }
    }
}
