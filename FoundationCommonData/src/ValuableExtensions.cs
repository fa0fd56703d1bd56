/*
 * Wraps an IValuable<T> as a Valuable<T>, creating a new read-only adapter or safe-set decorator
 * on each call.
 */
namespace Foundation.Common.Data
{
    public static class ValuableExtensions
    {
        public static Valuable<T> AsReadOnly<T>(this IValuable<T> valuable)
        {
            return new ReadOnlyValuableAdapter<T>(valuable);
        }

        public static Valuable<T> AsSafeSet<T>(this IValuable<T> valuable)
        {
            return new SafeSetValuableDecorator<T>(valuable);
        }
    }
}
