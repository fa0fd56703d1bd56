/*
 * Converts one parsed block into a WPF inline: the text becomes a Run, and each of the block's
 * formats in turn wraps it in a Bold, Italic or Hyperlink element or sets strikethrough or a
 * foreground brush on the inline built so far. Hyperlink clicks go to the injected handler, and a
 * color parameter is looked up in the injected color map before it is tried as a '#' color string.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Markdown.Rendering
{
    public sealed class MarkdownRenderer
    {
        private readonly IHyperlinkHandler                              hyperlinkHandler;
        private readonly IReadOnlyDictionary<string, System.Windows.Media.Color> predefinedColors;

        public MarkdownRenderer(IHyperlinkHandler hyperlinkHandler, IReadOnlyDictionary<string, System.Windows.Media.Color> predefinedColors)
        {
            this.hyperlinkHandler = Check.NotNull(hyperlinkHandler, nameof(hyperlinkHandler));
            this.predefinedColors = Check.NotNull(predefinedColors, nameof(predefinedColors));
        }

        public Inline Render(Block block)
        {
            Check.NotNull(block, nameof(block));

            System.Windows.Documents.Inline inline = new Run(block.Text);

            // Each wrapping step makes the previous inline its child, so formats earlier in
            // Attributes end up innermost, and strikethrough and color apply to whichever inline
            // is current at that step.
            foreach (var format in block.Attributes)
            {
                switch (format.BlockType)
                {
                    case BlockType.Bold:
                        inline = (new Bold(inline)); break;
                    case BlockType.Italic:
                        inline = (new Italic(inline)); break;
                    case BlockType.Strikethrough:
                        inline.TextDecorations.Add(System.Windows.TextDecorations.Strikethrough);
                        break;
                    case BlockType.Hyperlink:
                        // A parameter that is not an absolute URI leaves NavigateUri null.
                        var hyper = new Hyperlink(inline)
                        {
                            NavigateUri = Uri.TryCreate(format.Parameter, UriKind.Absolute, out var uri) ? uri : null
                        };
                        hyper.RequestNavigate += OnRequestNavigate;
                        inline = (hyper);
                        break;
                    case BlockType.Color:
                        // Named colors take precedence; otherwise only values starting with '#'
                        // are converted, and any other unknown name leaves the foreground
                        // unchanged.
                        if (predefinedColors.TryGetValue(format.Parameter, out var color))
                        {
                            inline.Foreground = CreateBrush(color);
                        }
                        else if (format.Parameter.StartsWith("#", StringComparison.Ordinal))
                        {
                            if (System.Windows.Media.ColorConverter.ConvertFromString(format.Parameter) is System.Windows.Media.Color cc)
                                inline.Foreground = CreateBrush(cc);
                        }
                        break;
                }
            }

            return inline;
        }

        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            hyperlinkHandler.Handle(e.Uri);
        }

        internal static System.Windows.Media.Brush CreateBrush(System.Windows.Media.Color color)
        {
            var brush = new SolidColorBrush(color);
            // Freezing makes the brush unmodifiable and usable across threads.
            brush.Freeze();
            return brush;
        }
    }
}
