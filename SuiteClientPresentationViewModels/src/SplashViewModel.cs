/*
 * Tracks whether the client is still waiting for its service connection, for display on a splash
 * screen. On initialization it subscribes to the connection's establish and drop events. It also
 * starts a background task that waits five seconds on the first splash, or not at all otherwise,
 * and then reads the current state. After that, each event reads the state again, and cleanup
 * removes both handlers.
 */
using Foundation.Annotations;
using Foundation.Composition.Annotations;
using Foundation.Rpc.Client;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Header;
using Suite.Client.Presentation.Workflows.Shell;
using System;
using System.Threading.Tasks;

namespace Suite.Client.Presentation.ViewModels
{
  internal sealed class SplashViewModel : ViewModel, ISplashViewModel
  {
    private readonly IServiceCommunication _serviceCommunication;
    private readonly SplashData _splashData;
    private bool _isConnecting;
    private IHeaderViewModel _header;

    public SplashViewModel(
      [NotNull] IServiceCommunication serviceCommunication,
      [NotNull] SplashData splashData
      )
    {
      Check.NotNull(serviceCommunication, nameof(serviceCommunication));
      Check.NotNull(splashData, nameof(splashData));

      _serviceCommunication = serviceCommunication;
      _splashData = splashData;
    }

    public bool IsConnecting
    {
      get => _isConnecting;
      private set => SetProperty(ref _isConnecting, value);
    }

    [Child, Externally]
    public IHeaderViewModel Header
    {
      get => _header;
      private set => _header = value;
    }

    protected override void OnInitialize()
    {
      _serviceCommunication.Establish += OnConnectionEstablished;
      _serviceCommunication.Drop += OnConnectionDropped;

      // Don't await this, as we need to proceed with OnInitialize.
      Task.Run(LoadSplash);
    }

    protected override void OnCleanup()
    {
      _serviceCommunication.Establish -= OnConnectionEstablished;
      _serviceCommunication.Drop -= OnConnectionDropped;
    }

    private async Task LoadSplash()
    {
      // ConfigureAwait(false) lets ApplyConnectionState, and so the IsConnecting change
      // notification, run on a thread-pool thread.
      await Task.Delay(_splashData.IsFirstSplash ? TimeSpan.FromSeconds(5) : TimeSpan.Zero).ConfigureAwait(false);

      ApplyConnectionState();
    }

    private void ApplyConnectionState()
    {
      // The handlers read IsEstablished directly rather than trusting the event kind, so an event
      // that arrives during the delay takes effect at once.
      IsConnecting = !_serviceCommunication.IsEstablished;
    }

		private void OnConnectionEstablished(object sender, EventArgs eventArgs)
		{
      ApplyConnectionState();
    }

		private void OnConnectionDropped(object sender, DropEventArgs e)
		{
      ApplyConnectionState();
    }
	}
}
