// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredBool: here it simply holds the plain bool it wraps (no obscuring).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private bool value;

		private ObscuredBool(bool value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredBool(bool value)
		{
			return new ObscuredBool(value);
		}

		public static implicit operator bool(ObscuredBool value)
		{
			return value.value;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredBool)
				return value == ((ObscuredBool)obj).value;
			return false;
		}

		public bool Equals(ObscuredBool obj)
		{
			return value == obj.value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
