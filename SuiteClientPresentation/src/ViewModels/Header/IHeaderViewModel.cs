/*
 * Read-only header state: help, minimize, close and back commands, the same title and visibility
 * flags that IHeaderControls makes writable, and QuirksInfo and SuiteEnvironment values, each with
 * its own show flag. Every property is get-only, so views can read it but not write back.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Debugging;
using Suite.Common;
using Suite.Common.Account;
using System;

namespace Suite.Client.Presentation.ViewModels.Header
{
    public interface IHeaderViewModel : IViewModel
    {
        IPresentationCommand HelpCommand { get; }

        IPresentationCommand MinimizeCommand { get; }

        IPresentationCommand CloseCommand { get; }

        IPresentationCommand BackCommand { get; }

        bool IsBackVisible { get; }

        string Title { get; }

        bool IsHidden { get; }

        bool IsOverlay { get; }

        bool IsContrast { get; }

        bool IsLogoVisible { get; }

        /// <summary>
        /// ShowQuirksInfo and ShowEnvironment sit apart from the QuirksInfo and Environment values,
        /// so a value can exist while its display flag is false.
        /// </summary>
        bool ShowQuirksInfo { get; }

        bool ShowEnvironment { get; }

        SuitePartner Partner { get; }

        QuirksInfo QuirksInfo { get; }

        SuiteEnvironment Environment { get; }

        Uri HelpUrl { get; }
    }
}
