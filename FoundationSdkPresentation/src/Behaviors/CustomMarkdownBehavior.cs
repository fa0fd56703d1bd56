/*
 * Renders markdown text into a TextBlock's inlines through two attached properties, MarkdownText
 * and HyperlinkHandler. Both share one change callback, so setting either on a TextBlock clears
 * its inlines and rebuilds them, while on other elements the values are only stored. A render
 * reads both properties, looks up the text and link colors from the TextBlock's resources, parses
 * the markdown with MarkdownParser and turns each parsed item into an Inline with
 * MarkdownRenderer. Text that fails to parse is shown unformatted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.Markdown;
using Foundation.Sdk.Presentation.Markdown.Rendering;

namespace Foundation.Sdk.Presentation.Behaviors
{
    public static class CustomMarkdownBehavior
    {
        /// <summary>
        /// Pairs the color names passed to the renderer with the resource keys they are read from;
        /// getColorMap includes a name only when its key resolves.
        /// </summary>
        private static readonly IEnumerable<(string, string)> ColorMap = new[]
        {
            ("foreground", SharedColors.TextPrimaryColorKey),
            ("link-foreground", SharedColors.LinkPrimaryColorKey),
        };

        public static readonly DependencyProperty MarkdownTextProperty =
            DependencyProperty.RegisterAttached(
                "MarkdownText",
                typeof(string),
                typeof(CustomMarkdownBehavior),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, renderProperty));

        /// <summary>
        /// Defaults to a handler whose Handle does nothing, so a render gets a non-null handler
        /// unless null is set explicitly.
        /// </summary>
        public static readonly DependencyProperty HyperlinkHandlerProperty =
            DependencyProperty.RegisterAttached(
                "HyperlinkHandler",
                typeof(IHyperlinkHandler),
                typeof(CustomMarkdownBehavior),
                new FrameworkPropertyMetadata(new NullHyperlinkHandler(), FrameworkPropertyMetadataOptions.None, renderProperty));

        private sealed class NullHyperlinkHandler : IHyperlinkHandler
        {
            public void Handle(Uri uri)
            {
            }
        }

        public static void SetHyperlinkHandler(DependencyObject element, IHyperlinkHandler value)
        {
            Check.NotNull(element, nameof(element));

            element.SetValue(HyperlinkHandlerProperty, value);
        }

        public static IHyperlinkHandler GetHyperlinkHandler(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return (IHyperlinkHandler)element.GetValue(HyperlinkHandlerProperty);
        }

        public static void SetMarkdownText(DependencyObject element, string value)
        {
            Check.NotNull(element, nameof(element));

            element.SetValue(MarkdownTextProperty, value);
        }

        public static string GetMarkdownText(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return (string)element.GetValue(MarkdownTextProperty);
        }

        private static void renderProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBlock textBlock)
            {
                render(textBlock);
            }
        }

        private static void render(TextBlock textBlock)
        {
            // Clearing first makes each change replace the previous output instead of appending to
            // it.
            textBlock.Inlines.Clear();

            string markdown = GetMarkdownText(textBlock);
            IHyperlinkHandler hyperlinkHandler = GetHyperlinkHandler(textBlock);
            IReadOnlyDictionary<string, Color> colorMap = getColorMap(textBlock);
            MarkdownRenderer renderer = new MarkdownRenderer(hyperlinkHandler, colorMap);

            if (markdown is null)
            {
                markdown = string.Empty;
            }

            try
            {
                foreach (Inline inline in MarkdownParser.Parse(markdown).Select(renderer.Render))
                {
                    textBlock.Inlines.Add(inline);
                }
            }
            catch (FormatException)
            {
                // On a FormatException from parsing or rendering, the raw markdown is added as
                // plain text.
                textBlock.Inlines.Add(markdown);
            }
        }

        private static IReadOnlyDictionary<string, Color> getColorMap(FrameworkElement textBlock)
        {
            Dictionary<string, Color> colorMap = new Dictionary<string, Color>();

            foreach ((string Name, string ResourceName) entry in ColorMap)
            {
                // TryFindResource returns null when the key is not found, so that color is left
                // out; a found resource must be a Color or the cast throws.
                object resource = textBlock.TryFindResource(entry.ResourceName);

                if (resource != null)
                {
                    colorMap.Add(entry.Name, (Color)resource);
                }
            }

            return colorMap;
        }
    }
}
