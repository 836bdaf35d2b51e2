namespace Adorners.Frames {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    
    public class AnimatedRectangleFrame : Grid, IAdornerFrame {
        
        /// <summary>
        /// Storyboard looked up by name from the loaded markup; Attached starts it and Detached
        /// stops it, so the dash animation runs only while the frame is attached.
        /// </summary>
        internal Storyboard animDashes;
        
        internal Rectangle rectAdornerFrame;
        
        internal Rectangle rectAdornerFrame1;
        
        private bool _contentLoaded;
        
        public AnimatedRectangleFrame() {
            // Loads the markup and fills the named fields; before this runs, animDashes is null
            // and Attached would fail.
            this.InitializeComponent();
        }
        
        public void SizeChanged(double newWidth, double newHeight) {
        }
        
        public void Attached() {
            this.animDashes.Begin();
        }
        
        public void Detached() {
            this.animDashes.Stop();
        }
        
        public void SetZoom(double newZoomLevel) {
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/Adorners;component/Frames/AnimatedRectangleFrame.xaml", System.UriKind.Relative));
            this.animDashes = ((Storyboard)(this.FindName("animDashes")));
            this.rectAdornerFrame = ((Rectangle)(this.FindName("rectAdornerFrame")));
            this.rectAdornerFrame1 = ((Rectangle)(this.FindName("rectAdornerFrame1")));
        }
    }
}
