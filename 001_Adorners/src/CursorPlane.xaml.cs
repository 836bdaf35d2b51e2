/*
 * Shows either a drawn cursor element, moved by its own translate transform and for some kinds a
 * rotate transform, or a platform system cursor set on a chosen element. Show picks the active
 * element and transforms, and SetPos, SetAngle, SetSize and Zoom then act only on what Show
 * picked. They do nothing when Show picked no element or transform. Sizes are multiplied by the
 * zoom level, whose reciprocal is cached as a float for callers. SetSystemCursorElement has to be
 * called before the first Show.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Adorners {
    public partial class CursorPlane : UserControl, ICursor {
        FrameworkElement _currentCursor;
        RotateTransform _rotate;
        TranslateTransform _translate;
        CursorType _currentCursorType;
        /// <summary>
        /// Lets the first Show run even when its type equals the default value of
        /// _currentCursorType.
        /// </summary>
        bool _cursorSetOnce;
        FrameworkElement _systemCursorElement;

        // Zoom
        double _zoomLevel = 1.0;
        /// <summary>
        /// This public field is kept equal to 1 / _zoomLevel by the Zoom setter and is also
        /// returned by OneOverZoom.
        /// </summary>
        public float _oneOverZoomLevel = 1.0f;
        double _currentWidth = 1.0;
        double _currentHeight = 1.0;
        /// <summary>
        /// UpdateSize reuses this value; Thickness is a struct, so assigning it to Margin stores a
        /// copy.
        /// </summary>
        Thickness _sizeThickness = new Thickness ();

        public CursorPlane () {
            InitializeComponent ();
        }

        #region Public methods

        /// <summary>
        /// Set the element for which the system cursor will be 
        /// applied when visible
        /// </summary>
        public void SetSystemCursorElement (FrameworkElement element) {
            _systemCursorElement = element;
        }

        /// <summary>
        /// Show a cursor. The cursor with the given name is turned
        /// on and all other cursors are turned off
        /// </summary>
        public void Show (CursorType type) {
            if (_currentCursorType == type && _cursorSetOnce)
                return;

            _cursorSetOnce = true;
            if (_currentCursor != null)
                _currentCursor.Visibility = Visibility.Collapsed;

            // Clearing the transforms makes SetPos and SetAngle no-ops for system cursor types,
            // because those cases assign no transform below.
            _currentCursor = null;
            _translate = null;
            _rotate = null;


            _currentCursorType = type;

            // Set the system cursor
            var sysCursor = Cursors.None;
            switch (type) {
                case CursorType.None:
                case CursorType.Hidden:
                    sysCursor = Cursors.None;
                    break;

                case CursorType.Default:
                case CursorType.SystemArrow:
                    sysCursor = Cursors.Arrow;
                    break;

                case CursorType.SystemEraser:
                    sysCursor = Cursors.Eraser;
                    break;

                case CursorType.SystemHand:
                    sysCursor = Cursors.Hand;
                    break;

                case CursorType.SystemIBeam:
                    sysCursor = Cursors.IBeam;
                    break;

                case CursorType.SystemSizeNS:
                    sysCursor = Cursors.SizeNS;
                    break;

                case CursorType.SystemSizeWE:
                    sysCursor = Cursors.SizeWE;
                    break;

                case CursorType.SystemStylus:
                    sysCursor = Cursors.Stylus;
                    break;

                case CursorType.SystemWait:
                    sysCursor = Cursors.Wait;
                    break;

                // Drawn cursor types leave sysCursor at None, so the platform pointer is hidden
                // while the element is visible.
                case CursorType.Size:
                    _currentCursor = pathSize;
                    _translate = pathSizeTranslate;
                    _rotate = pathSizeRotate;
                    break;

                case CursorType.Rotate:
                    _currentCursor = pathRotate;
                    _translate = pathRotateTranslate;
                    _rotate = pathRotateRotate;
                    break;

                // Move, brush, selection-brush, crosshair and marker-select cursors get no rotate
                // transform, so SetAngle has no effect on them.
                case CursorType.Move:
                    _currentCursor = pathMove;
                    _translate = pathMoveTranslate;
                    break;

                case CursorType.Brush:
                case CursorType.MoldTool:
                    _currentCursor = paneBrush;
                    _translate = pathBrushTranslate;
                    break;

                case CursorType.SelectionBrush:
                    _currentCursor = paneSelectionBrush;
                    _translate = pathSelectionBrushTranslate;
                    break;

                case CursorType.Crosshair:
                    _currentCursor = pathCrosshair;
                    _translate = pathCrosshairTranslate;
                    break;

                case CursorType.MarkerSelect:
                    _currentCursor = paneMarkerSelect;
                    _translate = paneMarkerSelectTranslate;
                    break;

                default:
                    throw new ArgumentException("Unknown cursor type: " + type.ToString());
            }

            // Show does not call UpdateSize, so a newly shown element keeps its previous size
            // until SetSize or Zoom runs again.
            if (_currentCursor != null)
                _currentCursor.Visibility = Visibility.Visible;

            // A null reference occurs here if SetSystemCursorElement was never called.
            _systemCursorElement.Cursor = sysCursor;
        }

        /// <summary>
        /// Set the current cursor size (in image pixels)
        /// </summary>
        public void SetSize (double width, double height) {
            _currentWidth = width;
            _currentHeight = height;

            UpdateSize ();
        }

        /// <summary>
        /// Zoom level property
        /// </summary>
        public double Zoom {
            get {
                return _zoomLevel;
            }
            set {
                _zoomLevel = value;
                _oneOverZoomLevel = (float) (1.0 / _zoomLevel);
                // Example: a zoom of 4 stores 0.25. A zoom of 0 yields positive infinity rather
                // than an exception, because the division is done in double.
                UpdateSize ();
            }
        }

        /// <summary>
        /// Get size adjusted by zoom
        /// </summary>
        void UpdateSize () {
            // With a system cursor active nothing is resized, but the stored width and height are
            // kept for later calls.
            if (_currentCursor == null)
                return;

            // Example: a 10 by 6 cursor at zoom 2 becomes 20 by 12, and the margin becomes -10
            // left and -6 top. This shifts the element up and left by half its size.
            var width = _currentWidth * _zoomLevel;
            var height = _currentHeight * _zoomLevel;

            _currentCursor.Width = width;
            _currentCursor.Height = height;

            _sizeThickness.Left = -width / 2.0;
            _sizeThickness.Top = -height / 2.0;
            _currentCursor.Margin = _sizeThickness;
        }

        /// <summary>
        /// Set the current cursor position
        /// </summary>
        public void SetPos (double x, double y) {
            if (_translate == null)
                return;

            // x and y go into the active translate transform as given; they are not scaled by
            // zoom.
            _translate.X = x;
            _translate.Y = y;
        }

        /// <summary>
        /// Set the current cursor's angle
        /// </summary>
        public void SetAngle (double angleDegrees) {
            if (_rotate == null)
                return;

            // Only the Size and Rotate cursors have a rotate transform, so only they reach this
            // line.
            _rotate.Angle = angleDegrees;
        }

        /// <summary>
        /// Get zoom
        /// </summary>
        public float OneOverZoom {
            get {
                return _oneOverZoomLevel;
            }
        }

        #endregion
    }
}
