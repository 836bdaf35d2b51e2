// Stand-in for the phone platform: System.Windows.Media.GeometryGroup (kept, never drawn).
using System.Windows.Markup;

namespace System.Windows.Media
{
	/// <summary>
	/// As a clip it holds every point, unlike the platform, which clips to its children.
	/// </summary>
	[ContentProperty("Children")]
	public sealed class GeometryGroup : Geometry
	{
		public static readonly DependencyProperty FillRuleProperty = DependencyProperty.Register("FillRule", typeof(FillRule), typeof(GeometryGroup), new PropertyMetadata(FillRule.EvenOdd));

		private GeometryCollection _children = new GeometryCollection();

		public FillRule FillRule
		{
			get { return (FillRule)GetValue(FillRuleProperty); }
			set { SetValue(FillRuleProperty, value); }
		}

		public GeometryCollection Children
		{
			get { return _children; }
			set { _children = value ?? new GeometryCollection(); }
		}

		internal override Rect LocalBounds
		{
			get
			{
				Rect bounds = Rect.Empty;
				foreach (Geometry child in _children)
				{
					bounds.Union(child.Bounds);
				}
				return bounds;
			}
		}
	}
}
