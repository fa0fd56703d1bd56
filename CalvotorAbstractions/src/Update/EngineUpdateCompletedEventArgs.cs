/*
 * Immutable event data carrying a Reason value and an updated flag, both stored exactly as passed
 * to the constructor.
 */
using System;
using Foundation.Common;

namespace Calvotor.Abstractions.Update
{
  public class EngineUpdateCompletedEventArgs : EventArgs
  {
    private readonly Reason m_reason;
    private readonly Boolean m_updated;

    public EngineUpdateCompletedEventArgs(Reason reason, Boolean updated)
    {
      m_reason  = reason;
      m_updated = updated;
    }

    public Reason Reason => m_reason;

    public Boolean Updated => m_updated;
  }
}
