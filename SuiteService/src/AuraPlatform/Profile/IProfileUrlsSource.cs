/*
 * Asynchronously resolves the profile URI for the given user identifier.
 */
using System;
using System.Threading.Tasks;

namespace Suite.Service.AuraPlatform.Profile
{
    internal interface IProfileUrlsSource
    {
        Task<Uri> GetProfileUrlAsync(string userId);
    }
}
