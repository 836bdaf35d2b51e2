// Stand-in for the phone platform: System.Windows.Media.Animation.RepeatBehavior (a count, a time span or Forever).
namespace System.Windows.Media.Animation
{
	/// <summary>
	/// Unlike the platform struct, this one exposes no Count, Duration, HasCount or HasDuration, so
	/// only IsForever can be read.
	/// </summary>
	public struct RepeatBehavior : IEquatable<RepeatBehavior>
	{
		private readonly bool _isForever;
		private readonly double _count;
		private readonly TimeSpan? _duration;

		public RepeatBehavior(double count)
		{
			_isForever = false;
			_count = count;
			_duration = null;
		}

		public RepeatBehavior(TimeSpan duration)
		{
			_isForever = false;
			_count = 0;
			_duration = duration;
		}

		private RepeatBehavior(bool isForever)
		{
			_isForever = isForever;
			_count = 0;
			_duration = null;
		}

		public static RepeatBehavior Forever
		{
			get { return new RepeatBehavior(true); }
		}

		internal bool IsForever
		{
			get { return _isForever; }
		}

		public bool Equals(RepeatBehavior other)
		{
			return _isForever == other._isForever && _count.Equals(other._count) && _duration == other._duration;
		}

		public override bool Equals(object obj)
		{
			return obj is RepeatBehavior other && Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(_isForever, _count, _duration);
		}
	}
}
