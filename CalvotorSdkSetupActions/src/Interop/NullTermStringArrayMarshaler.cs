using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Calvotor.Sdk.Setup.Actions.Interop
{
    /// <summary>
    /// An option to marshal the array of several null terminated strings
    /// </summary>
    public sealed class NullTermStringArrayMarshaler : ICustomMarshaler
    {
        // The number of bytes to allocate.
        private int _memSize;

        // When marshalling eg string[] as LPArray
        // it will use the default encoding which is ANSI unless specified
        // otherwise. This ensure we use sensible defaults depending on
        // whether the user has specified Ansi or Unicode.
        private readonly CharSet _charSet = CharSet.Unicode;

        /// <summary>
        /// The cookie is the MarshalCookie string from the MarshalAs attribute, so one marshaler
        /// type can serve both Ansi and Unicode signatures.
        /// </summary>
        private NullTermStringArrayMarshaler(string cookie)
        {
            // If null or empty we'll use the default charset.
            if (string.IsNullOrEmpty(cookie))
                return;

            try
            {
                // Parsing ignores case, so "unicode" and "Ansi" both work; an unknown name is
                // swallowed and the Unicode default stays.
                _charSet = (CharSet)Enum.Parse(typeof(CharSet), cookie, true);
            }
            catch { /* Deliberately empty */ }
        }

        /// <summary>
        /// The ICustomMarshaler interface.
        /// </summary>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            // A new instance per cookie keeps each signature's charset apart, but _memSize is
            // still per instance and is overwritten on every call.
            return new NullTermStringArrayMarshaler(cookie);
        }

        /// <summary>
        /// The ICustomMarshaler interface.
        /// </summary>
        void ICustomMarshaler.CleanUpManagedData(object managedObj)
        {
            // We don't need to perform any cleanup on a managed object.
        }

        /// <summary>
        /// The ICustomMarshaler interface.
        /// </summary>
        void ICustomMarshaler.CleanUpNativeData(IntPtr pNativeData)
        {
            // Frees the block allocated with AllocCoTaskMem in MarshalManagedToNative; the two
            // calls must stay paired.
            Marshal.FreeCoTaskMem(pNativeData);
        }

        /// <summary>
        /// The ICustomMarshaler interface.
        /// </summary>
        int ICustomMarshaler.GetNativeDataSize()
        {
            return _memSize;
        }
        /// <summary>
        /// The ICustomMarshaler interface.
        /// </summary>
        IntPtr ICustomMarshaler.MarshalManagedToNative(object managedObj)
        {
            // A null array goes across as a null pointer rather than an empty list.
            if (managedObj == null)
                return IntPtr.Zero;

            if (!(managedObj is string[] strings))
            {
                throw new InvalidOperationException(string.Format(
                    "{0} can only marshal object types of {1} or {2}.",
                    nameof(NullTermStringArrayMarshaler),
                    typeof(string),
                    typeof(string[])));
            }

            // One slot per string plus one for the final empty terminator.
            var buffer = new List<byte[]>(strings.Length + 1);
            foreach (var item in strings)
            {
                // An empty string would write a lone terminator, which the native side would read
                // as the end of the list and drop the rest.
                if (string.IsNullOrEmpty(item))
                    throw new ArgumentException($"Concatenated string arrays cannot contain empty or null strings.");

                // Each entry already carries its own terminator, so the buffer reads as
                // "a\0b\0\0".
                var itemBytes = item.GetBytes(true, _charSet);

                buffer.Add(itemBytes);
            }

            // Terminate the list with an extra '\0'
            buffer.Add(string.Empty.GetBytes(true, _charSet));

            // For Unicode, { "ab", "c" } gives 6 + 4 + 2 = 12 bytes.
            _memSize = buffer.Sum(p => p.Length);

            // The returned block is owned by the marshaler and released in CleanUpNativeData.
            var pNativeData = Marshal.AllocCoTaskMem(_memSize);

            var offset = 0;
            foreach (var item in buffer)
            {
                // The pieces are copied back to back with no padding, in the order of the input
                // array.
                Marshal.Copy(item, 0, pNativeData + offset, item.Length);
                offset += item.Length;
            }

            return pNativeData;
        }

        /// <summary>
        /// Only the managed-to-native direction is supported, so this marshaler must not be used on
        /// out or return values.
        /// </summary>
        object ICustomMarshaler.MarshalNativeToManaged(IntPtr pNativeData)
        {
            throw new NotSupportedException(string.Format(
                "{0} can only marshal from managed to native.",
                nameof(NullTermStringArrayMarshaler)));
        }
    }
}
