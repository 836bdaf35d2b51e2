/*
 * Grid that hosts AppBarItem children and slides between expanded and collapsed states using two
 * storyboards. Tapping the root grid toggles the state, while Collapse only acts when the bar is
 * expanded. SetItems replaces the children and gives each item this bar as its parent, and items
 * report a checked radio button back through RadioButtonChecked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FantasiaPhone
{
    public partial class CustomAppBar : Grid
    {
        private bool _isVisible = true, _isExpanded = false;
        private List<AppBarItem> _items;
        private const int ChildWidth = 48;
        private const int ChildMargin = 10;
        private const int TotalWidth = 480;

        public CustomAppBar()
        {
            InitializeComponent();
            // Points the inner animations at this grid.
            Storyboard.SetTarget(insideAnimAppear, this);
            Storyboard.SetTarget(insideAnimDisappear,this);
        }

        internal void Collapse()
        {
            if (_isExpanded)
            {
                _isExpanded = false;
                // The opposite animation jumps to its end before the new one starts, so the two
                // never run at the same time.
                animAppear.SkipToFill();
                animDisappear.Begin();
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Setting the same value again leaves Visibility untouched.
                if (_isVisible == value)
                {
                    return;
                }
                _isVisible = value;

                Visibility = _isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Replaces all existing children; the same list is later scanned by RadioButtonChecked.
        /// </summary>
        public void SetItems(List<AppBarItem> items)
        {
            _items = items;
            UIElementCollection children = panelChildren.Children;
            children.Clear();
            foreach (AppBarItem item in items)
            {
                item.SetParentControl(this);
                children.Add(item);
            }
        }

        /// <summary>
        /// Unchecks every other radio-type item, leaving the given button the only checked radio;
        /// other item types keep their state.
        /// </summary>
        internal void RadioButtonChecked(AppBarItem button)
        {
            foreach (AppBarItem item in _items)
            {
                if (item != button && item.ItemType == AppBarItemType.RadioButton)
                {
                    item.IsChecked = false;
                }
            }
        }

        private void rootGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isExpanded = !_isExpanded;
            if (_isExpanded)
            {
                animDisappear.SkipToFill();
                animAppear.Begin();
            }
            else
            {
                animAppear.SkipToFill();
                animDisappear.Begin();
            }
        }

        private void animDisappear_Completed(object sender, EventArgs e)
        {
        }

        private void animAppear_Completed(object sender, EventArgs e)
        {
        }
    }
}
