/*
 * Shows a long horizontal strip of symbols, using only enough text cells to fill the visible width
 * and refilling them as the scroll bar moves. SetItems sets the strip length and builds the cells,
 * and a size change rebuilds them for the new width. Pressing a cell shows a popup with its
 * symbol, and releasing raises SymbolPressed unless the strip scrolled in between.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

namespace FantasiaPhone
{
    public partial class SymbolMap : UserControl
    {
        public delegate void SymbolPressedHandler(string text);

        #region Events

        public event SymbolPressedHandler SymbolPressed;

        #endregion

        /* Fields */

        private const int FontSizeInit = 50;
        private const int HalfMargin = 6;
        /// <summary>
        /// Cell width: each TextBlock is 50 + 2 * 6 = 62 wide plus 6 margin each side, giving 74,
        /// so position-to-index math matches the layout.
        /// </summary>
        private const int ItemWidth = 74;

        private List<TextBlock> _items = new List<TextBlock>();
        private Style _charButtonStyle;
        private int _virtualWidth;
        private int _firstItemIndex;
        private List<string> _virtualItems;
        private int _itemsPerPage;
        private double _offset;
        private Thickness _tempMargin = new Thickness(0);
        /// <summary>
        /// Cleared on press and set by any scroll, so a drag-to-scroll is not taken as a symbol
        /// pick.
        /// </summary>
        private bool _scrolledWhileMouseDown;

        public SymbolMap()
		{
			// Required to initialize variables
			InitializeComponent();

            _charButtonStyle = (Style)Resources["CharButton"];

            SizeChanged += new SizeChangedEventHandler(SymbolMap_SizeChanged);
		}

        /* Public method */

        public void SetItems(List<string> items)
        {
            _virtualItems = items;
            // One cell per symbol; 100 symbols give a strip of 7400.
            _virtualWidth = _virtualItems.Count * ItemWidth;
            totalRect.Width = _virtualWidth;
            RecreateControls();
        }

        private void RecreateControls()
        {
            popupText.FontSize = FontSizeInit;

            textPanel.Children.Clear();
            _items.Clear();
            // Two spare cells cover partly visible cells at both edges: a width of 480 gives 480 /
            // 74 + 2 = 8 cells.
            _itemsPerPage = (int)ActualWidth / ItemWidth + 2;
            // The scroll range ends with the last cell shown: 7400 - 480 = 6920 for 100 symbols.
            scrollBar.Maximum = _virtualWidth - ActualWidth;

            Thickness margin = new Thickness(HalfMargin, 0, HalfMargin, 0);
            for (int i = 0; i < _itemsPerPage; i++)
            {
                //get next item
                TextBlock text = new TextBlock()
                {
                    FontSize = FontSizeInit, 
                    Margin = margin, 
                    Width = FontSizeInit + 2*HalfMargin
                };

                //save it and add to the items panel
                _items.Add(text);
                textPanel.Children.Add(text);
            }
            // Forcing the refill fills new cells even when the first visible index has not
            // changed.
            UpdateControls(true);
        }

        void SymbolMap_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RecreateControls();
        }

        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Set before the null check, so any scroll cancels a pending pick.
            _scrolledWhileMouseDown = true;
            if (_virtualItems == null)
                return;

            _offset = e.NewValue;
            if (popup.Visibility != Visibility.Collapsed)
                popup.Visibility = Visibility.Collapsed;

            UpdateControls(false);
        }

        //update displayed images and text
        private void UpdateControls(bool forceDataUpdate)
        {
            if (_virtualItems == null)
                return;

            // Offset 200 gives first index 200 / 74 = 2.
            int newFirstItemIndex = (int)_offset / ItemWidth;
            if ((newFirstItemIndex != _firstItemIndex) || (forceDataUpdate))
            {
                _firstItemIndex = newFirstItemIndex;

                for (int i = 0; i < _itemsPerPage; i++)
                {
                    // Cells past the last symbol are blanked instead of indexing beyond the list.
                    if (i + _firstItemIndex >= _virtualItems.Count)
                    {
                        _items[i].Text = string.Empty;
                    }
                    else
                    {
                        _items[i].Text = _virtualItems[i + _firstItemIndex];
                    }
                }
            }

            // Shifts the cells by the part of the first cell scrolled out: offset 200 gives 2 * 74
            // - 200 = -52, always between -74 and 0.
            translate.X = _firstItemIndex * ItemWidth - _offset;
            _tempMargin.Right = translate.X;
            textPanel.Margin = _tempMargin;
        }

        private void totalRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _scrolledWhileMouseDown = false;

            // Position is measured on the shown part of the strip, so the scroll offset is added
            // before dividing by the cell width.
            int itemIndex = (int)(e.GetPosition(totalRect).X + _offset) / ItemWidth;
            popupText.Text = _virtualItems[itemIndex];
            // The popup is placed where the pressed cell is shown: a press at x 100 with offset
            // 200 gives index 4 and left 4 * 74 - 200 = 96.
            Canvas.SetLeft(popup, itemIndex * ItemWidth - _offset);
            popup.Visibility = Visibility.Visible;

            // Capturing the pointer makes sure the matching button-up arrives to hide the popup.
            viewer.CaptureMouse();
        }

        private void totalRect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            popup.Visibility = Visibility.Collapsed;

            viewer.ReleaseMouseCapture();

            //if popup text was selected and user has not scrolled the symbol map while popup has been
            //showed we claim the popup text as selected string
            if (!_scrolledWhileMouseDown)
                if (SymbolPressed != null)
                    SymbolPressed(popupText.Text);
        }
    }
}
