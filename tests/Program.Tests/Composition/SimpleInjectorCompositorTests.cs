using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Xunit;

namespace Program.Tests.Composition
{
    public class SimpleInjectorCompositorTests
    {
        public interface IClock { }

        public sealed class Clock : IClock { }

        public interface IAlarm { IClock Clock { get; } }

        public sealed class Alarm : IAlarm
        {
            public Alarm(IClock clock) => Clock = clock;

            public IClock Clock { get; }
        }

        private sealed class ClockComponent : ICompositionComponent
        {
            public void Register(ICompositionRegistrar registrar) => registrar.RegisterSingleton<IClock, Clock>();
        }

        [Fact]
        public void ContainerResolvesSingletonAndChildServiceFromParent()
        {
            using var container = new SimpleInjectorCompositor().Create("Root").AddComponent(new ClockComponent()).Build();

            var clock = container.GetInstance<IClock>();
            // Two resolves give one instance.
            Assert.Same(clock, container.GetInstance<IClock>());

            // The child resolves the IClock that Alarm needs from the parent's registration.
            using var child = container.CreateChild("Child")
                .AddComponent(CompositionComponent.Create(registrar => registrar.RegisterSingleton<IAlarm, Alarm>()))
                .Build();

            // The child's path is the parent's name and its own joined with '/'.
            Assert.Equal("Root/Child", child.Path);
            Assert.Same(clock, child.GetInstance<IAlarm>().Clock);
            // Registrations made in the child stay out of the parent.
            Assert.False(container.IsRegistered<IAlarm>());
        }

        public interface IScoped { }

        public sealed class Scoped : IScoped, IContainerScopeService
        {
            public int Initialized { get; private set; }

            public void Initialize() => Initialized++;
        }

        [Fact]
        public void SingletonRegisteredForServiceAndScopeCollectionIsOneInstance()
        {
            using var container = new SimpleInjectorCompositor().Create("Root")
                .AddComponent(CompositionComponent.Create(registrar =>
                {
                    registrar.RegisterSingleton<IScoped, Scoped>();
                    registrar.AppendContainerScopeService<Scoped>();
                }))
                .Build();

            var scoped = (Scoped)container.GetInstance<IScoped>();
            // The collection gives the same object as the service registration, and it is
            // initialized only once.
            Assert.Same(scoped, container.GetAllInstances<IContainerScopeService>().Single());
            Assert.Equal(1, scoped.Initialized);
        }
    }
}
