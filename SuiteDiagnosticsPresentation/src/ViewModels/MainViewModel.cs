/*
 * Acts as the shell for two slots, main content and dialog, each filled by the region manager.
 * When it subscribes, it registers both regions with callbacks that store the incoming view model
 * in Content or Dialog, and SetProperty raises the change so the view swaps what it shows.
 * OpenRepair sends navigation to the repair view model.
 */
namespace Suite.Diagnostics.Presentation.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Input;
	using Foundation.Sdk.Presentation.ViewModels;
	using Foundation.Sdk.Presentation.ViewModels.Navigation;
	using Foundation.Annotations;

	internal sealed class MainViewModel: ViewModel, IMainViewModel
	{
		private readonly IRegionManager regionManager;
		private IViewModel? content;
		private IViewModel? dialog;

		public MainViewModel(
			IRegionManager regionManager,
			INavigationService navigationService)
		{
			this.regionManager = Check.NotNull(regionManager, nameof(regionManager));

			// The lambda captures the navigation service, which is not kept as a field.
			this.OpenRepair = new RelayCommand(_ => navigationService.Navigate<IRepairViewModel>());
		}

		public IViewModel? Content
		{
			get => this.content;
			private set => this.SetProperty(ref this.content, value);
		}

		public IViewModel? Dialog
		{
			get => this.dialog;
			private set => this.SetProperty(ref this.dialog, value);
		}

		public ICommand OpenRepair { get; }

		/// <summary>
		/// This is an iterator, so neither region is registered until the caller enumerates the
		/// sequence.
		/// </summary>
		protected override IEnumerable<IDisposable> ProvideSubscriptions()
		{
			yield return this.regionManager.RegisterRegion(
				PresentationRegions.Main, 
				content => this.Content = content);
			
			yield return this.regionManager.RegisterRegion(
				PresentationRegions.Dialog, 
				dialog => this.Dialog = dialog);
		}
	}
}
