/*
 * Wraps a native library behind IEliteBackend. The constructor starts the library with a packed
 * version number and a per-product data folder, and the finalizer shuts it down. Most public
 * methods turn their string arguments into NUL-terminated UTF-8 byte arrays, pin them with fixed
 * and call one native function, where a return code of 0 means success. Methods that read data
 * also pass a zeroed 4096-byte buffer and its size. Status-shaped replies go through
 * ConvertEliteStatusOutputToResult, which parses the JSON or stores the text as the last error.
 * Other replies come back as trimmed strings in a (success, text) tuple.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Sdk;
using NLog;

namespace Foundation.AuraPlatform.Auth.Elite
{
    public class EliteBackend : IEliteBackend
    {
        /// <summary>
        /// Product version of the executing assembly, read once in the static constructor. Its
        /// Major, Minor and Build parts are packed into the number passed to EliteInit.
        /// </summary>
        private static readonly Version MinimalConnectUiVersion;
        private static readonly ILogger Logger;
        /// <summary>
        /// Common application data folder. The constructor appends the product's canonical name,
        /// "AuraPlatform" and "elite" to it to form the native library's data folder.
        /// </summary>
        private static readonly string _userDataPath;
        public const string StatusToken = "ELITE_BACKEND_STATUS";
        /// <summary>
        /// Cache for DeviceHash. It stays empty until a native call succeeds, so an empty value
        /// means the next call asks the library again.
        /// </summary>
        private string mDeviceHash;
        /// <summary>
        /// Only ConvertEliteStatusOutputToResult sets this, on a nonzero return code. A later
        /// success does not clear it, so it can describe an older failure.
        /// </summary>
        private string mLastErrorDescription;

        static EliteBackend()
        {
            MinimalConnectUiVersion = Assembly.GetExecutingAssembly().GetProductVersionShort();
            Logger = LogManager.GetCurrentClassLogger();
            _userDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        /// <summary>
        /// A productInstance that fails Check.NotNull stops construction before any native call. An
        /// exception thrown by EliteInit is logged rather than rethrown, so the object is still
        /// built; the returned code is printed but not checked.
        /// </summary>
        public unsafe EliteBackend(IProductInstance productInstance)
        {
            mDeviceHash = string.Empty;
            mLastErrorDescription = string.Empty;
            Check.NotNull(productInstance, nameof(productInstance));

            Console.WriteLine("EliteBackend::Constructor");
            // The native side receives only a pointer, so the path needs its own NUL terminator.
            var dataFolder = BuildNulTerminatedUtf8Array(Path.Combine(_userDataPath, productInstance.PrimaryCanonicalName, "AuraPlatform", "elite"));
            
            // Builds Major, then Minor and Build each padded to three digits. For example, 5.12.3
            // becomes "5012003", which parses to 5012003. If the text is not a valid Int64, the
            // version falls back to 1.
            if (!Int64.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}{1:D3}{2:D3}", MinimalConnectUiVersion.Major, MinimalConnectUiVersion.Minor, MinimalConnectUiVersion.Build), out var eliteLibVersion))
            {
                eliteLibVersion = 1;
            }

            try
            {
                // fixed pins the array so the garbage collector cannot move it during the call.
                // The bytes stay UTF-8 despite the char* cast.
                fixed (byte* ptr = dataFolder)
                {
                    var result = UnsafeNativeMethods.EliteInit(eliteLibVersion, (char*)ptr);
                    Console.WriteLine(string.Format("::EliteInit -> {0}", result));
                }
            }
            catch (Exception ex)
            {
                Logger.Error<string, string>(CultureInfo.InvariantCulture, "EliteBackend::EliteBackend() {0}: {1}", "EliteInit", ex.Message);
            }
        }

        /// <summary>
        /// Calls EliteClean when the garbage collector finalizes this instance, at a time callers
        /// do not control. Each instance that is finalized makes its own call.
        /// </summary>
        ~EliteBackend()
        {
            var result = NativeMethods.EliteClean();
            Console.WriteLine(string.Format("::EliteClean -> {0}", result));
        }

        /// <summary>
        /// For example, "ab" becomes {0x61, 0x62, 0x00}. Encoding.UTF8.GetBytes throws on a null
        /// string, so every wrapper that uses this rejects null arguments.
        /// </summary>
        private static byte[] BuildNulTerminatedUtf8Array(string @string)
        {
            var mStrBytes = Encoding.UTF8.GetBytes(@string);
            var result = new byte[mStrBytes.Length + 1];
            System.Buffer.BlockCopy(mStrBytes, 0, result, 0, mStrBytes.Length);
            result[mStrBytes.Length] = 0;
            return result;
        }

        /// <summary>
        /// Returns (true, parsed status) on success. On failure it returns (false, default status)
        /// and records the buffer text as LastErrorDescription.
        /// </summary>
        public unsafe Tuple<bool, EliteStatus> Status()
        {
            Console.WriteLine("EliteBackend::Status");
            var length = 0;
            // The buffer starts zeroed, so after the call TrimEnd('\0') strips the unused tail.
            // The size 4096 is passed so the native side knows the limit.
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            fixed (byte* ptr = output)
            {
                length = UnsafeNativeMethods.EliteStatus((char*)ptr, 4096);
            }
            // The value named length is treated as a return code by the converter, not as a byte
            // count.
            return ConvertEliteStatusOutputToResult(length, output);
        }

        public unsafe bool ActivateByEmail(string email)
        {
            Console.WriteLine("EliteBackend::ActivateByEmail");
            var mEmail = BuildNulTerminatedUtf8Array(email);
            int result;
            fixed (byte* ptr = mEmail)
            {
                result = UnsafeNativeMethods.EliteActivateByEmail((char*)ptr);
            }
            return result == 0;
        }

        public bool Logout()
        {
            Console.WriteLine("EliteBackend::Logout");
            return NativeMethods.EliteLogout() == 0;
        }

        /// <summary>
        /// Returns the cached hash without a native call when one is present. If the native call
        /// fails, it returns the still-empty cache and a later call retries.
        /// </summary>
        public unsafe string DeviceHash()
        {
            if (!string.IsNullOrEmpty(mDeviceHash))
            {
                return mDeviceHash;
            }
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            int result;
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.EliteDeviceHash((char*)ptr, 4096);
            }
            if (result == 0)
            {
                // Decodes all 4096 bytes, then trims the trailing NUL padding.
                mDeviceHash = Encoding.UTF8.GetString(output).TrimEnd('\0');
            }
            else
            {
                Console.WriteLine("EliteBackend::DeviceHash -> ELITE_ERROR");
            }
            return mDeviceHash;
        }

        public string LastErrorDescription()
        {
            return mLastErrorDescription;
        }

        public unsafe Tuple<bool, string> IdentityStatus()
        {
            Console.WriteLine("EliteBackend::IdentityStatus");
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            int result;
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.EliteIdentityStatus((char*)ptr, 4096);
            }
            if (result == 0)
            {
                var status = Encoding.UTF8.GetString(output).TrimEnd('\0');
                return Tuple.Create<bool, string>(true, status);
            }
            Console.WriteLine("EliteBackend::IdentityStatus -> ELITE_ERROR");
            return Tuple.Create<bool, string>(false, String.Empty);
        }

        /// <summary>
        /// Shared by Status, Login, ConfirmEmail, TokenRefresh, ElitePhase1Migration and
        /// DeleteAccount. On a nonzero code, the buffer is read as error text rather than JSON.
        /// </summary>
        private Tuple<bool, EliteStatus> ConvertEliteStatusOutputToResult(int result, byte[] output)
        {
            if (result != 0)
            {
                mLastErrorDescription = Encoding.UTF8.GetString(output).TrimEnd('\0');
                return Tuple.Create(false, new EliteStatus());
            }
            var eliteStatusJson = Encoding.UTF8.GetString(output).TrimEnd('\0');
            Console.WriteLine(eliteStatusJson);
            try
            {
                var eliteStatus = JsonSerializer.Deserialize<EliteStatus>(eliteStatusJson);
                // A JSON literal null deserializes to null. It is replaced with a default
                // EliteStatus so Item2 is never null.
                return Tuple.Create(true, eliteStatus ?? new EliteStatus());
            }
            catch (JsonException)
            {
                // Malformed JSON reports failure but leaves mLastErrorDescription unchanged, so
                // that field may not explain this false.
                return Tuple.Create(false, new EliteStatus());
            }
        }

        public unsafe bool SetToken(string token)
        {
            Console.WriteLine("EliteBackend::SetToken");
            var tokenString = BuildNulTerminatedUtf8Array(token);
            int result;
            fixed (byte* ptr = tokenString)
            {
                result = UnsafeNativeMethods.EliteSetToken((char*)ptr);
            }
            return result == 0;
        }

        public unsafe Tuple<bool, string> TotalCleanerEnroll()
        {
            Console.WriteLine("EliteBackend::TotalCleanerEnroll");
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            int result;
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.EliteTotalCleanerEnroll((char*)ptr, 4096);
            }
            if (result == 0)
            {
                var status = Encoding.UTF8.GetString(output).TrimEnd('\0');
                return Tuple.Create<bool, string>(true, status);
            }
            Console.WriteLine("EliteBackend::TotalCleanerEnroll -> ELITE_ERROR");
            return Tuple.Create<bool, string>(false, String.Empty);
        }

        public unsafe Tuple<bool, string> TotalCleanerStatus()
        {
            Console.WriteLine("EliteBackend::TotalCleanerStatus");
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            int result;
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.EliteTotalCleanerStatus((char*)ptr, 4096);
            }
            if (result == 0)
            {
                var status = Encoding.UTF8.GetString(output).TrimEnd('\0');
                return Tuple.Create<bool, string>(true, status);
            }
            Console.WriteLine("EliteBackend::TotalCleanerStatus -> ELITE_ERROR");
            return Tuple.Create<bool, string>(false, String.Empty);
        }

        public unsafe Tuple<bool, EliteStatus> Login(string email, string password)
        {
            Console.WriteLine("EliteBackend::Login");
            var mEmail = BuildNulTerminatedUtf8Array(email);
            var mPassword = BuildNulTerminatedUtf8Array(password);
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            int result;
            // Stacked fixed statements keep the email, password and output arrays pinned together
            // for the single native call.
            fixed (byte* emailPtr = mEmail)
            fixed (byte* passwordPtr = mPassword)
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.EliteLogin((char*)emailPtr, (char*)passwordPtr, (char*)ptr, 4096);
            }
            return ConvertEliteStatusOutputToResult(result, output);
        }

        public unsafe Tuple<bool, EliteStatus> ConfirmEmail(string code)
        {
            Console.WriteLine("EliteBackend::ConfirmEmail");
            var mCode = BuildNulTerminatedUtf8Array(code);
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            int result;
            fixed (byte* codePtr = mCode)
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.EliteConfirmEmail((char*)codePtr, (char*)ptr, 4096);
            }
            return ConvertEliteStatusOutputToResult(result, output);
        }

        public unsafe Tuple<bool, EliteStatus> TokenRefresh(string refreshToken)
        {
            Console.WriteLine("EliteBackend::TokenRefresh");
            var mRefreshToken = BuildNulTerminatedUtf8Array(refreshToken);
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            int result;
            fixed (byte* tokenPtr = mRefreshToken)
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.EliteTokenRefresh((char*)tokenPtr, (char*)ptr, 4096);
            }
            return ConvertEliteStatusOutputToResult(result, output);
        }

        /// <summary>
        /// Uses the same marshaling and result handling as TokenRefresh but calls a different
        /// native function.
        /// </summary>
        public unsafe Tuple<bool, EliteStatus> ElitePhase1Migration(string refreshToken)
        {
            Console.WriteLine("EliteBackend::ElitePhase1Migration");
            var mRefreshToken = BuildNulTerminatedUtf8Array(refreshToken);
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            int result;
            fixed (byte* tokenPtr = mRefreshToken)
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.ElitePhase1Migration((char*)tokenPtr, (char*)ptr, 4096);
            }
            return ConvertEliteStatusOutputToResult(result, output);
        }

        public unsafe bool ActivateBySharedLicense(string email, string password)
        {
            Console.WriteLine("EliteBackend::ActivateBySharedLicense");
            var mEmail = BuildNulTerminatedUtf8Array(email);
            var mPassword = BuildNulTerminatedUtf8Array(password);
            int result;
            fixed (byte* emailPtr = mEmail)
            fixed (byte* passwordPtr = mPassword)
            {
                result = UnsafeNativeMethods.EliteActivateBySharedLicense((char*)emailPtr, (char*)passwordPtr);
            }
            // Unlike Login, this passes no output buffer, so it returns only success or failure
            // with no status or error text.
            return result == 0;
        }

        /// <summary>
        /// The reply is returned as raw trimmed text, not parsed into EliteStatus.
        /// </summary>
        public unsafe Tuple<bool, string> IdentityEnroll(string firstName, string lastName, string email)
        {
            Console.WriteLine("EliteBackend::IdentityEnroll");
            var mFirstName = BuildNulTerminatedUtf8Array(firstName);
            var mLastName = BuildNulTerminatedUtf8Array(lastName);
            var mEmail = BuildNulTerminatedUtf8Array(email);
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            int result;
            fixed (byte* firstNamePtr = mFirstName)
            fixed (byte* lastNamePtr = mLastName)
            fixed (byte* emailPtr = mEmail)
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.EliteIdentityEnroll((char*)firstNamePtr, (char*)lastNamePtr, (char*)emailPtr, (char*)ptr, 4096);
            }
            if (result == 0)
            {
                var status = Encoding.UTF8.GetString(output).TrimEnd('\0');
                return Tuple.Create<bool, string>(true, status);
            }
            Console.WriteLine("EliteBackend::IdentityEnroll -> ELITE_ERROR");
            return Tuple.Create<bool, string>(false, String.Empty);
        }

        /// <summary>
        /// Calls EliteAccountRemove. Its reply is parsed like a status, so a failure also updates
        /// LastErrorDescription.
        /// </summary>
        public unsafe Tuple<bool, EliteStatus> DeleteAccount()
        {
            Console.WriteLine("EliteBackend::DeleteAccount");
            int result;
            var output = Enumerable.Repeat<byte>(0, 4096).ToArray();
            fixed (byte* ptr = output)
            {
                result = UnsafeNativeMethods.EliteAccountRemove((char*)ptr, 4096);
            }
            return ConvertEliteStatusOutputToResult(result, output);
        }
    }
}
