/*
 * Adds, hides, removes or clears whitelist entries, each given by a pattern and a
 * WhitelistItemType that sets how the pattern matches.
 */
namespace Calvotor.Abstractions.Whitelist;

public interface IWhitelistControls
{
    #region Methods

    void AddItem(string pattern, WhitelistItemType type);

    void AddHiddenItem(string pattern, WhitelistItemType type);

    void RemoveItem(string pattern, WhitelistItemType type);

    void Clear();

    #endregion
}
