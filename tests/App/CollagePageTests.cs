using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using FantasiaPhone;
using Microsoft.Phone;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using Dispatcher = System.Windows.Threading.Dispatcher;
using Program = PhoneHost.Program;

namespace Tests.App
{
	/// <summary>
	/// CollagePage: photos put into a frame's slots and the frame applied to the picture.
	/// </summary>
	public class CollagePageTests : AppSession
	{
		private readonly string[] _pictures = new string[3];

		// Red; green; left half blue, right half yellow.
		public CollagePageTests()
			: base(100, 100, (x, y) => (220, 20, 20))
		{
			_pictures[0] = _picture;
			for (int i = 1; i < 3; i++)
			{
				_pictures[i] = Path.Combine(Path.GetTempPath(), "collage-test-" + i + "-" + Guid.NewGuid().ToString("N") + ".jpg");
				Pictures.WriteJpeg(_pictures[i], 100, 100, i == 1 ? (x, y) => (20, 200, 20) : (x, y) => x < 50 ? (20, 20, 220) : (220, 220, 20));
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			File.Delete(_pictures[1]);
			File.Delete(_pictures[2]);
		}

		private static int At(int x, int y)
		{
			return Globals.MainImage.CommitSurface.Pixels[y * Globals.MainImage.Width + x];
		}

		[Fact]
		public void FillFrame3VerticalMoveOneSaveAndUndo()
		{
			int[] before = Globals.MainImage.CommitSurface.CloneData();
			Tap("barEffects/rootPanel");
			Tap("btnCollage");
			Assert.IsType<CollagePage>(Page);
			Tap("panelFrames/1");

			// The frame is 720 x 960 on a 622 high view: each slot shows 207 high, one under the other.
			for (int slot = 0; slot < 3; slot++)
			{
				Tap("panelViewSelection/" + slot, 240, 100 + 207 * slot);
				Tap("btnChoose");
				PhoneHostSettings.PictureFile = _pictures[slot];
				Tap("commandBarGetPhoto/0/0");
			}
			// The two-colour photo fills its slot with its halves meeting at x 360; moved right by 50 on the screen.
			Painting.Drag(Program.Find("panelViewSelection/2"), new Point(240, 514), new Point(290, 514));

			Back();
			Back();
			Tap("btnSave");
			Assert.IsType<EffectSelectPage>(Page);
			Assert.Equal((720, 960), (Globals.MainImage.Width, Globals.MainImage.Height));
			// Each photo stays inside its slot: the next slot's photo, larger than its slot, does not cover the one above.
			Assert.Equal(Color.FromArgb(255, 220, 20, 20), Painting.Near(At(360, 300)));
			Assert.Equal(Color.FromArgb(255, 20, 200, 20), Painting.Near(At(100, 600)));
			Assert.Equal(Color.FromArgb(255, 20, 20, 220), Painting.Near(At(400, 800)));
			Assert.Equal(Color.FromArgb(255, 220, 220, 20), Painting.Near(At(480, 800)));

			Back();
			Tap("barUndo/rootPanel");
			Assert.Equal(before, Globals.MainImage.CommitSurface.Pixels);
		}

		[Fact]
		public void EachCodeFrameSelectsTheTappedSlotOnlyAndOpensAgainAfterDiscard()
		{
			Tap("barEffects/rootPanel");
			Tap("btnCollage");
			var page = (CollagePage)Page;
			foreach (var frame in new[] { (1, typeof(Frame3Vertical)), (2, typeof(FrameVersus)), (3, typeof(FrameBeforeAfter)) })
			{
				// Twice: after Discard the same frame opens again.
				for (int time = 0; time < 2; time++)
				{
					Tap("panelFrames/" + frame.Item1);
					Assert.IsType(frame.Item2, ((ContentControl)page.FindName("ctlFrame")).Content);
					var paths = ((Panel)page.FindName("panelViewSelection")).Children;
					for (int slot = 0; slot < paths.Count; slot++)
					{
						Rect bounds = ((System.Windows.Shapes.Path)paths[slot]).Data.Bounds;
						Tap("panelViewSelection/" + slot, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
						for (int other = 0; other < paths.Count; other++)
						{
							Assert.True(other == slot ? paths[other].Opacity > 0 : paths[other].Opacity == 0, frame.Item2.Name + " slot " + slot);
						}
					}

					PhoneInput.Back();
					PhoneInput.Back();
					Pump();
					Tap("btnDiscard");
					Assert.Equal(Visibility.Collapsed, ((UIElement)page.FindName("panelView")).Visibility);
				}
			}
		}

		[Fact]
		public void PinchZoomsTheSlotPhotoAboutTheFingers()
		{
			Tap("barEffects/rootPanel");
			Tap("btnCollage");
			Tap("panelFrames/1");
			Tap("panelViewSelection/1", 240, 311);
			Tap("btnChoose");
			Tap("commandBarGetPhoto/0/0");
			var photo = (Image)((Panel)((Panel)Program.Find("panelView")).Children[1]).Children[0];
			double width = photo.Width;

			// Fingers spread three times wider about the middle of the slot, where the photo's middle is.
			var path = Program.Find("panelViewSelection/1");
			for (int step = 0; step <= 10; step++)
			{
				GestureInput.Pinch(path, new Point(200 - 8 * step, 311), new Point(280 + 8 * step, 311));
				Dispatcher.Pump(TimeSpan.FromMilliseconds(33));
			}
			GestureInput.PinchComplete();
			Pump();

			var transform = (CompositeTransform)photo.RenderTransform;
			Assert.InRange(photo.Width / width, 2.9, 3.1);
			Assert.InRange(transform.TranslateX + photo.Width / 2, 238, 242);
			Assert.InRange(transform.TranslateY + photo.Height / 2, 309, 313);
		}
	}
}
