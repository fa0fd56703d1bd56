/*
 * Tells whether the security product is up to date; IsUpToDateChanged carries the new bool in
 * ValueEventArgs.
 */
using System;
using Foundation.Common;

namespace Calvotor.Abstractions.Update;

public interface ISecurityProductStateProvider
{
    #region Events

    event EventHandler<ValueEventArgs<bool>> IsUpToDateChanged;

    #endregion

    #region Properties

    bool IsUpToDate { get; }

    #endregion
}
