/*
 * Setter for the scan substatus, taking one ProductSubstatus value.
 */
namespace Calvotor.Wsc;

public interface IWscProductScanSubstatusControl
{
    void SetScanSubstatus(ProductSubstatus substatus);
}
