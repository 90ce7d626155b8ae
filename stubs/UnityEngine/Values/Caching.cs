// Stand-in for UnityEngine.Caching: Unity's on-disk cache of downloaded asset bundles. The stand-in
// keeps no such cache (bundles are read straight from their files), so there is never anything to clean.
namespace UnityEngine
{
	public static class Caching
	{
		// True: the (always empty) cache is clean.
		public static bool CleanCache()
		{
			return true;
		}
	}
}
