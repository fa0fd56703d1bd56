/*
 * Product-level settings, holding the default virtual location code.
 */
namespace Foundation.Sdk
{
    public interface IProductSettings
    {
        string DefaultVirtualLocationCode { get; }
    }
}
