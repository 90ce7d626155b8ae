// Part of the engine stand-in (no Unity counterpart): Object.Instantiate's work. Copies the GameObject
// tree and each component's saved field values, references inside the tree remapped to the copies;
// Awake/OnEnable run once the copy is complete and in place.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject src = comp != null ? comp.gameObject : original as GameObject;
			if (src == null)
			{
				Object asset = original.CloneAsset();
				asset.name = original.name + "(Clone)";
				return asset;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, map, true);
			foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
				if (kv.Key is Component && !(kv.Key is Transform))
					Serialization.CopyFields(kv.Key, kv.Value, map, 0);
			foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
				if (kv.Value is Component)
					Placeholders.Fill((Component)kv.Value);
			root.name = src.name + "(Clone)";

			// put in place, then wake what is active
			Transform rt = root.transform;
			Transform st = src.transform;
			List<KeyValuePair<GameObject, bool>> before = Lifecycle.ActiveStates(root);
			root.m_AssetRoot = false;
			if (!setPose && (parent == null || worldSpace))
			{
				position = st.position;
				rotation = st.rotation;
				setPose = true;
			}
			Vector3 lossy = st.lossyScale;
			if (parent != null)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
			}
			if (setPose)
			{
				rt.position = position;
				rt.rotation = rotation;
			}
			if (parent != null && worldSpace)
			{
				Vector3 ps = parent.lossyScale;
				rt.localScale = new Vector3(ps.x == 0f ? 0f : lossy.x / ps.x, ps.y == 0f ? 0f : lossy.y / ps.y, ps.z == 0f ? 0f : lossy.z / ps.z);
			}
			Lifecycle.OnActiveChanged(before);

			if (comp != null)
			{
				Object c;
				return map.TryGetValue(comp, out c) ? c : null;
			}
			return root;
		}

		// The copy of the tree, not yet in the scene (its root counts as an asset until put in place).
		private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, bool isRoot)
		{
			GameObject g = new GameObject(src.name);
			if (isRoot) g.m_AssetRoot = true;
			if (src.transform is RectTransform) g.AddComponent(typeof(RectTransform));
			g.m_ActiveSelf = src.m_ActiveSelf;
			g.layer = src.layer;
			g.m_IsPlaceholder = src.m_IsPlaceholder;
			g.transform.CopyLocalFrom(src.transform);
			RectTransform srcRect = src.transform as RectTransform;
			if (srcRect != null) ((RectTransform)g.transform).CopyRectFrom(srcRect);
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src.m_Components.ToArray())
			{
				if (c is Transform || Object.IsNull(c)) continue;
				Component cc = Lifecycle.CreateComponent(c.GetType(), g);
				g.m_Components.Add(cc);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)cc).m_Enabled = b.m_Enabled;
				map[c] = cc;
			}
			foreach (Transform child in src.transform.m_Children.ToArray())
			{
				GameObject gc = CloneTree(child.gameObject, map, false);
				gc.transform.m_Parent = g.transform;
				g.transform.m_Children.Add(gc.transform);
			}
			return g;
		}
	}
}
