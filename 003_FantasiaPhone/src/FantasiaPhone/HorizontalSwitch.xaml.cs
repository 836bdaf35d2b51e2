/*
 * A two-option toggle built on a Grid, where a boolean state picks which option is active and a
 * rectangle's horizontal offset marks it. A tap flips the state and runs a storyboard that slides
 * the indicator. Setting State from code snaps the offset to 80 or 0 with no animation. Both paths
 * raise StateChanged after the state has changed. InitializeComponent, called from the
 * constructor, loads the XAML and fetches the named storyboards, transform and text blocks that
 * the setters and tap handler use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace FantasiaPhone {
	
	public class HorizontalSwitch:Grid {
		private bool _state;
		
		private string _title1;
		
		private string _title2;
		
		internal System.Windows.Media.Animation.Storyboard animToOption2;
		
		internal System.Windows.Media.Animation.Storyboard animToOption1;
		
		internal Rectangle rect1;
		
		internal TranslateTransform rect1Trans;
		
		internal TextBlock title1;
		
		internal TextBlock title2;
		
		private bool _contentLoaded;
		
		public event NotificationHandler StateChanged;
		
		public HorizontalSwitch() {
			this.InitializeComponent();
		}
		
		public bool State {
			get {
				return this._state;
			}
			set {
				// Assigning the current value returns here, so StateChanged is raised only on a
				// real change.
				if ((this._state == value)) {
					return;
				}
				this._state = value;
				// A programmatic set jumps the indicator straight to its end position (80 or 0)
				// without running either storyboard; both are stopped first, since a storyboard a
				// tap began holds its end value over the one set here.
				this.animToOption1.Stop();
				this.animToOption2.Stop();
				if (this._state) {
					this.rect1Trans.X = 80;
				}
				else {
					this.rect1Trans.X = 0;
				}
				if ((this.StateChanged != null)) {
					this.StateChanged();
				}
			}
		}
		
		public string Title1 {
			get {
				return this._title1;
			}
			set {
				this._title1 = value;
				this.title1.Text = value;
			}
		}
		
		public string Title2 {
			get {
				return this._title2;
			}
			set {
				this._title2 = value;
				this.title2.Text = value;
			}
		}
		
		private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			// A tap always moves to the other option: true goes to option 1 (false), false goes to
			// option 2 (true).
			if (this._state) {
				this.SelectOption1();
			}
			else {
				this.SelectOption2();
			}
		}
		
		private void SelectOption1() {
			// The field is written before the storyboard starts and the event fires, so handlers
			// reading State already see the new value; the opposite storyboard is stopped so it
			// cannot keep holding the indicator.
			this._state = false;
			this.animToOption1.Begin();
			this.animToOption2.Stop();
			if ((this.StateChanged != null)) {
				this.StateChanged();
			}
		}
		
		private void SelectOption2() {
			this._state = true;
			this.animToOption2.Begin();
			this.animToOption1.Stop();
			if ((this.StateChanged != null)) {
				this.StateChanged();
			}
		}
		
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public void InitializeComponent() {
			if (this._contentLoaded) {
				return;
			}
			this._contentLoaded = true;
			System.Windows.Application.LoadComponent(this, new System.Uri("/FantasiaPhone;component/HorizontalSwitch.xaml", System.UriKind.Relative));
			this.animToOption2 = ((System.Windows.Media.Animation.Storyboard)(this.FindName("animToOption2")));
			this.animToOption1 = ((System.Windows.Media.Animation.Storyboard)(this.FindName("animToOption1")));
			this.rect1 = ((System.Windows.Shapes.Rectangle)(this.FindName("rect1")));
			this.rect1Trans = ((System.Windows.Media.TranslateTransform)(this.FindName("rect1Trans")));
			this.title1 = ((System.Windows.Controls.TextBlock)(this.FindName("title1")));
			this.title2 = ((System.Windows.Controls.TextBlock)(this.FindName("title2")));
		}
	}
}
