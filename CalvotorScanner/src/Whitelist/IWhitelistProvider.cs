/*
 * Declares path checks for whitelisting, both directly and inside a container.
 */
namespace Calvotor.Scanner.Whitelist;

public interface IWhitelistProvider
{
    bool IsWhitelisted(string path);
    bool IsWhitelistedInsideContainer(string path);
}
