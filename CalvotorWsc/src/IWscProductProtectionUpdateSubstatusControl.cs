/*
 * Setter for the protection-update substatus, taking one ProductSubstatus value.
 */
namespace Calvotor.Wsc;

public interface IWscProductProtectionUpdateSubstatusControl
{
    void SetProtectionUpdateSubstatus(ProductSubstatus substatus);
}
