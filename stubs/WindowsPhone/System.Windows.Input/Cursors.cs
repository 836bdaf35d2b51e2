// Stand-in for the phone platform: System.Windows.Input.Cursors.
namespace System.Windows.Input
{
	public static class Cursors
	{
		private static readonly Cursor s_arrow = new Cursor("Arrow");
		private static readonly Cursor s_eraser = new Cursor("Eraser");
		private static readonly Cursor s_hand = new Cursor("Hand");
		private static readonly Cursor s_iBeam = new Cursor("IBeam");
		private static readonly Cursor s_none = new Cursor("None");
		private static readonly Cursor s_sizeNS = new Cursor("SizeNS");
		private static readonly Cursor s_sizeWE = new Cursor("SizeWE");
		private static readonly Cursor s_stylus = new Cursor("Stylus");
		private static readonly Cursor s_wait = new Cursor("Wait");

		public static Cursor Arrow
		{
			get { return s_arrow; }
		}

		public static Cursor Eraser
		{
			get { return s_eraser; }
		}

		public static Cursor Hand
		{
			get { return s_hand; }
		}

		public static Cursor IBeam
		{
			get { return s_iBeam; }
		}

		public static Cursor None
		{
			get { return s_none; }
		}

		public static Cursor SizeNS
		{
			get { return s_sizeNS; }
		}

		public static Cursor SizeWE
		{
			get { return s_sizeWE; }
		}

		public static Cursor Stylus
		{
			get { return s_stylus; }
		}

		public static Cursor Wait
		{
			get { return s_wait; }
		}
	}
}
