namespace Foundation.ErrorTracking.AppCenter
{
    internal sealed partial class AppCenterTracker
    {
        /// <summary>
        /// Chunk numbers are written as plain decimal integers.
        /// </summary>
        private const string InvariantNumberFormat = "D";
    }
}
