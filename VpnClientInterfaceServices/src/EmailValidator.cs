/*
 * Treats a string as an email only when MailAddress parses it and its bare Address equals the
 * input; any parse exception returns false.
 */
using System.Net.Mail;

namespace Vpn.Client.Interface.Services
{
    public static class EmailValidator
    {
        public static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
