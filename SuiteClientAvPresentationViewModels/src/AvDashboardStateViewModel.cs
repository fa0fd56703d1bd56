/*
 * Turns the on-access scan manager's ScanState into dashboard state: IsActive is true only when
 * the state is Enabled, IsError is true for every other state, and ErrorMessage is non-empty only
 * while IsError holds. The three properties have no backing fields and read ScanState on each
 * access, so ProvideSubscriptions ties each of them to ScanState.
 */
#nullable disable
using System;
using System.Collections.Generic;
using Calvotor.Abstractions.OnAccessScan;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels;

/// <summary>
/// Implementation of <see cref="IAvDashboardStateViewModel"/>.
/// </summary>
internal sealed class AvDashboardStateViewModel : ViewModel, IAvDashboardStateViewModel
{
	#region Services

	/// <summary>
	/// The only source of state; nothing is cached here.
	/// </summary>
	private readonly IOnAccessScanManager onAccessScanManager;

	#endregion

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="AvDashboardStateViewModel"/> class.
	/// </summary>
	/// <param name="onAccessScanManager">See <see cref="onAccessScanManager"/>.</param>
	public AvDashboardStateViewModel(IOnAccessScanManager onAccessScanManager)
	{
		this.onAccessScanManager = onAccessScanManager;
	}


	#endregion

	#region Properties

	/// <inheritdoc />
	public bool IsError => onAccessScanManager.ScanState is not AvOnAccessScanState.Enabled;

	/// <inheritdoc />
	public bool IsActive => onAccessScanManager.ScanState is AvOnAccessScanState.Enabled;

	/// <inheritdoc />
	public string ErrorMessage => IsError ? "Anti-Virus is offline." : string.Empty;

	/// <inheritdoc />
	public int Priority => 1;

	#endregion

	#region Methods

	/// <inheritdoc />
	protected override IEnumerable<IDisposable> ProvideSubscriptions()
	{
		// Each Bind pairs ScanState as the source with one derived property. Priority is constant,
		// so it has no binding.
		yield return Bind(() => onAccessScanManager.ScanState, () => IsActive);
		yield return Bind(() => onAccessScanManager.ScanState, () => IsError);
		yield return Bind(() => onAccessScanManager.ScanState, () => ErrorMessage);
	}

	#endregion
}
