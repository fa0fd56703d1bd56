/*
 * Holds a piece of text together with the block formats applied to it. Each Block keeps its text
 * and a collection of BlockFormat values, and each BlockFormat pairs a BlockType with an optional
 * parameter string; neither class exposes a way to change its fields after construction.
 */
using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Markdown
{
    public sealed class Block
    {
        private readonly string text;
        private readonly IReadOnlyCollection<BlockFormat> attributes;

        /// <summary>
        /// Both arguments go through Check.NotNull; the collection is stored as given, not copied.
        /// </summary>
        public Block(string text, IReadOnlyCollection<BlockFormat> attributes)
        {
            Check.NotNull(text, nameof(text));
            Check.NotNull(attributes, nameof(attributes));

            this.text = text;
            this.attributes = attributes;
        }

        public string Text => text;

        public IReadOnlyCollection<BlockFormat> Attributes => attributes;

        public override string ToString()
        {
            return Text;
        }
    }

    public sealed class BlockFormat
    {
        private readonly BlockType blockType;
        private readonly string? parameter;

        /// <summary>
        /// The parameter is not checked here and is exposed as nullable through Parameter.
        /// </summary>
        public BlockFormat(BlockType blockType, string parameter)
        {
            this.blockType = blockType;
            this.parameter = parameter;
        }

        public BlockType BlockType => blockType;

        public string? Parameter => parameter;

        public override string ToString()
        {
            // A null parameter interpolates as an empty string, leaving nothing after the arrow.
            return $"{BlockType} => {Parameter}";
        }
    }
}
