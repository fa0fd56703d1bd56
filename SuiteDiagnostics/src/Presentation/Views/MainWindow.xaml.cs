namespace Suite.Diagnostics.Presentation.Views
{
	/// <summary>
	/// The tool's only window: the current screen and, over it, the open dialog. Each view model is
	/// shown through its data template.
	/// </summary>
	public partial class MainWindow
	{
		public MainWindow()
		{
			InitializeComponent();
		}
	}
}
