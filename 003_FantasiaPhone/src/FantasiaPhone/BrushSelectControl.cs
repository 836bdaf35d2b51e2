/*
 * Lets the user pick a drawing brush from a vertical list of panels and reports each pick through
 * SelectedBrushChanged. The constructor tags each panel with a BrushType in list order and wires
 * its touch events. Both taps and the CurrentBrush setter go through the release handler, which
 * moves the accent highlight and stores the selection. ScrollToSelectedElement brings the selected
 * panel into view.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Fantasia.Brushes;

namespace FantasiaPhone {
	public partial class BrushSelectControl : UserControl {

		public event NotificationHandler SelectedBrushChanged;

		/// <summary>
		/// Setting a brush that has a panel selects it through the release handler, which raises
		/// the event. Setting one with no panel, such as NotSet, clears the highlight and raises
		/// the event here.
		/// </summary>
		public BrushType CurrentBrush {
			get { return _currentBrush; }
			set {
				if (_currentBrush == value)
					return;
				_currentBrush = value;
				bool found = false;
				foreach (StackPanel element in panelRoot.Children) {
					if ((BrushType)element.Tag == _currentBrush) {
						Element_MouseLeftButtonUp(element, null);
						found = true;
						return;
					}
				}
				if (!found && _lastPanel != null) {
					_lastPanel.Background = _transparent;
					_lastPanel = null;
				}
				if (SelectedBrushChanged != null) {
					SelectedBrushChanged.Invoke();
				}
			}
		}

		/// <summary>
		/// Panels map to brushes by position: the n-th child of panelRoot gets the n-th entry, so
		/// this order must match the layout.
		/// </summary>
		BrushType[] _orderedBrushList = new BrushType[]{
			BrushType.Sketch,
			BrushType.AdvancedFur,
			BrushType.BasicFurball,
			BrushType.Paint,
			BrushType.Eraser,
			BrushType.Dodge,
			BrushType.Burn,
			BrushType.Smudge,
			BrushType.Highlighter,
			BrushType.Light,
			BrushType.Hdr,
			BrushType.FairyLights,
			BrushType.Squares,
			BrushType.TwistedSquares,
			BrushType.DirtyPaint,
			BrushType.EyeColorEyeliner,
			BrushType.Makeup,
			BrushType.Tint,
			BrushType.OldPen,
		};

		public BrushSelectControl() {
			InitializeComponent();
			_fill = (Brush)Application.Current.Resources["PhoneAccentBrush"];
			int i = 0;
			// Each child must be a StackPanel, and there must be no more children than list
			// entries, or the cast or the index throws.
			foreach (StackPanel element in panelRoot.Children) {
				element.Tag = _orderedBrushList[i];
				i++;
				element.Background = _transparent;
				element.MouseLeftButtonUp += Element_MouseLeftButtonUp;
				element.ManipulationStarted += Element_ManipulationStarted;
				element.ManipulationDelta += Element_ManipulationDelta;
			}
		}
		void Element_ManipulationDelta(object sender, ManipulationDeltaEventArgs e) {
			_manipulationDeltaStarted = true;
		}

		/// <summary>
		/// A touch clears the flag and any movement sets it, so the release handler can tell a tap
		/// from a scroll drag.
		/// </summary>
		void Element_ManipulationStarted(object sender, ManipulationStartedEventArgs e) {
			_manipulationDeltaStarted = false;
		}

		void Element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			// A drag that moved after starting is a scroll, not a selection, so the release is
			// ignored; a call from the CurrentBrush setter is no release and always selects.
			if (e != null && _manipulationDeltaStarted)
				return;
			if (_lastPanel != null) {
				_lastPanel.Background = _transparent;
			}
			_lastPanel = (Panel)sender;
			_lastPanel.Background = _fill;
			_currentBrush = (BrushType)_lastPanel.Tag;
			if (SelectedBrushChanged != null) {
				SelectedBrushChanged.Invoke();
			}
		}
		Panel _lastPanel;
		Brush _fill;
		bool _manipulationDeltaStarted;
		Brush _transparent = new SolidColorBrush(Colors.Transparent);
		BrushType _currentBrush = BrushType.NotSet;
		public void ScrollToSelectedElement() {
			foreach (StackPanel element in panelRoot.Children) {
				if ((BrushType)element.Tag == _currentBrush) {
					// Any exception from the transform or the scroll leaves the offset as it was.
					try {
						scrollViewer.ScrollToVerticalOffset(GetVerticalOffset(element, scrollViewer));
					} catch {
						break;
					}
					break;
				}
			}
		}

		double GetVerticalOffset(FrameworkElement child, ScrollViewer scrollViewer) {
			GeneralTransform elementTransform = child.TransformToVisual(scrollViewer);
			Point point = elementTransform.Transform(new Point(child.Margin.Left, child.Margin.Top));
			Rect parentBounds = new Rect(point, child.RenderSize);
			// Check if the element is out of view from the bottom
			double verticalDelta = scrollViewer.VerticalOffset + (parentBounds.Bottom - scrollViewer.ViewportHeight);
			return (verticalDelta < 0) ? 0 : verticalDelta;
		}
	}
}
