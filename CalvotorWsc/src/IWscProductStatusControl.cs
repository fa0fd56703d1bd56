/*
 * Sets product status as an array of SecurityState values, plus an up-to-date flag.
 */
namespace Calvotor.Wsc;

public interface IWscProductStatusControl
{
    void SetStatus(SecurityState[] status);

    void SetUpToDate(bool upToDate);
}
