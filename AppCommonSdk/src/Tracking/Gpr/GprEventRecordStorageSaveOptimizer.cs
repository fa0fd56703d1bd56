using Foundation.Tracking.Abstraction;
using Foundation.Tracking.Gpr.Abstraction;

namespace App.Common.Sdk.Tracking.Gpr
{
    /// <summary>
    /// Wrapper for <see cref="IGprEventRecordStorage"/> interface which disables storage save method calls and allows only the last one.
    /// </summary>
    internal class GprEventRecordStorageSaveOptimizer : EventRecordStorageSaveOptimizerBase, IGprEventRecordStorage
    {
        #region Constructors
        /// <summary>
        /// Initializes new instance of <see cref="GprEventRecordStorageSaveOptimizer"/>.
        /// </summary>
        /// <param name="decoratee">the <see cref="IEventRecordStorage"/> interface to wrap.</param>
        /// <exception cref="ArgumentNullException"><paramref name="decoratee"/> is <c>null</c>.</exception>
        public GprEventRecordStorageSaveOptimizer(IGprEventRecordStorage decoratee) : base(decoratee)
        { }
        #endregion
    }
}
