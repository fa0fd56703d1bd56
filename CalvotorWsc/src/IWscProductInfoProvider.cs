/*
 * Internal contract supplying the product name and remediation path as strings.
 */
namespace Calvotor.Wsc;

internal interface IWscProductInfoProvider
{
    string ProductName { get; }
    string RemediationPath { get; }
}
