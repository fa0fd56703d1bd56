// Stands in for the exports of the account ("Elite") client library, a native DLL that can't be had.
// Same calling convention: strings come in as NUL-terminated UTF-8 bytes, answers go out the same way
// into the caller's buffer, and 0 means success (on failure the buffer holds the error text).
using System.Text;

namespace Foundation.AuraPlatform.Auth.Elite
{
    public static unsafe class UnsafeNativeMethods
    {
        public static int EliteInit(long libraryVersion, char* dataFolder) => EliteLibrary.Init(libraryVersion, Read(dataFolder));

        public static int EliteLogin(char* email, char* password, char* output, int size) =>
            EliteLibrary.Call("login", new { email = Read(email), password = Read(password) }, output, size, keepSession: true);

        public static int EliteConfirmEmail(char* code, char* output, int size) =>
            EliteLibrary.Call("confirm_email", new { code = Read(code) }, output, size, keepSession: true);

        public static int EliteTokenRefresh(char* refreshToken, char* output, int size) =>
            EliteLibrary.Call("refresh", new { refresh_token = Read(refreshToken) }, output, size, keepSession: true);

        public static int ElitePhase1Migration(char* refreshToken, char* output, int size) =>
            EliteLibrary.Call("phase1_migration", new { refresh_token = Read(refreshToken) }, output, size, keepSession: true);

        public static int EliteStatus(char* output, int size) => EliteLibrary.Call("status", new { }, output, size, keepSession: true);

        public static int EliteActivateByEmail(char* email) => EliteLibrary.Call("activate", new { email = Read(email) }, null, 0, keepSession: false);

        public static int EliteActivateBySharedLicense(char* email, char* password) =>
            EliteLibrary.Call("activate", new { email = Read(email), password = Read(password) }, null, 0, keepSession: false);

        public static int EliteSetToken(char* token) => EliteLibrary.SetToken(Read(token));

        public static int EliteDeviceHash(char* output, int size) => EliteLibrary.Write(EliteLibrary.DeviceHash, output, size);

        public static int EliteIdentityStatus(char* output, int size) => EliteLibrary.Call("identity/status", new { }, output, size, keepSession: false);

        public static int EliteIdentityEnroll(char* firstName, char* lastName, char* email, char* output, int size) =>
            EliteLibrary.Call("identity/enroll", new { first_name = Read(firstName), last_name = Read(lastName), email = Read(email) }, output, size, keepSession: false);

        public static int EliteTotalCleanerEnroll(char* output, int size) => EliteLibrary.Call("total_cleaner/enroll", new { }, output, size, keepSession: false);

        public static int EliteTotalCleanerStatus(char* output, int size) => EliteLibrary.Call("total_cleaner/status", new { }, output, size, keepSession: false);

        public static int EliteAccountRemove(char* output, int size) => EliteLibrary.Call("account/remove", new { }, output, size, keepSession: false);

        /// <summary>
        /// Reads a NUL-terminated UTF-8 string.
        /// </summary>
        private static string Read(char* text)
        {
            if (text == null)
            {
                return string.Empty;
            }

            var bytes = (byte*)text;
            var length = 0;
            while (bytes[length] != 0)
            {
                length++;
            }

            return Encoding.UTF8.GetString(bytes, length);
        }
    }

    public static class NativeMethods
    {
        public static int EliteLogout() => EliteLibrary.Logout();

        public static int EliteClean() => EliteLibrary.Clean();
    }
}
