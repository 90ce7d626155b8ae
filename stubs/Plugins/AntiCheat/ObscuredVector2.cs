// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredVector2: here it simply holds the plain Vector2 it wraps (no obscuring).
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredVector2 : IEquatable<ObscuredVector2>
	{
		private Vector2 value;

		private ObscuredVector2(Vector2 value)
		{
			this.value = value;
		}

		public float x
		{
			get { return value.x; }
		}

		public float y
		{
			get { return value.y; }
		}

		public static implicit operator ObscuredVector2(Vector2 value)
		{
			return new ObscuredVector2(value);
		}

		public static implicit operator Vector2(ObscuredVector2 value)
		{
			return value.value;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredVector2)
				return value.Equals(((ObscuredVector2)obj).value);
			return false;
		}

		public bool Equals(ObscuredVector2 obj)
		{
			return value.Equals(obj.value);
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
