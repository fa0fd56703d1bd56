/*
 * Exposes one boolean that callers read to decide whether to act.
 */
namespace Foundation.Installer.Common
{
    public interface ICondition
    {
        bool Condition { get; }
    }
}
