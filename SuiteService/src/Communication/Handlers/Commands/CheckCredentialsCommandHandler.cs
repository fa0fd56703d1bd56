/*
 * Checks an email and password sent by a client against the auth service, and reports each
 * recognised failure back to the caller as a typed fault. The password arrives in protected form
 * and is exposed and turned into a SecureString only for the duration of the check. A successful
 * check completes with no response.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using Foundation.AuraPlatform;
using Foundation.AuraPlatform.DeviceManagement;
using Foundation.Auth;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using Foundation.Annotations;
using Foundation.Rpc.Server;
using Suite.Common.Communication.Commands;
using Suite.Common.Communication.Faults;
using Suite.Service.Account.Auth;
using Foundation.Rpc;

namespace Suite.Service.Communication.Handlers.Commands
{
    internal sealed class CheckCredentialsCommandHandler : Handler<Command, CheckCredentialsCommand>, ICommandHandler
    {
        private readonly ISuiteAuthService _authService;

        public CheckCredentialsCommandHandler(ISuiteAuthService authService)
            : base()
        {
            _authService = Check.NotNull(authService, nameof(authService));
        }

        public async Task HandleAsync(Command command, ICallerIdentity callerIdentity)
        {
            try
            {
                var checkCredentialsCommand = AsHandleable(command);
                
                // Both using scopes close right after the awaited check, so the exposed bytes and
                // the SecureString are held only while the auth service runs.
                using (ObjectProtector.ExposeBytes(checkCredentialsCommand.Password, out var passwordBytes))
                using (var password = SecureStringSerializer.Deserialize(passwordBytes))
                {
                    // The caller's RPC identity is passed to the auth service as a client
                    // identity, along with the email and the deserialized password.
                    await _authService.CheckCredentialsAsync(callerIdentity.ToClientIdentity(), checkCredentialsCommand.Email, password).ConfigureAwait(false);
                }
            }
            catch (InvalidCredentialsException ex)
            {
                // Every mapped fault carries the same title and the exception's message. Only the
                // fault type differs, and that is what the client can branch on. Exceptions of any
                // other type propagate unchanged.
                throw FaultFactory.CreateFaultException("Enrollment failed", ex.Message, fault: new InvalidCredentialsFault());
            }
            catch (AuthRequestThrottledException ex)
            {
                throw FaultFactory.CreateFaultException("Enrollment failed", ex.Message, fault: new AuthRequestThrottledFault());
            }
            catch (AccountLockedException ex)
            {
                throw FaultFactory.CreateFaultException("Enrollment failed", ex.Message, fault: new AccountLockedFault());
            }
            catch (SessionTokensException ex)
            {
                throw FaultFactory.CreateFaultException("Enrollment failed", ex.Message, fault: new SessionTokensFault());
            }
            catch (AuthApiRequestException ex)
            {
                throw FaultFactory.CreateFaultException("Enrollment failed", ex.Message, fault: new AuthRequestFault());
            }
            catch (AuthApiException ex)
            {
                throw FaultFactory.CreateFaultException("Enrollment failed", ex.Message, fault: new AuthFault());
            }
            catch (DeviceLimitExceededException ex)
            {
                throw FaultFactory.CreateFaultException("Enrollment failed", ex.Message, fault: new DeviceLimitExceededFault());
            }
            catch (AuraApiException ex)
            {
                // AuraApiException maps to the same AuthFault as AuthApiException, so the client
                // cannot tell these two cases apart.
                throw FaultFactory.CreateFaultException("Enrollment failed", ex.Message, fault: new AuthFault());
            }
        }
    }
}
