/*
 * Turns per-period traffic statistics from a traffic info provider into download and upload totals
 * and three chart series. The provider subscription and OnInitialize both call one recompute
 * method. That method reads the provider's Traffic sequence, picks one display unit from the
 * combined total, and refills the series in place. The series collections are created once and are
 * only cleared and refilled, never replaced. With no traffic they fall back to eight zero points
 * plus eight filler points, and the maximum is reset to 30.
 */
namespace Suite.Client.Vpn.Presentation.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Foundation.Sdk.Composition;
    using Suite.Client.Vpn.Statistics;
    using Suite.Client.Vpn.Traffic;
    using Foundation.Sdk.Presentation.ViewModels;
    using LiveCharts;
    using Foundation.Annotations;

    /// <summary>
    /// Implements <see cref="IVpnTrafficViewModel"/>
    /// </summary>
    /// <seealso cref="Foundation.Sdk.Presentation.ViewModels.ViewModel" />
    /// <seealso cref="Suite.Client.Vpn.Presentation.ViewModels.IVpnTrafficViewModel" />
    internal sealed class VpnTrafficViewModel : ViewModel, IVpnTrafficViewModel
    {
        private readonly IVpnTrafficInfoProvider _vpnTrafficInfoProvider;
        private TrafficValue _downloaded;
        private double _maxTrafficValue;
        private TrafficValue _uploaded;
        /// <summary>
        /// Each series starts with eight points. Static fields are initialized before any instance,
        /// so these initializers can read the static defaults declared below them.
        /// </summary>
        private readonly ChartValues<double> _uploadSeries = new ChartValues<double>(s_defaultUploadSeries);
        private readonly ChartValues<double> _downloadSeries = new ChartValues<double>(s_defaultDownloadSeries);
        private readonly ChartValues<double> _undefinedSeries = new ChartValues<double>(s_defaultUndefinedSeries);
        private static readonly double[] s_defaultUploadSeries = new double[8];
        private static readonly double[] s_defaultDownloadSeries = new double[8];
        private static readonly double[] s_defaultUndefinedSeries = new double[] {1, 1, 1, 1, 1, 1, 1, 1};

        public VpnTrafficViewModel(IVpnTrafficInfoProvider vpnTrafficInfoProvider)
        {
            Check.NotNull(vpnTrafficInfoProvider, nameof(vpnTrafficInfoProvider));

            _vpnTrafficInfoProvider = vpnTrafficInfoProvider;

            _downloaded = new TrafficValue(0);
            _uploaded = new TrafficValue(0);
            // Matches the maximum used in the no-traffic branch of OnTrafficInfoLoaded.
            _maxTrafficValue = 30;
        }

        public double MaxTrafficValue
        {
            get => _maxTrafficValue;
            set => SetProperty(ref _maxTrafficValue, value);
        }

        public TrafficValue Downloaded
        {
            get => _downloaded;
            set => SetProperty(ref _downloaded, value);
        }

        public TrafficValue Uploaded
        {
            get => _uploaded;
            set => SetProperty(ref _uploaded, value);
        }

        public ChartValues<double> UploadSeries => _uploadSeries;

        public ChartValues<double> DownloadSeries => _downloadSeries;

        public ChartValues<double> UndefinedSeries => _undefinedSeries;

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(() => _vpnTrafficInfoProvider.Traffic, OnTrafficInfoLoaded);
        }

        protected override void OnInitialize()
        {
            OnTrafficInfoLoaded();
        }

        private void OnTrafficInfoLoaded()
        {
            // The sequence is materialized once so the sums, both projections and the loop all see
            // the same items.
            var userTrafficStatistics = _vpnTrafficInfoProvider.Traffic.ToList();

            var totalRx = userTrafficStatistics.Sum(x => x.Rx);
            var totalTx = userTrafficStatistics.Sum(x => x.Tx);

            var totalRxTx = new TrafficValue(totalRx + totalTx);

            // The unit comes from the combined total, so Downloaded, Uploaded and every chart
            // point use the same unit.
            var unit = totalRxTx.Unit;
            Downloaded = new TrafficValue(totalRx, unit, true);
            Uploaded = new TrafficValue(totalTx, unit, true);

            if (totalRx + totalTx > 0)
            {
                var downloadSeries = userTrafficStatistics.Select(x => new TrafficValue(x.Rx, unit, false).Value).Reverse().ToList();
                var uploadSeries = userTrafficStatistics.Select(x => new TrafficValue(x.Tx, unit, false).Value).Reverse().ToList();

                // This is the largest single point across both series. Traffic is non-zero here,
                // so the list has items and Max does not throw on an empty sequence.
                MaxTrafficValue = downloadSeries.Union(uploadSeries).Max();

                // A minimum visible bar height. For example, a maximum of 60 gives 2.
                var as30 = MaxTrafficValue / 30;
                var undefinedSeries = new double[downloadSeries.Count];

                // The statistics count equals the length of each series, because every series is
                // projected from this same list.
                for (var index = 0; index < userTrafficStatistics.Count; index++)
                {
                    // A period with no traffic in either direction gets a filler bar of as30 in
                    // the undefined series.
                    if (downloadSeries[index] == 0 && uploadSeries[index] == 0)
                    {
                        undefinedSeries[index] = as30;
                        continue;
                    }

                    // Only one bar per period is raised. With as30 = 2, download 0.5 and upload
                    // 0.1, the download becomes 2 and the upload stays 0.1.
                    if (downloadSeries[index] < as30)
                        downloadSeries[index] = as30;
                    else if (uploadSeries[index] < as30)
                        uploadSeries[index] = as30;
                }
                
                // The existing collections are cleared and refilled rather than reassigned,
                // because the series properties have no setters.
                UploadSeries.Clear();
                DownloadSeries.Clear();
                UndefinedSeries.Clear();
                
                UploadSeries.AddRange(uploadSeries);
                DownloadSeries.AddRange(downloadSeries);
                UndefinedSeries.AddRange(undefinedSeries);
            }
            else
            {
                UploadSeries.Clear();
                DownloadSeries.Clear();
                UndefinedSeries.Clear();
                
                UploadSeries.AddRange(s_defaultUploadSeries);
                DownloadSeries.AddRange(s_defaultDownloadSeries);
                UndefinedSeries.AddRange(s_defaultUndefinedSeries);
                MaxTrafficValue = 30;
            }
        }
    }
}
