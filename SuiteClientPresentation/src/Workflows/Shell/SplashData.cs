/*
 * Holds splash-screen state, whose only flag tells whether this splash is the first one shown.
 */
using System.CodeDom.Compiler;
using System.Text;

namespace Suite.Client.Presentation.Workflows.Shell;

public sealed record SplashData
{
    public bool IsFirstSplash { get; init; }

    public override string ToString()
    {
        var builder = new StringBuilder();

        builder.Append(@"SplashData");
        builder.Append(' ');

        // PrintMembers reports whether it wrote any members; the trailing space is added only in
        // that case.
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }
}
