// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredVector3: here it simply holds the plain Vector3 it wraps (no obscuring).
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredVector3 : IEquatable<ObscuredVector3>
	{
		private Vector3 value;

		private ObscuredVector3(Vector3 value)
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

		public float z
		{
			get { return value.z; }
		}

		public static implicit operator ObscuredVector3(Vector3 value)
		{
			return new ObscuredVector3(value);
		}

		public static implicit operator Vector3(ObscuredVector3 value)
		{
			return value.value;
		}

		public override bool Equals(object obj)
		{
			if (obj is ObscuredVector3)
				return value.Equals(((ObscuredVector3)obj).value);
			return false;
		}

		public bool Equals(ObscuredVector3 obj)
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
