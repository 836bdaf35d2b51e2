// Stand-in for the phone platform: System.Windows.Media.TransformGroup, its children applied in order.
using System.Windows.Markup;

namespace System.Windows.Media
{
	/// <summary>
	/// Value is internal here, while the platform's TransformGroup exposes it publicly.
	/// </summary>
	[ContentProperty("Children")]
	public sealed class TransformGroup : Transform
	{
		private TransformCollection _children = new TransformCollection();

		public TransformCollection Children
		{
			get { return _children; }
			set { _children = value ?? new TransformCollection(); }
		}

		internal override Matrix Value
		{
			get
			{
				Matrix result = Matrix.Identity;
				foreach (Transform child in _children)
				{
					result = Matrix.Multiply(result, child.Value);
				}
				return result;
			}
		}
	}
}
