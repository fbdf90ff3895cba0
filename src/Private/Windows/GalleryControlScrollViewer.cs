/*
 * A scroll viewer that, during measure, finds the gallery panel inside its content and swaps the
 * available height for one that holds whole cell rows plus the content's height outside the item
 * grid. It then measures with that size. A positive Rows fixes the row count. Otherwise it fits as
 * many rows as the space allows, capped at the child count. Each wheel event scrolls exactly one
 * line instead of using the default wheel handling.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Autodesk.Private.Windows
{
   internal class GalleryControlScrollViewer : System.Windows.Controls.ScrollViewer
   {
      /// <summary>
      /// Number of rows to show; zero or less means fit to the available height. Changing it
      /// re-arranges this viewer and its parent.
      /// </summary>
      public static readonly DependencyProperty RowsProperty =
          DependencyProperty.Register("Rows",
          typeof(int),
          typeof(GalleryControlScrollViewer),
          new FrameworkPropertyMetadata(0,
              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange));

      public static readonly DependencyProperty UseSpecialScrollBarProperty =
         DependencyProperty.Register("UseSpecialScrollBar",
         typeof(bool),
         typeof(GalleryControlScrollViewer),
         new FrameworkPropertyMetadata(true));

      internal Boolean UseSpecialScrollBar
      {
         get { return (Boolean)GetValue(UseSpecialScrollBarProperty); }
         set { SetValue(UseSpecialScrollBarProperty, value); }
      }

      public int Rows
      {
         get { return (int)GetValue(RowsProperty); }
         set { SetValue(RowsProperty, value); }
      }

      protected override Size MeasureOverride(Size constraint)
      {
         Size resultSize = constraint;
         FrameworkElement content = Content as FrameworkElement;
         GalleryControlPanel panel = null;
         if (content == null)
         {
            return base.MeasureOverride(constraint);
         }
         panel = RibbonUtil.GetDescendantByType(content, typeof(GalleryControlPanel)) as GalleryControlPanel;

         // Measures the content with the raw constraint so its DesiredSize and the panel's sizes
         // are current; skipped when the panel says it is already measured.
         if (panel == null || !panel.Measured)
         {
            base.MeasureOverride(constraint);
         }

         // Searched again because the first measure can apply templates and so create the panel.
         if (panel == null)
         {
            panel = RibbonUtil.GetDescendantByType(content, typeof(GalleryControlPanel)) as GalleryControlPanel;
         }

         if (panel != null)
         {
            // Clamped at zero so a grid taller than the content's desired height adds nothing.
            Double noneItemsSectionHeight = Math.Max(content.DesiredSize.Height - panel.GridSize.Height, 0);

            if (Rows > 0)
            {
               Size cellSize = panel.CellSize;
               // With cell height 32, Rows 3 and an extra 10: 32*3+10 = 106.
               resultSize.Height = cellSize.Height * Rows + noneItemsSectionHeight;
            }
            else if (!(Double.IsInfinity(resultSize.Height)))
            {
               // With height 150, extra 10 and cell 32: floor(4.375) = 4 rows; with only 3
               // children this drops to 3, giving 106. An infinite height skips this and keeps the
               // constraint.
               int count = (int)Math.Floor((resultSize.Height - noneItemsSectionHeight) / panel.CellSize.Height);
               count = Math.Min(count, panel.Children.Count);
               resultSize.Height = panel.CellSize.Height * count + noneItemsSectionHeight;
            }
         }

         return base.MeasureOverride(resultSize);
      }

      protected override void OnMouseWheel(MouseWheelEventArgs e)
      {
         // A negative delta scrolls down one line per event whatever its size, and base handling
         // is never called.
         if (e.Delta < 0)
         {
            this.LineDown();
         }
         else
         {
            this.LineUp();
         }
         e.Handled = true;
      }
   }
}
