// Stand-in for the phone platform: System.Windows.Duration (a time span, Automatic or Forever).
namespace System.Windows
{
	public struct Duration : IEquatable<Duration>
	{
		private enum Kind
		{
			Automatic,
			TimeSpan,
			Forever,
		}

		private readonly Kind _kind;
		private readonly TimeSpan _timeSpan;

		public Duration(TimeSpan timeSpan)
		{
			_kind = Kind.TimeSpan;
			_timeSpan = timeSpan;
		}

		private Duration(Kind kind)
		{
			_kind = kind;
			_timeSpan = TimeSpan.Zero;
		}

		public static implicit operator Duration(TimeSpan timeSpan)
		{
			return new Duration(timeSpan);
		}

		public static Duration Automatic
		{
			get { return new Duration(Kind.Automatic); }
		}

		public static Duration Forever
		{
			get { return new Duration(Kind.Forever); }
		}

		public bool HasTimeSpan
		{
			get { return _kind == Kind.TimeSpan; }
		}

		public TimeSpan TimeSpan
		{
			get
			{
				if (_kind != Kind.TimeSpan)
				{
					throw new InvalidOperationException("The duration has no time span.");
				}
				return _timeSpan;
			}
		}

		public bool Equals(Duration other)
		{
			return _kind == other._kind && _timeSpan == other._timeSpan;
		}

		public override bool Equals(object obj)
		{
			return obj is Duration other && Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(_kind, _timeSpan);
		}

		public override string ToString()
		{
			return _kind == Kind.TimeSpan ? _timeSpan.ToString() : _kind.ToString();
		}
	}
}
