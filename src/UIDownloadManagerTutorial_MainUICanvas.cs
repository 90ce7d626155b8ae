/*
 * Loading page that fetches DLC content. Setup takes the pending DLC record from global data. Once
 * the page is shown, the record's resource files and the assets of every DLC-unlocked character
 * are queued and downloaded. CompletedDLC then moves on to the page given as the first parameter.
 */
using UnityEngine;

public class UIDownloadManagerTutorial_MainUICanvas : MainUICanvas
{
	private ResourceData dlc = null;

	public override void Setup ()
	{
		dlc = GlobalData.GetInstance().loginDLC;

		// Cleared so that the same DLC record is handed over only once.
		GlobalData.GetInstance().loginDLC = null;

		base.Setup();
	}

	public override void OnAfterShow ()
	{
		if(dlc != null)
		{
			foreach(ResourceContentData rcData in dlc.resourceData)
			{
				AssetBundleController.GetInstance().LoadAsset(rcData.file, rcData.resourceID);
			}

			var dlcUnlockedCharacters = ServerConnection.GetInstance().GetAllDLCCharacters();

			if (dlcUnlockedCharacters.Count > 0){
		
				foreach (var pair in dlcUnlockedCharacters)
				{
					var characterData = pair.Value;
					var assetNames = UIHeroData.GetAllRelativeAssetNames(characterData);
			
					foreach (var assetName in assetNames)
					{
						AssetBundleController.GetInstance().LoadAsset(assetName);
					}
				}
			} 
		}
	
		// A download starts only when the asset stack holds anything; otherwise completion runs at
		// once with success.
		if(AssetBundleController.GetInstance().assetStack.Count > 0)
		{
			AssetBundleController.GetInstance().StartDownload(AssetBundleController.GetInstance().assetStack.Count > 0, CompletedDLC);
		}
		else
		{
			CompletedDLC(true);	
		}

		base.OnAfterShow();
	}

	public void CompletedDLC(bool success)
	{
		if(success)
		{
			// A NONE parameter falls back to the main page. On failure this method shows nothing.
			var page = GetParameter<MainUIController.MainUIPage>(0);

			if(page == MainUIController.MainUIPage.NONE)
			{
				page = MainUIController.MainUIPage.MAIN;
			}
			Game.mainUIController.hideDownloading();
			Game.mainUIController.PageShow(page);
		}
	}
}
