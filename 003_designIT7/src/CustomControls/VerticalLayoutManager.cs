/*
 * Stacks the visible children of a calsavikVerticalStackLayout top to bottom, one per row, with
 * the layout's Spacing before each row. Measure adds up row heights, spacing and padding, and
 * takes the widest row as the width. ArrangeChildren then gives each child its desired height and
 * the bounds width minus the left offset.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System;

#nullable disable
namespace designIT7.CustomControls
{
	/// <summary>
	/// Measure and ArrangeChildren both put one visible child per line, with the spacing before
	/// each one.
	/// </summary>
	public class VerticalLayoutManager : VerticalStackLayoutManager
	{
		private calsavikVerticalStackLayout _layout;

		public VerticalLayoutManager(calsavikVerticalStackLayout verticalWrapLayout)
			: base((IStackLayout)verticalWrapLayout)
		{
			// Kept as the concrete type so Padding, Spacing and the children can be read.
			_layout = verticalWrapLayout;
		}

		public override Size Measure(double widthConstraint, double heightConstraint)
		{
			Thickness padding = _layout.Padding;
			widthConstraint -= padding.HorizontalThickness;
			double width = 0.0;
			double height1 = 0.0;
			// Starts at one Spacing, matching the gap ArrangeChildren puts before the first child.
			double totalHeight = _layout.Spacing;
			double height2 = 0.0;
			for (int index = 0; index < _layout.Count; ++index)
			{
				IView child = _layout[index];
				if (child.Visibility != Visibility.Collapsed)
				{
					// Unbounded width lets each child report its natural width.
					Size size = child.Measure(double.PositiveInfinity, heightConstraint);
					// Every child after the first starts a new line, as ArrangeChildren places it.
					if (width > 0.0)
					{
						height2 = Math.Max(height2, width);
						totalHeight += height1;
						totalHeight += _layout.Spacing;
						width = 0.0;
						height1 = size.Height;
					}

					width += size.Width;
					height1 = Math.Max(height1, size.Height);
					if (index < _layout.Count - 1)
					{
						width += _layout.Spacing;
					}
				}
			}

			height2 = Math.Max(height2, width);
			totalHeight += height1;
			double padHeight;
			double heightResolve;
			// The widest row plus horizontal padding, clamped by the stack's explicit, minimum and
			// maximum width.
			double num = LayoutManager.ResolveConstraints(widthConstraint, base.Stack.Width, height2 + padding.HorizontalThickness, base.Stack.MinimumWidth, base.Stack.MaximumWidth);
			padHeight = totalHeight + padding.VerticalThickness;
			// E.g. children 40 and 30 tall, Spacing 5, no padding: 5 + 40 + 5 + 30 = 80, the same
			// bottom edge ArrangeChildren reaches.
			heightResolve = LayoutManager.ResolveConstraints(heightConstraint, base.Stack.Height, padHeight, base.Stack.MinimumHeight, base.Stack.MaximumHeight);
			return new Size(num, heightResolve);
		}

		public override Size ArrangeChildren(Rect bounds)
		{
			Thickness padding = base.Stack.Padding;
			double num1 = padding.Top + bounds.Top;
			double num2 = padding.Left + bounds.Left;
			double y = num1;
			double x = num2;
			double prevHeight = 0.0;
			double width = x;
			for (int index = 0; index < _layout.Count; ++index)
			{
				IView child = _layout[index];
				if (child.Visibility != Visibility.Collapsed)
				{
					// Spacing is added before every visible child, the first included, so the
					// first child sits one Spacing below the top padding.
					y += prevHeight + _layout.Spacing;
					Rect destination = new Rect(x, y, bounds.Width - num2, child.DesiredSize.Height);
					child.Arrange(destination);
					prevHeight = destination.Height;
				}
			}

			// The height is the bottom edge of the last arranged child, then adjusted for the
			// stack's fill settings.
			return new Size(width, y + prevHeight).AdjustForFill(bounds, base.Stack);
		}
	}
}
