// Stand-in for the phone platform: Microsoft.Phone.Controls.PerformanceProgressBar (toolkit); nothing is drawn, IsLoading is kept.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
	public class PerformanceProgressBar : Control
	{
		public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(PerformanceProgressBar), new PropertyMetadata(false));

		/// <summary>
		/// True while the dots would run.
		/// </summary>
		public bool IsLoading
		{
			get { return (bool)GetValue(IsLoadingProperty); }
			set { SetValue(IsLoadingProperty, value); }
		}
	}
}
