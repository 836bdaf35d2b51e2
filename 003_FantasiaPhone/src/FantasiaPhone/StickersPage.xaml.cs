using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;

namespace FantasiaPhone
{
    /// <summary>
    /// Places a sticker over the picture in a sticker adorner (move, size, rotate, flip, delete);
    /// Save draws it into the picture as one undo step, Back leaves the picture as it was.
    /// </summary>
    public partial class StickersPage : PhoneApplicationPage
    {
        private const int StickerCount = 8;
        private const double StickerSize = 160;

        private double _scale = 1;
        private bool _flipped;

        public StickersPage()
        {
            InitializeComponent();

            for (int i = 1; i <= StickerCount; i++)
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = new Image { Width = 80, Height = 80, Stretch = Stretch.Fill, Source = new BitmapImage(new Uri("/Images/Stickers/sticker" + i + ".jpg", UriKind.Relative)) };
                listStickers.Items.Add(item);
            }

            adorner.Updated += UpdateSticker;
            adorner.FlipHorizontal += adorner_FlipHorizontal;
            adorner.Delete += adorner_Delete;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            _scale = ObjectPage.ShowPicture(imgPicture, panelPicture);
        }

        private void listStickers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listStickers.SelectedItem == null)
                return;

            imgSticker.Source = ((Image)((ListBoxItem)listStickers.SelectedItem).Content).Source;
            if (imgSticker.Visibility == Visibility.Collapsed)
            {
                _flipped = false;
                adorner.Width = StickerSize;
                adorner.Height = StickerSize;
                adorner.X = (panelPicture.Width - StickerSize) / 2;
                adorner.Y = (panelPicture.Height - StickerSize) / 2;
                adorner.Angle = 0;
                imgSticker.Visibility = Visibility.Visible;
                adorner.Visibility = Visibility.Visible;
            }
            UpdateSticker();
        }

        private void UpdateSticker()
        {
            imgSticker.Width = adorner.Width;
            imgSticker.Height = adorner.Height;
            transSticker.CenterX = adorner.Width / 2;
            transSticker.CenterY = adorner.Height / 2;
            transSticker.ScaleX = _flipped ? -1 : 1;
            transSticker.Rotation = adorner.Angle;
            transSticker.TranslateX = adorner.X;
            transSticker.TranslateY = adorner.Y;
        }

        private void adorner_FlipHorizontal()
        {
            _flipped = !_flipped;
            UpdateSticker();
        }

        private void adorner_Delete()
        {
            imgSticker.Visibility = Visibility.Collapsed;
            adorner.Visibility = Visibility.Collapsed;
            listStickers.SelectedItem = null;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (imgSticker.Visibility == Visibility.Visible)
            {
                Globals.MainImage.RenderControl(imgSticker, "Sticker", ObjectPage.ToPicture(transSticker, imgPicture, _scale));
            }
            NavigationService.GoBack();
        }
    }
}
