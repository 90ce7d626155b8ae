// Stand-in for UnityEngine.LayerMask (layer names to layer numbers, and masks of layers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		// Unity's built-in layers; the project's own layers (set in the editor, absent here)
		// get the user slots 8..31 in the order they are first asked for.
		static readonly Dictionary<string, int> sLayers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};
		static int sNextUserLayer = 8;

		[SerializeField] int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (sLayers)
			{
				int layer;
				if (sLayers.TryGetValue(layerName, out layer)) return layer;
				if (sNextUserLayer > 31) return -1;
				layer = sNextUserLayer++;
				sLayers[layerName] = layer;
				return layer;
			}
		}
	}
}
