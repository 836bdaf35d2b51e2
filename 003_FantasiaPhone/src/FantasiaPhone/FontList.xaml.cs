/*
 * A font picker list that is filled gradually, adding one entry per rendered frame from a table of
 * display-name and font-source pairs. The constructor subscribes to CompositionTarget.Rendering.
 * Each callback appends one ListBoxItem whose TextBlock is drawn in its own font, and the handler
 * unsubscribes once every pair is added or when the control unloads. The hookedUpRendering flag
 * stops it unsubscribing twice. Selection changes in the inner list are passed on through
 * SelectionChanged. GetSelectedFontFamily and SelectFont read each item's TextBlock.FontFamily, so
 * they see only the fonts added so far.
 */
namespace FantasiaPhone
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// This is intended as a combo box, but raw events are better when going into 3rd party land.
	/// So I don't use a combobox at all.
	/// Consider this a list, and a list only.
	/// </summary>
	public partial class FontList : UserControl
	{
		// Raised on foreground thread. Consider invoking on background thread.
		public event SelectionChangedEventHandler SelectionChanged;

		/// <summary>
		/// The array holds pairs: each even index has the display text and the next index has the
		/// FontFamily source. Sources written as a file path, then "#", then a family name load
		/// bundled font files, while bare names refer to system families. There are 40 pairs in 80
		/// strings, and the length must stay even.
		/// </summary>
		string[] _fontNames = new string[] {
			"Angelina", ".\\Fonts\\angelina.TTF#Angelina",
			"BlackChancery", ".\\Fonts\\BLKCHCRY.TTF#BlackChancery",
			"Daniel", ".\\Fonts\\daniel.ttf#Daniel",
			"Stargazer", ".\\Fonts\\Evernight-Stargazer.ttf#Evernight-Stargazer",
			"Evernight", ".\\Fonts\\evernight.ttf#Evernight",
			"Gabee", ".\\Fonts\\gabiie_s_handwritting.ttf#gabiies handwritting",
			"Graffonti", ".\\Fonts\\graffonti.3d.drop.ttf#graffonti.3d.drop",
			"Soul Mission", ".\\Fonts\\SoulMission.ttf#SoulMission",
			"Skinny", ".\\Fonts\\Skinny.ttf#Skinny",
			"Fairy Dust", ".\\Fonts\\FairyDustB.ttf#FairyDustB",
			"Journal", ".\\Fonts\\journal.ttf#Journal",
			"Karate", ".\\Fonts\\Karate.ttf#Karate",
			"Komika Boo", ".\\Fonts\\KOMIKAB_.TTF#Komika Boo",
			"Komika Glaze", ".\\Fonts\\KOMIKAGL.TTF#Komika Glaze",
			"Parchment", ".\\Fonts\\KOMIKAP_.TTF#Komika Parch",
			"Sketch", ".\\Fonts\\KOMIKSKT.TTF#Komika Sketch",
			"Skirt Girl", ".\\Fonts\\SkirtGirl.TTF#Skirt Girl",
			"Special Type", ".\\Fonts\\Special Type.TTF#Special Type",
			"Tribal", ".\\Fonts\\TRIBAL__.TTF#Tribal",
			"Tribal Two", ".\\Fonts\\TRIBTWO_.TTF#Tribal Two",
			"TR2N", ".\\Fonts\\Tr2n.TTF#TR2N",
			"Windsong", ".\\Fonts\\Windsong.TTF#Windsong",
			"Quicksand Book", ".\\Fonts\\Quicksand_Book.TTF#Quicksand Book",
			"Quicksand Dash", ".\\Fonts\\Quicksand_Dash.TTF#Quicksand Dash",
			"Arabolical", ".\\Fonts\\ARABOLIC.TTF#Arabolical",
			"Artbrush", ".\\Fonts\\Artbrush.ttf#ArtBrush",

			"Calibri", "Calibri",
			"Comic", "Comic Sans MS",
			"Courier", "Courier New",
			"Georgia", "Georgia",
			"Lucida", "Lucida Sans Unicode",
			"Portable", "Portable User Interface",
			"Segoe WP", "Segoe WP",
			"Segoe WP Light", "Segoe WP Light",
			"Tahoma", "Tahoma",
			"Times", "Times New Roman",
			"Trebuchet", "Trebuchet MS",
			"Verdana", "Verdana",
			"Webdings", "Webdings",
			"Wingdings", "Wingdings"
		};

		/// <summary>
		/// This counts the pairs added so far and is also the index of the next pair; it runs from
		/// 0 to 40.
		/// </summary>
		int _fontsAdded;
		bool hookedUpRendering;

		Thickness _margin= new Thickness(12,0,12,0);

		public FontList()
		{
			InitializeComponent();
			list.SelectionChanged+= list_SelectionChanged;
			hookedUpRendering = true;
			CompositionTarget.Rendering += CompositionTarget_Rendering;
			Unloaded += FontList_Unloaded;
		}

		void CompositionTarget_Rendering(object sender, EventArgs e)
		{
			// 80 >> 1 gives 40, so the frame after Wingdings, the 40th item, is added does the
			// unsubscribe.
			if (_fontsAdded >= _fontNames.Length >> 1)
			{
				if (hookedUpRendering)
				{
					hookedUpRendering= false;
					CompositionTarget.Rendering -= CompositionTarget_Rendering;
				}
				return;
			}
			// For example, when _fontsAdded is 2 this reads indices 4 and 5, "Daniel" and its file
			// source.
			string text = _fontNames[_fontsAdded * 2];
			string name = _fontNames[_fontsAdded * 2 + 1];
			_fontsAdded++;

			ListBoxItem item = new ListBoxItem();
			item.Content = new TextBlock
			{
				Margin= _margin,
				VerticalAlignment= VerticalAlignment.Center,
				Text = text,
				FontFamily = new FontFamily(name)
			};

			list.Items.Add(item);
		}

		void FontList_Unloaded(object sender, RoutedEventArgs e)
		{
			// If the control unloads partway, loading stops for good, because only the constructor
			// subscribes and the list keeps just the items added so far.
			if (hookedUpRendering)
			{
				hookedUpRendering= false;
				CompositionTarget.Rendering -= CompositionTarget_Rendering;
			}
		}

		void list_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(sender, e);
		}

		public System.Windows.Media.FontFamily GetSelectedFontFamily()
		{
			// This needs a selection: with none, the cast gives null and reading Content throws.
			return ((TextBlock)((ListBoxItem)list.SelectedItem).Content).FontFamily;
		}

		public void SelectFont(string fontName)
		{
			int index= 0;
			foreach(ListBoxItem item in list.Items)
			{
				TextBlock tb= (TextBlock)item.Content;
				// Matching is on the font source string, such as "Georgia" or the full file path
				// form, not the display text. If nothing matches, or the font is not yet added,
				// the selection stays as it was.
				if (tb.FontFamily.Source == fontName)
				{
					list.SelectedIndex = index;
					break;
				}
				index++;
			}
		}
	}
}
