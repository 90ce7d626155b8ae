// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredString: here it simply holds the plain string it wraps (no obscuring).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>
	{
		private readonly string value;

		private ObscuredString(string value)
		{
			this.value = value;
		}

		// As in the toolkit, a null string converts to a null ObscuredString and back.
		public static implicit operator ObscuredString(string value)
		{
			if (value == null)
				return null;
			return new ObscuredString(value);
		}

		public static implicit operator string(ObscuredString value)
		{
			if (ReferenceEquals(value, null))
				return null;
			return value.value;
		}

		public static bool operator ==(ObscuredString a, ObscuredString b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;
			return string.Equals(a.value, b.value);
		}

		public static bool operator !=(ObscuredString a, ObscuredString b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			ObscuredString other = obj as ObscuredString;
			if (ReferenceEquals(other, null))
				return false;
			return string.Equals(value, other.value);
		}

		public bool Equals(ObscuredString obj)
		{
			if (ReferenceEquals(obj, null))
				return false;
			return string.Equals(value, obj.value);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value;
		}
	}
}
