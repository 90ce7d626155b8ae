using System;
using System.Collections.Generic;

namespace DLC
{
	/// <summary>
	/// Gathers the assets a page needs, downloads the missing ones through AssetBundleController
	/// and calls back with them once all are done.
	/// </summary>
	public static class Controller
	{
		static List<Asset> pending = new List<Asset>();

		public static void AddAsset(Asset asset)
		{
			if (asset != null && !pending.Exists(x => x.fileName == asset.fileName))
				pending.Add(asset);
		}

		public static void AddAsset(List<Asset> assets)
		{
			if (assets == null)
				return;
			foreach (Asset asset in assets)
				AddAsset(asset);
		}

		/// <summary>
		/// Downloads the gathered assets (those not on the device yet) and then calls onDone with
		/// all of them; each one's isLoaded tells whether it is on the device.
		/// </summary>
		public static void StartDownload(Action<List<Asset>> onDone, DownloadType type = DownloadType.SHORT_DOWNLOAD)
		{
			List<Asset> assets = pending;
			pending = new List<Asset>();
			AssetBundleController controller = AssetBundleController.GetInstance();
			foreach (Asset asset in assets)
			{
				if (Loader.GetBytes(asset.fileName) == null)
					controller.LoadAsset(asset.fileName, 0, null, false);
			}
			controller.StartDownload(type == DownloadType.LONG_DOWNLOAD, (bool success) =>
			{
				foreach (Asset asset in assets)
				{
					Loader.Release(asset.name);
					asset.isLoaded = Loader.GetBytes(asset.fileName) != null;
				}
				if (onDone != null)
					onDone(assets);
			});
		}
	}
}
