using System;
using System.Threading.Tasks;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Composition.SimpleInjector;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Xunit;

namespace Program.Tests.Presentation
{
    /// <summary>
    /// A two-page workflow composed with the SDK's presentation component, shown in a region whose
    /// content the test holds instead of a window.
    /// </summary>
    public sealed class WorkflowTests : IDisposable
    {
        /// <summary>
        /// One Region instance serves both the registration in the constructor and
        /// SignInWorkflow.Region, so the workflow shows into the region the test watches.
        /// </summary>
        private static readonly Region Main = new Region("Main");

        private readonly ICompositionContainer _container;
        private readonly IDisposable _region;
        private IViewModel? _shown;

        public WorkflowTests()
        {
            // The pages take what the workflow hands them when it navigates, so the container
            // cannot check them when it is built.
            _container = new SimpleInjectorCompositor().Create("Presentation")
                .WithOptions(new CompositionContainerOptionsBuilder { ValidateOnBuild = false })
                .AddComponent(new SdkPresentationComponent())
                .AddComponent(CompositionComponent.Create(registrar =>
                {
                    registrar.RegisterSingleton<IGlobalTaskQueue, GlobalTaskQueue>();
                    // Transient pages mean each navigation builds a new instance, which the back
                    // test checks with NotSame.
                    registrar.RegisterTransient<SignInWorkflow>();
                    registrar.RegisterTransient<EmailPageViewModel>();
                    registrar.RegisterTransient<WelcomePageViewModel>();
                    registrar.RegisterTransient<PasswordPageViewModel>();
                }))
                .Build();

            // Whatever the region shows lands in _shown, and the exit test expects it to be null
            // afterwards. Dispose releases the region before the container.
            _region = _container.GetInstance<IRegionManager>().RegisterRegion(Main, viewModel => _shown = viewModel);
        }

        public void Dispose()
        {
            _region.Dispose();
            _container.Dispose();
        }

        [Fact]
        public async Task ThePagesCommandSubmitsItsDataAndTheWorkflowShowsTheNextPage()
        {
            var workflow = _container.GetInstance<SignInWorkflow>();
            await workflow.RunAsync();

            var emailPage = Assert.IsType<EmailPageViewModel>(_shown);
            IPresentationCommand command = emailPage.Continue;
            // Continue stays disabled while Email is empty.
            Assert.False(command.CanExecute(null));

            emailPage.Email = "alice@example.com";
            await ExecuteAsync(command);

            var welcomePage = Assert.IsType<WelcomePageViewModel>(_shown);
            Assert.Equal("alice@example.com", welcomePage.Email);
            Assert.True(workflow.Navigator.CanNavigateBack());
        }

        [Fact]
        public async Task GoingBackShowsTheFirstPageAgainAndBackFromItExitsTheWorkflow()
        {
            var workflow = _container.GetInstance<SignInWorkflow>();
            var exited = false;
            workflow.Exited += (_, _) => exited = true;
            await workflow.RunAsync();

            var emailPage = (EmailPageViewModel)_shown!;
            emailPage.Email = "alice@example.com";
            await ExecuteAsync(emailPage.Continue);

            // Back from the welcome page builds a new email page instead of restoring the old one,
            // and leaves nothing further back.
            workflow.Navigator.NavigateBack();
            var emailPageAgain = Assert.IsType<EmailPageViewModel>(_shown);
            Assert.NotSame(emailPage, emailPageAgain);
            Assert.False(workflow.Navigator.CanNavigateBack());

            // Back from the first page exits the workflow and clears the region.
            workflow.Navigator.NavigateBack();
            Assert.True(exited);
            Assert.Equal(WorkflowState.Exited, workflow.State);
            Assert.Null(_shown);
        }

        [Fact]
        public async Task DataTheWorkflowOwnsStaysUsableOnThePageItIsHandedTo()
        {
            var workflow = _container.GetInstance<SignInWorkflow>();
            await workflow.RunAsync();

            // PasswordData.Clone returns a fresh undisposed instance, so the check holds whether
            // the page receives the original or a clone.
            workflow.Navigator.Navigate<PasswordPageViewModel>(ExplicitDependency.From(new PasswordData()));

            var passwordPage = Assert.IsType<PasswordPageViewModel>(_shown);
            Assert.False(passwordPage.Data.IsDisposed);
        }

        private static Task ExecuteAsync(IPresentationCommand command)
        {
            var executed = new TaskCompletionSource<bool>();
            // Subscribed before Execute so an Executed raised synchronously is not missed.
            EventHandler<Foundation.Common.ValueEventArgs<object>> handler = (_, _) => executed.TrySetResult(true);
            command.Executed += handler;
            command.Execute(null);
            // The returned task completes only after Executed has fired and the handler is
            // removed.
            return executed.Task.ContinueWith(_ => command.Executed -= handler);
        }

        public sealed class SignInData
        {
            public SignInData(string email) => Email = email;

            public string Email { get; }
        }

        public sealed class EmailPageViewModel : ViewModel
        {
            public EmailPageViewModel(IWorkflowDataAcceptor dataAcceptor)
            {
                // The second delegate gates the command on a non-empty Email. Submitting hands
                // SignInData to the workflow's OnSubmitAsync.
                Continue = new AsyncCommand(() => dataAcceptor.SubmitAsync(new SignInData(Email!)), () => !string.IsNullOrEmpty(Email));
            }

            public string? Email { get; set; }

            public IAsyncPresentationCommand Continue { get; }
        }

        public sealed class WelcomePageViewModel : ViewModel
        {
            public WelcomePageViewModel(SignInData data) => Email = data.Email;

            public string Email { get; }
        }

        public sealed class PasswordData : IWorkflowOwnedData
        {
            public bool IsDisposed { get; private set; }

            public object Clone() => new PasswordData();

            public void Dispose() => IsDisposed = true;
        }

        public sealed class PasswordPageViewModel : ViewModel
        {
            public PasswordPageViewModel(PasswordData data) => Data = data;

            public PasswordData Data { get; }
        }

        public sealed class SignInWorkflow : Workflow
        {
            public SignInWorkflow(IRegionLeasing regionLeasing)
                : base(regionLeasing)
            {
            }

            public override Region Region => Main;

            protected override Task OnRunAsync(params ExplicitDependency[] dependencies)
            {
                // Run dependencies go on to the first page.
                Navigator.Navigate<EmailPageViewModel>(dependencies);
                return Task.CompletedTask;
            }

            protected override Task OnSubmitAsync<TData>(TData data)
            {
                // Only SignInData moves on; any other data leaves the current page shown.
                if (data is SignInData signInData)
                {
                    Navigator.Navigate<WelcomePageViewModel>(ExplicitDependency.From(signInData));
                }

                return Task.CompletedTask;
            }
        }
    }
}
