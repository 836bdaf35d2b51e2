/*
 * A XAML-loaded user control whose OK button handler invokes the ClickOK delegate when one is
 * assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FantasiaPhone {
	
	public class PartnerAppControl:UserControl {
		public NotificationHandler ClickOK;
		
		internal Grid LayoutRoot;
		
		private bool _contentLoaded;
		
		public PartnerAppControl() {
			this.InitializeComponent();
		}
		
		private void btnOK_Click(object sender, RoutedEventArgs e) {
			if ((this.ClickOK != null)) {
				this.ClickOK();
			}
		}
		
		[System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public void InitializeComponent() {
			if (this._contentLoaded) {
				return;
			}
			this._contentLoaded = true;
			System.Windows.Application.LoadComponent(this, new System.Uri("/FantasiaPhone;component/PartnerAppControl.xaml", System.UriKind.Relative));
			this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
		}
	}
}
