/*
 * Turns a small inline markup into a list of formatted text blocks in two passes. FindTags scans
 * the raw text once and records each marker: '*', '_' and '~' for bold, italic and strikethrough,
 * and braced tags such as {c:value} or {h:value} for color and hyperlink, with each type toggling
 * between open and close through a shared dictionary. FindBlocks then walks those tags in order,
 * cuts the text between them into blocks and keeps a stack of open formats, so each block carries
 * every format open at its position. Both passes throw FormatException on markers that do not pair
 * up.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Markdown
{
    public static class MarkdownParser
    {
        /// <summary>
        /// An empty string gives one block with empty text, while text made only of markers, such
        /// as "**", gives no blocks.
        /// </summary>
        public static IEnumerable<Block> Parse(string customMarkdown)
        {
            Check.NotNull(customMarkdown, nameof(customMarkdown));

            var span = customMarkdown.AsSpan();
            var tags = FindTags(span);

            return FindBlocks(span, tags);
        }

        private static IReadOnlyList<Block> FindBlocks(ReadOnlySpan<char> span, IReadOnlyList<Tag> tags)
        {
            var blockList = new List<Block>();
            var blockFormatStack = new Stack<BlockFormat>();

            // Index just past the last consumed tag; the text from here to the next tag start is
            // plain content.
            var i = 0;

            if (tags.Count == 0)
            {
                // Special case: There are no tags in the text.
                blockList.Add(CreateBlock(span, blockFormatStack));
                return blockList;
            }

            foreach (var tag in tags)
            {
                // Found a normal text block before the tag position.
                if (tag.TagStart - i > 0)
                {
                    // For "a *b* c" the tags sit at 2 and 4, so this emits "a " with no formats,
                    // then "b" with Bold; the trailing " c" comes from the remainder check after
                    // the loop.
                    blockList.Add(CreateBlock(span.Slice(i, tag.TagStart - i), blockFormatStack));
                }

                // Skips the marker itself: one character for '*', '_' or '~', or the whole braced
                // text for a {..} tag.
                i = tag.TagStart + tag.TagLength;
                switch (tag.Type)
                {
                    case Tag.TagType.Open:
                        {
                            // Every following normal text block receives all formats currently on the stack.
                            blockFormatStack.Push(new BlockFormat(tag.BlockType, tag.Parameter ?? string.Empty));
                            break;
                        }
                    case Tag.TagType.Close:
                        {
                            // We could be tolerant and search for a matching close tag in the stack but it's
                            // not really anything we care about in here.
                            var openFormat = blockFormatStack.Pop();
                            // Formats must nest properly: for "*a _b* c_" the bold close pops the
                            // italic format and this throws.
                            if (openFormat.BlockType != tag.BlockType)
                            {
                                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Markdown tag mismatch, found closing {0} tag right after an {2} at {1}.", openFormat.BlockType, tag.TagStart, tag.BlockType));
                            }
                            break;
                        }
                }
            }

            // Remaining normal text block
            if (i < span.Length)
            {
                blockList.Add(CreateBlock(span.Slice(i, span.Length - i), blockFormatStack));
            }

            return blockList;
        }

        private static Block CreateBlock(ReadOnlySpan<char> span, Stack<BlockFormat> formats)
        {
            // Escape sequences are translated per block, after the tag positions were found on the
            // raw text.
            var text = Regex.Unescape(span.ToString());
            // Stack.ToArray lists formats from the most recently opened to the first, so the
            // innermost format comes first.
            return new Block(text, formats.ToArray());
        }

        private static IReadOnlyList<Tag> FindTags(ReadOnlySpan<char> text)
        {
            // Set up a map of our supported block types. For tagged blocks we need to keep
            // track of the openness states. Each "open" tag receives a match to a "close"
            // tag which is delayed for the next of the same tag. This means that nested
            // tags as such aren't really supported.
            var hasOpenedTag = Enum.GetValues(typeof(BlockType))
                .OfType<BlockType>()
                .ToDictionary(type => type, _ => false);

            var tags = new List<Tag>();

            for (var i = 0; i < text.Length; i++)
            {
                switch (text[i])
                {
                    case '*':
                        tags.Add(CreateTag(BlockType.Bold, hasOpenedTag, i, 1));
                        break;
                    case '_':
                        tags.Add(CreateTag(BlockType.Italic, hasOpenedTag, i, 1));
                        break;
                    case '~':
                        tags.Add(CreateTag(BlockType.Strikethrough, hasOpenedTag, i, 1));
                        break;
                    case '{':
                        // The search starts at the brace itself, so closingBrace is an offset from
                        // i; it is -1 when no '}' follows, and the brace is then plain text.
                        var inner = text.Slice(i);
                        var closingBrace = FindCloseTag(inner, '}');
                        if (closingBrace > 0)
                        {
                            var tagBlockContent = inner.Slice(1, closingBrace - 1);
                            // The tag length spans both braces: for "{c:red}" closingBrace is 6,
                            // the content is "c:red" and the length is 7.
                            if (TryParseTag(hasOpenedTag, tagBlockContent, i, closingBrace + 1, out var foundTag))
                            {
                                tags.Add(foundTag);
                                // Moves i onto the closing brace so the loop increment resumes
                                // after it; when the type is unknown, i is not advanced and
                                // scanning continues inside the braces.
                                i += closingBrace;
                            }
                        }
                        break;
                }
            }

            // Every type's flag must be back to false; an odd number of markers of any one type
            // leaves it open.
            if (hasOpenedTag.Values.Any(b => b))
                throw new FormatException("Markdown has unclosed tag.");

            return tags;
        }

        /// <summary>
        /// Creates the tag.
        /// </summary>
        /// <param name="blockType">Block type</param>
        /// <param name="hasOpenedTag">Dictionary of all blocks and their openness states</param>
        /// <param name="start">The index within the source text, where the tag begins.</param>
        /// <param name="length">Tag length.</param>
        /// <returns>A tag block object.</returns>
        private static Tag CreateTag(BlockType blockType, IDictionary<BlockType, bool> hasOpenedTag, int start, int length)
        {
            // Markers of one type alternate: the first is an open, the next a close, and so on,
            // regardless of what other types lie between them.
            var tagType = hasOpenedTag[blockType]
                ? Tag.TagType.Close
                : Tag.TagType.Open;

            hasOpenedTag[blockType] = !hasOpenedTag[blockType];
            return new Tag
            {
                BlockType = blockType,
                Type      = tagType,
                TagStart  = start,
                TagLength = length
            };
        }

        private static bool TryParseTag(IDictionary<BlockType, bool> hasOpenedTag, ReadOnlySpan<char> content, int start, int length, out Tag tag)
        {
            // Type[:Value]
            var splitter = FindCloseTag(content, ':');
            // Splits on the first ':'; a leading ':' or no ':' leaves the whole content as the
            // type, so "{:x}" is not a tag, while "{c}" is a color tag with an empty parameter.
            var typeValue = (splitter > 0 ? content.Slice(0, splitter) : content);
            var parameter = (splitter > 0 ? content.Slice(splitter + 1) : ReadOnlySpan<char>.Empty);

            var blockType = ParseBlockType(typeValue);
            if (blockType == BlockType.Normal)
            {
                tag = null;
                return false;
            }

            tag = CreateTag(blockType, hasOpenedTag, start, length);
            // The parameter is stored on open and close tags alike; FindBlocks only uses the open
            // tag's value.
            tag.Parameter = parameter.ToString();

            return true;
        }

        private static BlockType ParseBlockType(ReadOnlySpan<char> text)
        {
            // Only exactly "c" and "h" are recognized, case-sensitively; Normal tells the caller
            // that no tag was found.
            if (IsEqual(text, "c".AsSpan()))
                return BlockType.Color;

            if (IsEqual(text, "h".AsSpan()))
                return BlockType.Hyperlink;

            return BlockType.Normal;
        }

        private static bool IsEqual(ReadOnlySpan<char> first, ReadOnlySpan<char> second)
        {
            if (first.Length != second.Length)
                return false;

            for (var i = 0; i < second.Length; i++)
            {
                if (first[i] != second[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the index of the first occurrence, or -1 when there is none.
        /// </summary>
        private static int FindCloseTag(ReadOnlySpan<char> text, char character)
        {
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == character)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// TagStart and TagLength refer to the raw input text; Parameter stays null for
        /// single-character markers.
        /// </summary>
        private sealed class Tag
        {
            public enum TagType
            {
                Open,
                Close
            }

            public int            TagStart  { get; set; }
            public int            TagLength { get; set; }
            public TagType        Type      { get; set; }
            public BlockType      BlockType { get; set; }
            public string?        Parameter { get; set; }
        }
    }
}
