using System;
using Xamarin.Forms;

namespace AlteTia.Core.Controls
{
    /// <summary>
    /// Places its children in rows from left to right and starts the next row when a child no longer
    /// fits the width; ColumnSpacing lies between the children of a row.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(WrapLayout), 0d,
            propertyChanged: (b, o, n) => ((WrapLayout)b).InvalidateLayout());

        public double ColumnSpacing
        {
            get => (double)GetValue(ColumnSpacingProperty);
            set => SetValue(ColumnSpacingProperty, value);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => new SizeRequest(Arrange(widthConstraint, null));

        protected override void LayoutChildren(double x, double y, double width, double height) =>
            Arrange(width, (child, bounds) => LayoutChildIntoBoundingRegion(child, bounds.Offset(x, y)));

        /// <summary>
        /// Gives each visible child its place, row by row, and returns the size they take.
        /// </summary>
        private Size Arrange(double width, Action<View, Rectangle> place)
        {
            double left = 0, top = 0, rowHeight = 0, usedWidth = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;
                var size = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                if (left > 0 && left + size.Width > width)
                {
                    top += rowHeight;
                    left = rowHeight = 0;
                }
                place?.Invoke(child, new Rectangle(left, top, size.Width, size.Height));
                usedWidth = Math.Max(usedWidth, left + size.Width);
                rowHeight = Math.Max(rowHeight, size.Height);
                left += size.Width + ColumnSpacing;
            }
            return new Size(usedWidth, top + rowHeight);
        }
    }
}
