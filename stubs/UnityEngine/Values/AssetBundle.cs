// Stand-in for UnityEngine.AssetBundle. Real bundles cannot be read without the engine: the
// stand-in is a named bundle whose assets come from Resources.Load (a file under the resources
// folder when one exists, else a blank placeholder).
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		bool mLoaded = true;

		public AssetBundle() { }

		internal AssetBundle(string bundleName)
		{
			name = bundleName;
		}

		// The asset named assetName (an extension is ignored); null once the bundle is unloaded.
		public Object LoadAsset(string assetName, Type type)
		{
			if (!mLoaded || string.IsNullOrEmpty(assetName)) return null;
			string path = assetName;
			int dot = path.LastIndexOf('.');
			if (dot > path.LastIndexOf('/')) path = path.Substring(0, dot);
			return Resources.Load(path, type);
		}

		// After unloading, no more assets can be loaded from the bundle.
		public void Unload(bool unloadAllLoadedObjects)
		{
			mLoaded = false;
		}
	}
}
