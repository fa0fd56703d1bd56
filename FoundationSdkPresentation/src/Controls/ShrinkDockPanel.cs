/*
 * Measures its children as one row. When their combined desired width exceeds the available width,
 * it measures the child at ShrinkItemIndex again with only the width the other children leave.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Foundation.Sdk.Presentation.Controls
{
    public class ShrinkDockPanel: DockPanel
    {
        #region Static Fields

        /// <summary>
        /// Registered without metadata, so the default index is 0 and the first child shrinks; a
        /// negative or too large index disables shrinking.
        /// </summary>
        public static readonly DependencyProperty ShrinkItemIndexProperty = DependencyProperty.Register("ShrinkItemIndex", typeof(Int32), typeof(ShrinkDockPanel));

        #endregion

        #region Properties

        public Int32 ShrinkItemIndex {
            get { return (Int32)GetValue(ShrinkItemIndexProperty); }
            set { SetValue(ShrinkItemIndexProperty, value); }
        }

        #endregion

        #region Overrides

        protected override Size MeasureOverride(Size constraint)
        {
            var children = InternalChildren;

            var width = 0d;
            var height = 0d;

            var otherItemsWidth = 0d;

            // Each child is first measured with the full constraint; width is the sum of desired
            // widths and height is that of the tallest child.
            for (var i = 0; i < children.Count; i++)
            {
                children[i].Measure(constraint);

                var childWidth = children[i].DesiredSize.Width;

                width += childWidth;
                height = Math.Max(height, children[i].DesiredSize.Height);

                if (i != ShrinkItemIndex)
                {
                    otherItemsWidth += childWidth;
                }
            }

            // Example: constraint width 300 with children of 100, 150 and 120 and ShrinkItemIndex
            // 1 gives a total of 370 > 300. Child 1 is remeasured at 300 - 220 = 80 and the panel
            // reports 300, while a negative remainder is clamped to 0.
            if (width > constraint.Width && ShrinkItemIndex >= 0 && ShrinkItemIndex < children.Count)
            {
                var targetChild = children[ShrinkItemIndex];
                var newWidth = Math.Max(0, constraint.Width - otherItemsWidth);
                var newSize = new Size(newWidth, constraint.Height);
                targetChild.Measure(newSize);
                width = constraint.Width;
            }

            if (double.IsPositiveInfinity(width) || double.IsPositiveInfinity(height))
            {
                return constraint;
            }

            return new Size(width, height);
        }

        #endregion
    }
}
