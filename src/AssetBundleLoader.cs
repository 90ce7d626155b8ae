using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class AssetBundleLoader  {

	public WWW download;

	public string myAssetPath;
	public string myAssetName;

	public IEnumerator LoadBundle(int version, string assetPath, AssetBundleController.AssetBundleCallback callback,bool loadIntoMemory,bool loadFromLocal,string localPath,bool ignorePlatform, int targetBytes, string platform, int retryTimes){

		myAssetPath = assetPath;

		string myPlatform = platform;

		if (loadFromLocal) {
			try{

				#if UNITY_EDITOR_WIN
					download = new WWW(@"file:///" + new FileInfo(Path.Combine(Application.persistentDataPath, localPath)).FullName);
				#else
					download = new WWW(@"file://" + new FileInfo(Path.Combine(Application.persistentDataPath, localPath)).FullName);
				#endif
			}catch(Exception e){
				Debug.LogError("Error when Downloading : " + e.Message);
			}

			yield return download;

		}else{

			try{

				if(ignorePlatform == true)
					download = new WWW(ServerConnection.GetInstance().resourcePath + "?file=" + assetPath);
				else
					download = new WWW(ServerConnection.GetInstance().resourcePath + "?file=" + assetPath + "&platform=" + myPlatform);
			}catch(Exception e){
				Debug.LogError("Error when downloading : " + e.Message);
			}

		}

		download.threadPriority = UnityEngine.ThreadPriority.Low;

		while (!download.isDone) {
			yield return new WaitForEndOfFrame();
		}

		if(download.error != null || (download.bytesDownloaded != targetBytes && ignorePlatform == false && loadFromLocal == false)){

			ServerEvent newEvent = new ServerEvent(ServerEvent.DL_ASSET,ServerEvent.ServerResultCode.FAILED,null);
			newEvent.arguments["assetPath"] = assetPath;
			newEvent.arguments["retryTimes"] = retryTimes + 1;
			EventManager.GetInstance().dispatchEvent(newEvent);

		}else{

				ServerEvent newEvent = new ServerEvent(ServerEvent.DL_ASSET,ServerEvent.ServerResultCode.SUCCESS,null);
				newEvent.arguments["assetPath"] = assetPath;
				newEvent.arguments["version"] = version;

				if(loadFromLocal == true)
					newEvent.arguments["loadFromLocal"] = true;
				
				if(loadIntoMemory == true)
					newEvent.arguments["loadIntoMemory"] = true;

				newEvent.arguments["retryTimes"] = retryTimes;	

				if(AssetBundleController.GetInstance().assetBundleRef.ContainsKey(assetPath) == false)
				{
					try{
						AssetBundle assetBundle = download.assetBundle;

						newEvent.arguments["assetBundle"] = assetBundle;
					}catch(Exception e){
						Debug.Log("Fail to download asset bundle file : " + e.Message);
					}
				}

				newEvent.arguments["assetByte"] = download.bytes;
				EventManager.GetInstance().dispatchEvent(newEvent);
		}

		download = null;
	}

	public static string localResourcesData
	{
		get
		{
			string filePath = Application.persistentDataPath;
			
			filePath = "file://" + filePath + "/";
			
			return filePath;
		}
	}
}
