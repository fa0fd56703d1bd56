// Stand-in for System.Windows.Interactivity.Behavior (Blend SDK): an object attached to one
// element that hooks it in OnAttached and unhooks it in OnDetaching.
using System;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Unlike the Blend SDK Behavior, which derives from Animatable, this one is a plain
    /// DependencyObject.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject => associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
            {
                return;
            }

            if (associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to an element.");
            }

            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"The behavior can only be attached to a {associatedType.Name}.");
            }

            associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (associatedObject != null)
            {
                OnDetaching();
                associatedObject = null;
            }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior
        where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
