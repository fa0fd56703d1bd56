/*
 * Internal contract exposing one flag for whether integration is enabled.
 */
namespace Calvotor.Wsc;

internal interface IWscIntegrationOptions
{
    bool IsWscIntegrationEnabled { get; }
}
