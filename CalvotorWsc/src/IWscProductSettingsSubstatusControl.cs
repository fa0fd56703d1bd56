/*
 * Setter for the settings substatus, taking one ProductSubstatus value.
 */
namespace Calvotor.Wsc;

public interface IWscProductSettingsSubstatusControl
{
    void SetSettingsSubstatus(ProductSubstatus substatus);
}
