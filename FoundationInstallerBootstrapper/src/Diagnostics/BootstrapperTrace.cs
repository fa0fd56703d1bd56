/*
 * Logs every public event raised by the bootstrapper application, but only when the quirks
 * condition holds. Initialize reflects over the bootstrapper's public instance events and
 * subscribes one shared handler to each, recording every subscription. Dispose removes exactly
 * those recorded delegates. The lock keeps the two from interleaving. The handler writes the
 * event-args type name and all its public property values to a logger that is itself gated by the
 * same condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using BootstrapperApplication = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication;

namespace Foundation.Installer.Bootstrapper.Diagnostics
{
  internal sealed class BootstrapperTrace : IContainerScopeService
  {
    private readonly IQuirksCondition _quirksCondition;
    private readonly BootstrapperApplication _bootstrapper;
    private readonly ILogger _logger;
    /// <summary>
    /// Keeps the exact delegate added to each event, because RemoveEventHandler only detaches an
    /// identical delegate.
    /// </summary>
    private readonly List<(EventInfo Info, Delegate Handler)> _subscriptions = new List<(EventInfo Info, Delegate Handler)>();
    private readonly object _lock = new object();

    public BootstrapperTrace(
      IQuirksCondition quirksCondition,
      [NotNull] BootstrapperApplication bootstrapper,
      [NotNull] ILogger logger)
    {
      Check.NotNull(quirksCondition, nameof(quirksCondition));
      Check.NotNull(bootstrapper, nameof(bootstrapper));
      Check.NotNull(logger, nameof(logger));
      _quirksCondition = quirksCondition;
      _bootstrapper = bootstrapper;
      _logger = logger.WithContext<BootstrapperTrace>().WithCondition(_quirksCondition);
    }

    public void Dispose()
    {
      lock (_lock)
      {
        foreach (var (info, handler) in _subscriptions)
        {
          info.RemoveEventHandler(_bootstrapper, handler);
        }

        _subscriptions.Clear();
      }
    }

    public void Initialize()
    {
      // Without the condition nothing is subscribed, and Dispose later walks an empty list.
      if (!_quirksCondition.Condition)
      {
        return;
      }

      lock (_lock)
      {
        var methodInfo = GetHandlerMethodInfo();
        var bootstrapperEventInfos = _bootstrapper
          .GetType()
          .GetEvents(BindingFlags.Instance | BindingFlags.Public);

        foreach (EventInfo eventInfo in bootstrapperEventInfos)
        {
          // Binds the single (object, EventArgs) method to each event's own handler type; this
          // relies on delegate parameter contravariance, and CreateDelegate throws if an event's
          // signature is incompatible.
          var handler =
            Delegate.CreateDelegate(eventInfo.EventHandlerType, this, methodInfo);

          eventInfo.AddEventHandler(_bootstrapper, handler);
          _subscriptions.Add((eventInfo, handler));
        }
      }
    }

    /// <summary>
    /// Finds the private handler by name; a rename without updating this lookup ends in
    /// MissingMethodException.
    /// </summary>
    private MethodInfo GetHandlerMethodInfo() =>
      GetType().GetMethod(nameof(TraceEventArgs), BindingFlags.Instance | BindingFlags.NonPublic) ??
      throw new MissingMethodException("BootstrapperTrace", nameof(TraceEventArgs));

    private void TraceEventArgs(object sender, EventArgs e)
    {
      // Builds a brace-wrapped list of property names and quoted values, e.g. properties Name =
      // "A" and Result = 0 give { Name: "A", Result: "0" }.
      string Format(EventArgs eventArgs) =>
        $"{{ {string.Join(", ", eventArgs.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(info => $"{info.Name}: \"{info.GetValue(eventArgs)}\""))} }}";
      _logger.Log("{0}: {1}", e.GetType().Name, Format(e));
    }
  }
}
