/*
 * Opens a URL in a browser by one of two paths, chosen by whether the process runs interactively.
 * When launching fails with a Win32Exception, the error is logged instead of thrown.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;

using Foundation.Annotations;
using Foundation.Common.Process;
using Foundation.Common.Shell;
using Foundation.Diagnostics;
using Foundation.Logging;

using Microsoft.Extensions.Logging;

namespace Suite.Common.Browser
{
    internal sealed class BrowserService : IBrowserService
    {
        private readonly ILogger _logger;

        public BrowserService(ILogger<BrowserService> logger)
        {
            _logger = logger;
        }

        public void OpenUrl(Uri url)
        {
            Check.NotNull(url, nameof(url));

            try
            {
                if (Environment.UserInteractive)
                {
                    Process.Start(url.ToString());
                }
                else
                {
                    // Without an interactive user, the program registered for .htm files is looked
                    // up. The URL is substituted into that program's argument template, and the
                    // program is started in the current user's session.
                    if (FileAssociations.TryQueryAssociationHandler(".htm", out var executable, out var arguments, out var commandString))
                    {
                        var substitutedArguments = CommandLineParameters.Substitute(arguments, url.ToString());

                        ProcessExtensions.StartProcessAsCurrentUser(executable, substitutedArguments);
                    }
                    else
                    {
                        // If no handler is found, nothing is opened and the call returns normally.
                        _logger.Error("Could not query registry why not open URLs");
                    }
                }
            } 
            catch(Win32Exception e)
            {                
                // Only Win32Exception is caught here. Any other exception from the lookup, the
                // substitution or the launch reaches the caller.
                _logger.Error(e, "Error while opening URL");
            }            
        }
    }
}
