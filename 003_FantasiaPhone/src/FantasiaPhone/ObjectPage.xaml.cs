using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;

namespace FantasiaPhone
{
    /// <summary>
    /// Places a text over the picture in a text adorner: a tap on it types its text, Edit opens its
    /// font, symbols and colour, Orient turns it a quarter, Delete removes it. Save draws it into
    /// the picture as one undo step, Back leaves the picture as it was.
    /// </summary>
    public partial class ObjectPage : PhoneApplicationPage
    {
        private const string Symbols = "☺☻♥♦♣♠★☆♪♫☼☀☁☂✓✗✿❀☮☯∞©®™€£¥";

        private double _scale = 1;

        public ObjectPage()
        {
            InitializeComponent();

            List<string> symbols = new List<string>();
            foreach (char symbol in Symbols)
            {
                symbols.Add(symbol.ToString());
            }
            symbolMap.SetItems(symbols);
            symbolMap.SymbolPressed += symbolMap_SymbolPressed;
            fontList.SelectionChanged += fontList_SelectionChanged;
            colorPicker.ColorSelected += colorPicker_ColorSelected;
            colorPicker.Color = Globals.CurrentColor.Color;

            adorner.CanOrient = true;
            adorner.Updated += UpdateText;
            adorner.Edit += adorner_Edit;
            adorner.EditText += adorner_EditText;
            adorner.Orient += adorner_Orient;
            adorner.Delete += adorner_Delete;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            _scale = ShowPicture(imgPicture, panelPicture);
        }

        /// <summary>
        /// Shows the picture fitted into the panel; returns its scale on screen.
        /// </summary>
        internal static double ShowPicture(Image picture, Canvas panel)
        {
            WriteableBitmap bitmap = Globals.MainImage.CommitSurface.Bitmap;
            double scale = Math.Min(panel.Width / bitmap.PixelWidth, panel.Height / bitmap.PixelHeight);
            picture.Source = bitmap;
            picture.Width = bitmap.PixelWidth * scale;
            picture.Height = bitmap.PixelHeight * scale;
            Canvas.SetLeft(picture, (panel.Width - picture.Width) / 2);
            Canvas.SetTop(picture, (panel.Height - picture.Height) / 2);
            return scale;
        }

        /// <summary>
        /// An object's placement on screen followed by the way from the screen into the picture.
        /// </summary>
        internal static Transform ToPicture(CompositeTransform placement, Image picture, double scale)
        {
            TransformGroup transform = new TransformGroup();
            transform.Children.Add(new CompositeTransform
            {
                CenterX = placement.CenterX,
                CenterY = placement.CenterY,
                ScaleX = placement.ScaleX,
                Rotation = placement.Rotation,
                TranslateX = placement.TranslateX - Canvas.GetLeft(picture),
                TranslateY = placement.TranslateY - Canvas.GetTop(picture)
            });
            transform.Children.Add(new ScaleTransform { ScaleX = 1 / scale, ScaleY = 1 / scale });
            return transform;
        }

        private void btnAddText_Click(object sender, RoutedEventArgs e)
        {
            adorner.Width = 320;
            adorner.Height = 80;
            adorner.X = (panelPicture.Width - adorner.Width) / 2;
            adorner.Y = (panelPicture.Height - adorner.Height) / 2;
            adorner.Angle = 0;
            textInput.Text = string.Empty;
            textObject.Visibility = Visibility.Visible;
            adorner.Visibility = Visibility.Visible;
            UpdateText();
            textInput.Focus();
        }

        private void UpdateText()
        {
            textObject.Width = adorner.Width;
            textObject.Height = adorner.Height;
            textObject.FontSize = Math.Max(1, adorner.Height);
            transText.CenterX = adorner.Width / 2;
            transText.CenterY = adorner.Height / 2;
            transText.Rotation = adorner.Angle;
            transText.TranslateX = adorner.X;
            transText.TranslateY = adorner.Y;
        }

        private void textInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            textObject.Text = textInput.Text;
        }

        private void symbolMap_SymbolPressed(string text)
        {
            textInput.Text += text;
        }

        private void fontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            textObject.FontFamily = fontList.GetSelectedFontFamily();
        }

        private void colorPicker_ColorSelected(UIElement sender, Color color)
        {
            textObject.Foreground = new SolidColorBrush(color);
        }

        private void adorner_EditText()
        {
            textInput.Focus();
        }

        private void adorner_Edit()
        {
            panelEdit.Visibility = panelEdit.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void adorner_Orient()
        {
            adorner.Angle = (adorner.Angle + 90) % 360;
            UpdateText();
        }

        private void adorner_Delete()
        {
            textObject.Visibility = Visibility.Collapsed;
            adorner.Visibility = Visibility.Collapsed;
            panelEdit.Visibility = Visibility.Collapsed;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (textObject.Visibility == Visibility.Visible)
            {
                Globals.MainImage.RenderControl(textObject, "Text", ToPicture(transText, imgPicture, _scale));
            }
            NavigationService.GoBack();
        }
    }
}
