// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredFloat: here it simply holds the plain float it wraps (no obscuring).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IComparable<float>, IComparable, IFormattable
	{
		private float value;

		private ObscuredFloat(float value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return value.value;
		}

		public static ObscuredFloat operator ++(ObscuredFloat input)
		{
			return new ObscuredFloat(input.value + 1);
		}

		public static ObscuredFloat operator --(ObscuredFloat input)
		{
			return new ObscuredFloat(input.value - 1);
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredFloat)
				return value.Equals(((ObscuredFloat)obj).value);
			return false;
		}

		public bool Equals(ObscuredFloat obj)
		{
			return value.Equals(obj.value);
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public int CompareTo(ObscuredFloat other)
		{
			return value.CompareTo(other.value);
		}

		public int CompareTo(float other)
		{
			return value.CompareTo(other);
		}

		public int CompareTo(object obj)
		{
			if (obj == null)
				return 1;
			if (obj is ObscuredFloat)
				return value.CompareTo(((ObscuredFloat)obj).value);
			if (obj is float)
				return value.CompareTo((float)obj);
			throw new ArgumentException("Argument must be float or ObscuredFloat");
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
