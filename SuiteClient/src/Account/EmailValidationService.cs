using System;
using System.Linq;
using System.Net.Mail;

namespace Suite.Client.Account;

public class EmailValidationService : IEmailValidationService
{
    public bool IsValidEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
            return false;

        try
        {
            //validate the format of the email address
            MailAddress address = new MailAddress(email);
            // MailAddress accepts hosts without a dot, so the domain is checked here for stricter
            // rules.
            var domain = address.Host.Split('.');

            // Check if at least a domain name and a tld exist
            if (domain.Length == 1)
                return false;

            // Check if none of the domain named for a specific part is empty
            if (domain.Any(string.IsNullOrEmpty))
                return false;

            // Check if there are not at least 2 chars after the last dot of the domain name
            if (domain[domain.Length - 1].Length < 2)
                return false;

            // Check if any whitespace exists
            if (address.User.Contains(' '))
                return false;

            // Check empty and double dots
            if (address.User.Split('.').Any(string.IsNullOrEmpty))
                return false;
        }
        catch (FormatException)
        {
            // MailAddress signals malformed input by throwing FormatException, which maps to an
            // invalid address.
            return false;
        }

        return true;
    }
}
