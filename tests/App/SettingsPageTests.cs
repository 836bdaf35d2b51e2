using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FantasiaPhone;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using Xunit;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// SettingsPage, HelpPage, SearchPage and OverlayPage, reached as a user reaches them.
	/// </summary>
	public class SettingsPageTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "settings-test-" + Guid.NewGuid().ToString("N"));

		public SettingsPageTests()
		{
			Directory.CreateDirectory(_folder);
			new FantasiaPhone.App();
			PhoneLifetime.Launch();
			Pump();
		}

		public void Dispose()
		{
			PhoneLifetime.RootFrame.Navigate(Globals.HelpPageUri);
			Pump();
			Directory.Delete(_folder, true);
		}

		private static void Pump()
		{
			for (int i = 0; i < 10; i++)
			{
				Dispatcher.Pump(TimeSpan.FromMilliseconds(100));
			}
		}

		private static object Page
		{
			get { return PhoneLifetime.RootFrame.Content; }
		}

		private static void Tap(string path)
		{
			PhoneInput.Tap(Program.Find(path), new Point(1, 1));
			Pump();
		}

		private static void Back()
		{
			PhoneInput.Back();
			Pump();
		}

		/// <summary>
		/// The element of that name among the template parts and children of the element.
		/// </summary>
		private static FrameworkElement Part(UIElement element, string name)
		{
			return element is FrameworkElement named && named.Name == name ? named : element.LogicalChildren.Select(c => Part(c, name)).FirstOrDefault(p => p != null);
		}

		[Fact]
		public void HelpShowsItsBubbleSearchAndOverlayOpenAndBackReturns()
		{
			Tap("barFile/rootPanel");
			Tap("btnHelp");
			var help = (ChatHelpControl)Program.Find("chatHelp");
			var title = (TextBlock)Part(help, "textTitle");
			Assert.Equal(help.Title, title.Text);
			Assert.Equal(1, Part(help, "bubbleRoot").Opacity);
			string first = help.Title;
			Tap("chatHelp");
			Assert.NotEqual(first, title.Text);
			Tap("chatHelp");
			Tap("chatHelp");
			Assert.IsType<MainPage>(Page);

			Tap("barEffects/rootPanel");
			Tap("btnOverlay");
			Assert.IsType<OverlayPage>(Page);
			Back();
			Assert.IsType<EffectSelectPage>(Page);
			Back();
			Assert.IsType<MainPage>(Page);
		}

		[Fact]
		public void TheAbstractTilePinnedTwiceIsOneTileAndStartsTheMainPage()
		{
			Tap("barFile/rootPanel");
			Tap("btnSettings");
			Tap("btnPinAbstractTile");
			Tap("btnPinAbstractTile");
			ShellTile tile = ShellTile.ActiveTiles.Single(t => t.NavigationUri.OriginalString.Contains("FanIconId"));

			PhoneLifetime.Launch(tile.NavigationUri);
			Pump();
			Assert.Equal("Abstract", ((MainPage)Page).NavigationContext.QueryString["FanIconId"]);
			tile.Delete();
		}
	}
}
