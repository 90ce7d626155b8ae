// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt: here it simply holds the plain int it wraps (no obscuring).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable<int>, IComparable, IFormattable
	{
		private int value;

		private ObscuredInt(int value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.value;
		}

		public static ObscuredInt operator ++(ObscuredInt input)
		{
			return new ObscuredInt(input.value + 1);
		}

		public static ObscuredInt operator --(ObscuredInt input)
		{
			return new ObscuredInt(input.value - 1);
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredInt)
				return value == ((ObscuredInt)obj).value;
			return false;
		}

		public bool Equals(ObscuredInt obj)
		{
			return value == obj.value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public int CompareTo(ObscuredInt other)
		{
			return value.CompareTo(other.value);
		}

		public int CompareTo(int other)
		{
			return value.CompareTo(other);
		}

		public int CompareTo(object obj)
		{
			if (obj == null)
				return 1;
			if (obj is ObscuredInt)
				return value.CompareTo(((ObscuredInt)obj).value);
			if (obj is int)
				return value.CompareTo((int)obj);
			throw new ArgumentException("Argument must be int or ObscuredInt");
		}

		public override string ToString()
		{
			return value.ToString();
		}

		public string ToString(string format)
		{
			return value.ToString(format);
		}

		public string ToString(IFormatProvider provider)
		{
			return value.ToString(provider);
		}

		public string ToString(string format, IFormatProvider provider)
		{
			return value.ToString(format, provider);
		}
	}
}
