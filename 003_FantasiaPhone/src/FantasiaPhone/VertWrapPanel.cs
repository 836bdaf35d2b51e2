/*
 * Lays children out left to right and starts a new row when the next child would overflow the
 * width, so rows stack downward. ArrangeOverride repeats MeasureOverride's row-breaking walk using
 * the DesiredSize values that measuring stored, so both must keep the same wrap rule.
 */
using System.Windows;
using System.Windows.Controls;

namespace FantasiaPhone {
  public class VertWrapPanel : Panel {
    /// <summary>
    /// Returns the widest row and the summed row heights. With no children this is 0 by 0, and an
    /// infinite width never wraps.
    /// </summary>
    protected override Size MeasureOverride(Size constraint) {
      UIElementCollection children = base.Children;

      
      double width = constraint.Width;
      double currentWidth = 0;
      double totalWidth = 0;
      double totalHeight = 0;
      double maxHeight = 0;
      int elemCount = 0;

      foreach (UIElement elem in children) {
        elem.Measure(constraint);
        Size desired = elem.DesiredSize;
        double elemWidth = desired.Width;
        double elemHeight = desired.Height;

        // The elemCount check lets a child wider than the panel sit alone on a row rather than
        // after an empty one. For example, with width 100 and widths 60 and 50, the 50 wraps
        // because 110 exceeds 100.
        if (currentWidth + elemWidth > width && elemCount > 0) {
          totalHeight += maxHeight;
          maxHeight = elemHeight;
          if (currentWidth > totalWidth) {
            totalWidth = currentWidth;
          }
          currentWidth = elemWidth;
          elemCount = 1;
        } else {
          if (maxHeight < elemHeight) {
            maxHeight = elemHeight;
          }
          currentWidth += elemWidth;
          ++elemCount;
        }
      }

      if (currentWidth > totalWidth) {
        totalWidth = currentWidth;
      }

      // The last row's height is still in maxHeight, so it is added here.
      return new Size(totalWidth, totalHeight + maxHeight);
    }

    protected override Size ArrangeOverride(Size arrangeSize) {
      UIElementCollection children = base.Children;

      Rect finalPos = new Rect(0, 0, arrangeSize.Width, arrangeSize.Height);
      double width = arrangeSize.Width;
      double currentWidth = 0;
      double maxHeight = 0;
      int elemCount = 0;

      foreach (UIElement elem in children) {
        Size desired = elem.DesiredSize;
        double elemWidth = desired.Width;
        double elemHeight = desired.Height;

        // The next row starts below the previous row's tallest child. Each slot is sized to the
        // child's own desired size, not to the row height.
        if (currentWidth + elemWidth > width && elemCount > 0) {
          finalPos.X = 0;
          finalPos.Y += maxHeight;
          finalPos.Height = elemHeight;
          finalPos.Width = elemWidth;
          maxHeight = elemHeight;
          elem.Arrange(finalPos);
          currentWidth = elemWidth;
          finalPos.X = currentWidth;
          elemCount = 1;
        } else {
          if (maxHeight < elemHeight) {
            maxHeight = elemHeight;
          }
          finalPos.Height = elemHeight;
          finalPos.Width = elemWidth;
          elem.Arrange(finalPos);
          currentWidth += elemWidth;
          finalPos.X += elemWidth;
          ++elemCount;
        }
      }

      return arrangeSize;
    }
  }
}
