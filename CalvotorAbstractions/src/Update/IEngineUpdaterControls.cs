/*
 * Requests an asynchronous engine update, tagged with a Reason from Foundation.Common.
 */
using Foundation.Common;
using System.Threading.Tasks;

namespace Calvotor.Abstractions.Update;

public interface IEngineUpdaterControls
{
    #region Methods

    Task UpdateAsync(Reason reason);

    #endregion
}
