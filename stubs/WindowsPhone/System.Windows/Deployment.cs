// Stand-in for the phone platform: System.Windows.Deployment, here only for Deployment.Current.Dispatcher.
namespace System.Windows
{
	public sealed class Deployment : DependencyObject
	{
		private static readonly Deployment s_current = new Deployment();

		private Deployment()
		{
		}

		public static Deployment Current
		{
			get { return s_current; }
		}
	}
}
