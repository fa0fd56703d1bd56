namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    public interface IRegionLeasing
    {
        /// <summary>
        /// Gives exclusive navigation in a registered region until the ownership is disposed.
        /// </summary>
        IOwnership<IRegionNavigation> LeaseRegionNavigation(Region region);
    }
}
