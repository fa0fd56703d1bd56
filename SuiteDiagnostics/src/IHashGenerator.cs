/*
 * Declares one method returning a hash string for a requested symbol count.
 */
namespace Suite.Diagnostics
{
    public interface IHashGenerator
    {
        string GenerateHash(int symbolsCount);
    }
}
