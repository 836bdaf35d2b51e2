/*
 * Lets the user pick one crop shape from a row of toggle buttons and then confirm it. The
 * CropRegion property keeps the stored choice and the buttons' checked states in step. Its setter
 * unchecks the old shape's button, stores the new value, then checks the new button. The Checked
 * handlers go the other way: they write the field directly from button input. A button click calls
 * the RegionSelected delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Adorners;

namespace FantasiaPhone
{
    public partial class CropSelectControl : UserControl
    {
        public CropSelectControl()
        {
            InitializeComponent();
        }

        public void SetOrigSize( int width, int height )
        {
        }

        /// <summary>
        /// A plain delegate field rather than an event. It takes no arguments, so a handler reads
        /// the chosen shape from CropRegion.
        /// </summary>
        public NotificationHandler RegionSelected;
        /// <summary>
        /// Starts as FreeForm, the shape that maps to btnOriginal.
        /// </summary>
        private CropRegion _region = CropRegion.FreeForm;
        
        public CropRegion CropRegion
        {
            get 
            {
                return _region;
            }
            set
            {
                // Returning here on an equal value keeps the same button from being unchecked and
                // then checked again, which would re-fire its Checked handler.
                if( _region == value ) return;

                //uncheck the current choice
                switch( _region )
                {
                    // This first switch still sees the old value, so it clears the old button. The
                    // default case throws before _region changes, which leaves the field
                    // untouched.
                    case (CropRegion.Desktop4by3):
                        btnDesktop.IsChecked = false;
                        break;
                    case (CropRegion.Movie16by9):
                        btnMovie.IsChecked = false;
                        break;
                    case (CropRegion.FacebookCover851x315):
                        btnFacebookCover.IsChecked = false;
                        break;
                    case (CropRegion.FreeForm):
                        btnOriginal.IsChecked = false;
                        break;
                    case (CropRegion.Phone):
                        btnPhone.IsChecked = false;
                        break;
                    case (CropRegion.Square):
                        btnSquare.IsChecked = false;
                        break;
                    default:
                        throw new ArgumentException("Unknown crop value: " + _region.ToString());
                }


                // The assignment must sit between the two switches: the first works on the old
                // value, the second on the new one.
                _region = value;

                switch( _region )
                {
                    case (CropRegion.Desktop4by3):
                        btnDesktop.IsChecked = true;
                        break;
                    case (CropRegion.Movie16by9):
                        btnMovie.IsChecked = true;
                        break;
                    case (CropRegion.FacebookCover851x315):
                        btnFacebookCover.IsChecked = true;
                        break;
                    case (CropRegion.FreeForm):
                        btnOriginal.IsChecked = true;
                        break;
                    case (CropRegion.Phone):
                        btnPhone.IsChecked = true;
                        break;
                    case (CropRegion.Square):
                        btnSquare.IsChecked = true;
                        break;
                    default:
                        // Reaching this throw leaves _region already set to the new value, with
                        // the old button unchecked and no button checked.
                        throw new ArgumentException("Unknown crop value: " + _region.ToString());
                }
            }
        }


        #region events
        /// <summary>
        /// Each Checked handler writes _region directly, bypassing the setter, so this handler
        /// unchecks no other button.
        /// </summary>
        private void phone_Checked(object sender, RoutedEventArgs e)
        {
            _region = CropRegion.Phone;
        }

        private void orig_Checked(object sender, RoutedEventArgs e)
        {
            _region = CropRegion.FreeForm;
        }

        private void square_Checked(object sender, RoutedEventArgs e)
        {
            _region = CropRegion.Square;
        }

        private void desktop_Checked(object sender, RoutedEventArgs e)
        {
            _region = CropRegion.Desktop4by3;
        }

        private void movie_Checked(object sender, RoutedEventArgs e)
        {
            _region = CropRegion.Movie16by9;
        }

        private void fbCover_Checked(object sender, RoutedEventArgs e)
        {
            _region = CropRegion.FacebookCover851x315;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            RegionSelected();
        }
        #endregion
    }
}
