/*
 * Declares a COM-visible struct that carries a product version as an array of unsigned 16-bit
 * numbers.
 */
using System;
using System.Runtime.InteropServices;

namespace Foundation.ExtProc.Hydra.ComTypes
{
    [Guid("9AE214B9-3C5C-4DAC-A143-9D76195DFEA4")]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct VERSION_INFO
    {
        /// <summary>
        /// Marshaled as a SAFEARRAY of VT_UI2 rather than a raw pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI2)]
        public UInt16[] ProductVersion;
    }
}
