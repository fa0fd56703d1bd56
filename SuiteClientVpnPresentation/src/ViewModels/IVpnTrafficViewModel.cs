using System.ComponentModel;

using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;

using LiveCharts;

using Suite.Client.Vpn.Traffic;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    /// <summary>
    ///     Provides the base contract for the view model that represents the traffic informationm.
    /// </summary>
    /// <seealso cref="Foundation.Sdk.Presentation.ViewModels.IViewModel" />
    /// <seealso cref="Foundation.Sdk.Composition.ICleanableComponent" />
    public interface IVpnTrafficViewModel : IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
#region Properties

        /// <summary>
        ///     Gets the mount of data downloaded.
        /// </summary>
        /// <value>The downloaded.</value>
        TrafficValue Downloaded
        {
            // A TrafficValue rather than a raw number.
            get;
        }

        /// <summary>
        ///     Gets the amount of data uploaded.
        /// </summary>
        /// <value>The uploaded.</value>
        TrafficValue Uploaded
        {
            get;
        }

        /// <summary>
        ///     Gets the maximum traffic value.
        /// </summary>
        /// <value>The maximum traffic value.</value>
        double MaxTrafficValue
        {
            // A plain double, unlike Downloaded and Uploaded, which are TrafficValue.
            get;
        }

        /// <summary>
        ///     Gets the upload series.
        /// </summary>
        /// <value>The upload series.</value>
        ChartValues<double> UploadSeries
        {
            // LiveCharts ChartValues, which notify the chart when points are added or removed.
            get;
        }

        /// <summary>
        ///     Gets the download series.
        /// </summary>
        /// <value>The download series.</value>
        ChartValues<double> DownloadSeries
        {
            // Download points, held apart from the upload points.
            get;
        }

        /// <summary>
        ///     Gets the undefined series.
        /// </summary>
        /// <value>The undefined series.</value>
        ChartValues<double> UndefinedSeries
        {
            // Third series, apart from the upload and download series.
            get;
        }

#endregion
    }
}
