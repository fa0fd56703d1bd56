/*
 * A startup strategy contract whose only member, Execute, takes nothing and returns nothing.
 */
namespace Suite.Client.Presentation.Startup
{
    public interface IMainWindowStartupStrategy
    {
        void Execute();
    }
}
