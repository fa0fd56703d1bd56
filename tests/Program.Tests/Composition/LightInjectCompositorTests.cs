using Foundation.Composition;
using Foundation.Composition.LightInject;
using Xunit;

namespace Program.Tests.Composition
{
    /// <summary>
    /// The LightInject adapter (the installer's container) keeps the rules the SimpleInjector one keeps.
    /// </summary>
    public class LightInjectCompositorTests
    {
        public interface IScoped { }

        /// <summary>
        /// Both initializations are counted so that a second instance or a repeated call shows up
        /// in the asserts.
        /// </summary>
        public sealed class Scoped : IScoped, IContainerScopeService, IInitializable
        {
            public int ScopeInitialized { get; private set; }

            public int Initialized { get; private set; }

            void IContainerScopeService.Initialize() => ScopeInitialized++;

            void IInitializable.Initialize() => Initialized++;
        }

        [Fact]
        public void SingletonRegisteredForServiceAndScopeCollectionIsOneInitializedInstance()
        {
            using var container = new LightInjectCompositor().Create("Root")
                .AddComponent(CompositionComponent.Create(registrar =>
                {
                    registrar.RegisterSingleton<IScoped, Scoped>();
                    // The same type also goes into the scope service collection. That entry must
                    // give the singleton back, not a new instance.
                    registrar.AppendContainerScopeService<Scoped>();
                }))
                .Build();

            var scoped = (Scoped)container.GetInstance<IScoped>();
            Assert.Same(scoped, container.GetAllInstances<IContainerScopeService>().Single());
            // Each Initialize runs exactly once, even though the instance is reached through two
            // registrations.
            Assert.Equal(1, scoped.ScopeInitialized);
            Assert.Equal(1, scoped.Initialized);
        }
    }
}
