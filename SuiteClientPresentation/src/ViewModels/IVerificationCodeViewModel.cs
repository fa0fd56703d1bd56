/*
 * Verification code page data: a settable email, resend and back commands,
 * HandleVerificationCodeAsync for an entered code, and OnCodeUpdated, which delivers a code string
 * in ValueEventArgs. Callers must await the returned Task to see its completion and exceptions.
 */
using Foundation.Common;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using System;
using System.Threading.Tasks;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IVerificationCodeViewModel : IViewModel
    {
        string Email { get; set; }

        IPresentationCommand ResendLinkCommand { get; }

        IPresentationCommand BackCommand { get; }

        Task HandleVerificationCodeAsync(string code);

        event EventHandler<ValueEventArgs<string>> OnCodeUpdated;
    }
}
