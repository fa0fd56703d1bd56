using System;
using System.Runtime.InteropServices;

namespace Foundation.Common.SecurityCenter
{
    /// <summary>
    /// The Security Center product list (wscapi.h: IWSCProductList, IWscProduct).
    /// </summary>
    internal static class SecurityCenterNativeMethods
    {
        public static readonly Guid WSCProductListClassId = new Guid("17072F7B-9ABE-4A74-A261-1EB76B55107A");

        /// <summary>
        /// Members must keep the COM interface's order; reordering them calls the wrong methods.
        /// </summary>
        [ComImport]
        [Guid("722A338C-6E8E-4E72-AC27-1417FB0C81C2")]
        [InterfaceType(ComInterfaceType.InterfaceIsDual)]
        public interface IWSCProductList
        {
            void Initialize(uint provider);

            int Count { get; }

            IWscProduct this[uint index] { get; }
        }

        /// <summary>
        /// Same rule: members keep the order of the COM interface.
        /// </summary>
        [ComImport]
        [Guid("8C38232E-3A45-4A27-92B0-1A16A975F669")]
        [InterfaceType(ComInterfaceType.InterfaceIsDual)]
        public interface IWscProduct
        {
            string ProductName { [return: MarshalAs(UnmanagedType.BStr)] get; }

            int ProductState { get; }

            int SignatureStatus { get; }

            string RemediationPath { [return: MarshalAs(UnmanagedType.BStr)] get; }

            string ProductStateTimestamp { [return: MarshalAs(UnmanagedType.BStr)] get; }

            string ProductGuid { [return: MarshalAs(UnmanagedType.BStr)] get; }

            bool ProductIsDefault { get; }
        }
    }
}
