// Stands in for the SDK's command result (Calvotor.Sdk.ProtectedService.Communication).
using System;

namespace Calvotor.Sdk.ProtectedService.Communication.Commands
{
    /// <summary>
    /// The protected service's answer: code 0 is success.
    /// </summary>
    public sealed class CommandResult
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public bool IsSuccess => Code == 0;

        public void EnsureSuccess()
        {
            if (!IsSuccess)
            {
                throw new InvalidOperationException($"The protected service refused the command: {Code} {Message}");
            }
        }
    }
}
