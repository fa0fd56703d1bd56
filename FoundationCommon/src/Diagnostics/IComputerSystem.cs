namespace Foundation.Common.Diagnostics
{
    /// <summary>
    /// The machine the program runs on; a value that cannot be read is empty.
    /// </summary>
    public interface IComputerSystem
    {
        string Manufacturer { get; }

        string Model { get; }

        /// <summary>
        /// The primary screen's size in pixels, as "width x height" (for example "1920x1080").
        /// </summary>
        string ScreenSize { get; }
    }
}
