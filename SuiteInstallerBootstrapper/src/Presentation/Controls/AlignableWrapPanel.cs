/*
 * Lays children out left to right and starts a new line whenever the next child would exceed the
 * width. Each line is placed left, centered or right according to HorizontalContentAlignment.
 * MeasureOverride and ArrangeOverride apply the same line-breaking rule to DesiredSize, so the
 * arranged lines match the measured size. A child wider than the whole width always gets a line of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Installer.Bootstrapper.Presentation.Controls
{
    public class AlignableWrapPanel : Panel
    {
        /// <summary>
        /// AffectsArrange is enough here, because alignment only shifts lines sideways without
        /// changing the measured size.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register(
            "HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(AlignableWrapPanel),
            new FrameworkPropertyMetadata(HorizontalAlignment.Left,
                FrameworkPropertyMetadataOptions.AffectsArrange));


        public HorizontalAlignment HorizontalContentAlignment
        {
            get => (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty);
            set => SetValue(HorizontalContentAlignmentProperty, value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var currentLineSize = new Size();
            var panelSize = new Size();

            var children = InternalChildren;
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];

                // Each child is offered the full available size rather than the space left on the
                // line, so its DesiredSize is its natural size.
                child.Measure(availableSize);

                var childSize = child.DesiredSize;

                // An infinite available width never wraps, which gives one line as wide as all
                // children together.
                if (currentLineSize.Width + childSize.Width > availableSize.Width) //wrap to a new line
                {
                    // With width 100, children 40, 40 and 40 give lines of 80 and 40, so the panel
                    // is 80 wide. A 150-wide child closes the current line and adds its own
                    // 150-wide line, leaving the next line empty.
                    panelSize.Width = System.Math.Max(currentLineSize.Width, panelSize.Width);
                    panelSize.Height += currentLineSize.Height;
                    currentLineSize = childSize;

                    if (childSize.Width > availableSize.Width) //item is bigger than the available
                    {
                        panelSize.Width = System.Math.Max(childSize.Width, panelSize.Width);
                        panelSize.Height += childSize.Height;
                        currentLineSize = new Size();
                    }

                    continue;
                }

                currentLineSize.Width += childSize.Width;
                currentLineSize.Height = System.Math.Max(childSize.Height, currentLineSize.Height);
            }

            // Closes the last open line; if it is empty, as after an oversized child, nothing is
            // added.
            panelSize.Width = System.Math.Max(currentLineSize.Width, panelSize.Width);
            panelSize.Height += currentLineSize.Height;

            return panelSize;
        }

        /// <summary>
        /// Children are placed by their DesiredSize from the last measure pass, and the full
        /// finalSize is returned even when the lines are narrower.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var firstInLine = 0;
            var currentLineSize = new Size();
            double accumulatedHeight = 0;
            var children = InternalChildren;

            for (var i = 0; i < children.Count; i++)
            {
                var sz = children[i].DesiredSize;

                if (currentLineSize.Width + sz.Width
                    > finalSize.Width) //need to switch to another line
                {
                    // Arranges children firstInLine through i-1 on the line just closed. When the
                    // very first child is oversized, this range is empty and adds no height.
                    ArrangeLine(accumulatedHeight, currentLineSize, finalSize.Width, firstInLine, i);

                    accumulatedHeight += currentLineSize.Height;
                    currentLineSize = sz;

                    if (sz.Width > finalSize.Width) //the element is wider then the constraint - give it a separate line                    
                    {
                        // The oversized child is laid out alone, and the next line starts after
                        // it.
                        ArrangeLine(accumulatedHeight, sz, finalSize.Width, i, i + 1);
                        accumulatedHeight += sz.Height;
                        currentLineSize = new Size();
                        firstInLine = i + 1;
                        continue;
                    }

                    firstInLine = i;
                    continue;
                }

                currentLineSize.Width += sz.Width;
                currentLineSize.Height = System.Math.Max(sz.Height, currentLineSize.Height);
            }

            // Skipped when the last child was oversized, since firstInLine then points past the
            // end.
            if (firstInLine < children.Count)
            {
                ArrangeLine(accumulatedHeight, currentLineSize, finalSize.Width, firstInLine, children.Count);
            }

            return finalSize;
        }

        /// <summary>
        /// x stays 0 for Left and for any other value such as Stretch. With bounds 100 and a line
        /// of 80, Center gives x = 10 and Right gives 20. A 150-wide line centered gives -25, so it
        /// overflows on both sides.
        /// </summary>
        private void ArrangeLine(double y, Size lineSize, double boundsWidth, int start, int end)
        {
            double x = 0;

            if (HorizontalContentAlignment == HorizontalAlignment.Center)
            {
                x = (boundsWidth - lineSize.Width) / 2;
            }
            else if (HorizontalContentAlignment == HorizontalAlignment.Right)
            {
                x = boundsWidth - lineSize.Width;
            }

            var children = InternalChildren;
            for (var i = start; i < end; i++)
            {
                var child = children[i];
                // Every child gets the full line height and its own desired width, placed edge to
                // edge.
                child.Arrange(new Rect(x, y, child.DesiredSize.Width, lineSize.Height));
                x += child.DesiredSize.Width;
            }
        }
    }
}
