using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Composition.Registrations;

namespace Foundation.Composition.Containers
{
    /// <summary>
    /// Collects components and options; on Build, runs the components against a registrar,
    /// inspects the registrations when the options ask for it, and hands them to the adapter.
    /// </summary>
    internal abstract class CompositionContainerBuilderBase : ICompositionContainerBuilder
    {
        private readonly List<ICompositionComponent> _components = new List<ICompositionComponent>();
        /// <summary>
        /// WithOptions replaces this builder rather than merging into it, so the last call wins.
        /// </summary>
        private CompositionContainerOptionsBuilder _optionsBuilder = new CompositionContainerOptionsBuilder();

        protected CompositionContainerBuilderBase(string name, CompositionContainerBase? parent)
        {
            Check.NotNull(name, nameof(name));

            // For example, "child" under "root" gives "root/child".
            Path = parent == null ? name : parent.Path + "/" + name;
            Parent = parent;
        }

        protected string Path { get; }

        protected CompositionContainerBase? Parent { get; }

        public ICompositionContainerBuilder AddComponent(ICompositionComponent compositionComponent)
        {
            _components.Add(Check.NotNull(compositionComponent, nameof(compositionComponent)));
            return this;
        }

        public ICompositionContainerBuilder WithOptions(CompositionContainerOptionsBuilder optionsBuilder)
        {
            _optionsBuilder = Check.NotNull(optionsBuilder, nameof(optionsBuilder));
            return this;
        }

        public ICompositionContainer Build()
        {
            // A child starts from its parent's options; a root container starts from the defaults.
            var options = _optionsBuilder.Build(Parent?.Options ?? CompositionContainerOptions.Default);
            var collector = new CollectRegistrationsVisitor();
            var registrar = new CompositionRegistrar(collector);
            // Components register in the order they were added, and that order decides which
            // registration wins a lookup by service type.
            foreach (var component in _components)
            {
                component.Register(registrar);
            }

            var registrations = new List<IRegistration>(collector.Registrations);
            // Every registration is inspected before the adapter builds the container.
            if (options.InspectOnBuild)
            {
                var inspector = new InspectRegistrationsVisitor(null);
                foreach (var registration in registrations)
                {
                    registration.Visit(inspector);
                }
            }

            return Build(registrations, options);
        }

        protected abstract ICompositionContainer Build(IReadOnlyList<IRegistration> registrations, CompositionContainerOptions options);
    }
}
