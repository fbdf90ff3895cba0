/*
 * Lays out items as a wrap panel. After each measure it records the size of the first visible
 * child as CellSize and the panel's whole desired size as GridSize. When there are no children, or
 * all are collapsed, CellSize is 0 by 0.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Autodesk.Private.Windows
{
	internal class GalleryControlPanel : WrapPanel, System.ComponentModel.INotifyPropertyChanged
	{
		private bool mbMeasured = false;
		private Size mCellSize;
		private Size mGridSize;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public bool Measured
		{
			get { return mbMeasured; }
			private set { mbMeasured = value; }
		}

		public Size CellSize
		{
			get { return mCellSize; }
			set
			{
				// Equal values are skipped, so PropertyChanged fires only on a real change and not
				// on every measure pass.
				if (mCellSize == value) {
					return;
				}

				mCellSize = value;

				NotifyPropertyChanged("CellSize");
			}
		}

		internal Size GridSize
		{
			get { return mGridSize; }
			private set { mGridSize = value; }
		}

		protected override Size MeasureOverride(Size constraint)
		{
			Measured = true;

			Size cellSize = new Size(0.0, 0.0);
			Size size = base.MeasureOverride(constraint);

			if (InternalChildren.Count > 0) {
				foreach (UIElement child in InternalChildren) {
					if (child.Visibility != Visibility.Collapsed) {
						Size childSize = child.DesiredSize;
						cellSize.Width = childSize.Width;
						cellSize.Height = child.DesiredSize.Height;
						break;
					}
				}
			}

			CellSize = cellSize;
			GridSize = size;

			return size;
		}

		protected internal void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
