/*
 * Base view model that collects disposable subscriptions when initialized and releases them when
 * cleaned up. Initialize gathers the subclass's subscriptions, then one disposer per child
 * property listed by ChildPropertiesCache, and finally calls OnInitialize. Cleanup runs OnCleanup,
 * disposes and clears everything gathered, raises CleanedUp and sets IsCleanedUp, so later calls
 * return at once. The Bind overloads turn source property changes or events into PropertyChanged
 * notifications for a destination property named by a lambda.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Sdk.Composition;

namespace Foundation.Sdk.Presentation.ViewModels
{
  /// <summary>
  /// Represents view model that can be initialized by <see cref="IInitializable"/>.
  /// </summary>
  public abstract class ViewModel : NotifyPropertyChanged, IInitializable, IViewModel
  {
    private readonly List<IDisposable> _subscriptions;

    private bool _isCleanedUp;

    protected ViewModel()
    {
      _subscriptions = new List<IDisposable>();
    }

    /// <summary>
    /// Raised when ViewModel is cleaned up.
    /// </summary>
    public event EventHandler CleanedUp;

    /// <summary>
    /// Raised when the property is set.
    /// </summary>
    public event EventHandler<PropertySetEventArgs> PropertySet;

    /// <summary>
    /// Gets value that indicates whether the view model has been cleaned up.
    /// </summary>
    protected bool IsCleanedUp
    {
      get { return _isCleanedUp; }
      private set { _isCleanedUp = value; }
    }

    protected static IDisposable Bind<TSource>(Expression<Func<TSource>> sourcePropertySelector,
      Action action)
    {
      Check.NotNull(action, nameof(action));
      Check.NotNull(sourcePropertySelector, nameof(sourcePropertySelector));

      return ViewModelBindingHelper.Bind(sourcePropertySelector, action);
    }

    public void Cleanup()
    {
      // Once a cleanup has finished, further calls return here, so disposal and CleanedUp happen
      // only once.
      if (IsCleanedUp)
      {
        return;
      }

      // The finally block releases the subscriptions and sets the flag even if an override of
      // OnCleanup throws; the exception still reaches the caller.
      try
      {
        OnCleanup();
      }
      finally
      {
        // Subscriptions are disposed in list order, so those from ProvideSubscriptions go before
        // the child-property disposers.
        _subscriptions.ForEach(disposable => disposable.Dispose());
        _subscriptions.Clear();

        CleanedUp?.Invoke(this, EventArgs.Empty);

        IsCleanedUp = true;
      }
    }

    public void Initialize()
    {
      // The order sets the disposal order in Cleanup: the subclass's own subscriptions first,
      // child properties last.
      _subscriptions.AddRange(ProvideSubscriptions());
      _subscriptions.AddRange(ProvideChildrenSubscriptions());

      OnInitialize();
    }

    protected virtual IEnumerable<IDisposable> ProvideSubscriptions()
    {
      return Enumerable.Empty<IDisposable>();
    }

    protected virtual void OnInitialize()
    {
      // do nothing
    }

    protected virtual void OnCleanup()
    {
      // do nothing
    }

    protected IDisposable Bind<TSource, TDestination>(
      Expression<Func<TSource>> sourcePropertySelector,
      Expression<Func<TDestination>> destinationPropertySelector)
    {
      Check.NotNull(sourcePropertySelector, nameof(sourcePropertySelector));

      var destPropertyName = GetPropertyName(destinationPropertySelector);

      // For example, Bind(() => Model.Name, () => Title) raises PropertyChanged("Title") on this
      // view model whenever Model's Name changes.
      return ViewModelBindingHelper.Bind(sourcePropertySelector, () => { RaisePropertyChanged(destPropertyName); });
    }

    protected IDisposable Bind<TDestination>(Action<EventHandler> subscribe,
      Action<EventHandler> unsubscribe,
      Expression<Func<TDestination>> destinationPropertySelector)
    {
      var destPropertyName = GetPropertyName(destinationPropertySelector);
      return EventBinding.Bind(subscribe, unsubscribe, () => { RaisePropertyChanged(destPropertyName); });
    }

    protected IDisposable Bind<TDestination, TEventArgs>(
      Action<EventHandler<TEventArgs>> subscribe,
      Action<EventHandler<TEventArgs>> unsubscribe,
      Expression<Func<TDestination>> destinationPropertySelector,
      Func<TEventArgs, bool> predicate)
    {
      Check.NotNull(predicate, nameof(predicate));
      var destPropertyName = GetPropertyName(destinationPropertySelector);

      // Only events whose arguments pass the predicate raise PropertyChanged; the others are
      // ignored.
      return EventBinding.Bind(subscribe, unsubscribe, (args) =>
      {
        if (predicate(args))
        {
          RaisePropertyChanged(destPropertyName);
        }
      });
    }

    /// <summary>
    /// When no name is passed, CallerMemberName supplies the name of the calling property.
    /// </summary>
    protected void RaisePropertySet(object value, [CallerMemberName] string propertyName = "")
    {
      PropertySet?.Invoke(this, new PropertySetEventArgs(propertyName, value));
    }

    string GetPropertyName<TPropertyType>(Expression<Func<TPropertyType>> e)
    {
      Check.NotNull(e, nameof(e));
      // The lambda body must be a member access such as () => Title; any other body makes this
      // cast throw.
      return ((MemberExpression)e.Body).Member.Name;
    }

    IEnumerable<IDisposable> ProvideChildrenSubscriptions()
    {
      // Each disposer reads the property when it is disposed in Cleanup, not when Initialize runs,
      // so it cleans up whatever value the property holds at that time.
      return ChildPropertiesCache.GetChildProperties(GetType())
        .Select(e => Disposable.Create(() => DisposeProperty(e)));
    }

    void DisposeProperty(PropertyInfo e)
    {
      var value = e.GetValue(this);

      // A single cleanable value is cleaned up, and each item of a collection of cleanables is
      // cleaned up.
      if (value is ICleanableComponent cleanable)
      {
        cleanable.Cleanup();
      }
      else if (value is IEnumerable<ICleanableComponent> enumerable)
      {
        // A synchronized collection is enumerated while holding its SyncRoot.
        if (enumerable is ICollection collection && collection.IsSynchronized)
        {
          lock (collection.SyncRoot)
          {
            foreach (var cl in enumerable)
            {
              cl.Cleanup();
            }
          }
        }
        else
        {
          lock (new object())
          {
            foreach (var cl in enumerable)
            {
              cl.Cleanup();
            }
          }
        }
      }

      // This runs after either branch and also for values that are neither kind.
      Disposable.TryDispose(value);
    }
  }
}
