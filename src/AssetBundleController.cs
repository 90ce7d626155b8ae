using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Security.Cryptography;

public class AssetBundleController : MonoBehaviour {

	public delegate void AssetBundleCallback(bool isSucess);

	private static AssetBundleController __instance;

	public AssetBundleLoader currentAssetBundle;

	public Dictionary<string,AssetBundle> assetBundleRef = new Dictionary<string, AssetBundle> ();

	public Dictionary<string,AssetBundleData> assetStack = new Dictionary<string, AssetBundleData> ();

	public Dictionary<string,AssetBundleData> errorAssetStack = new Dictionary<string, AssetBundleData> ();

	private AssetBundleCallback mDownloadAllCallback;

	private AssetBundleCallback mRetryDownloadAllCallback;

	private bool isDownloading = false;

	public static AssetBundleController GetInstance(){
		if(__instance == null) {
			GameObject newObject = new GameObject("AssetBundleController");
			__instance = newObject.AddComponent<AssetBundleController>();
		}

		return __instance;
	}

	public void Update()
	{
		if(currentAssetBundle != null && currentAssetBundle.download == null)
		{
			currentAssetBundle = null;
			return;
		}
	}

	public Sprite GetSprite(string assetName,int pixelPerUnit=64,bool isCache=true)
	{
		return DLC.Loader.GetSprite (assetName, pixelPerUnit);
	}

	public T GetTextureRawBundle<T> (string assetName) where T : TextureRawBundle, new()
	{
		return DLC.Loader.GetTextureRawBundle<T>(assetName);
	}

	public Texture2D GetTexture2D(string assetName)
	{
		return DLC.Loader.GetTexture2D(assetName);
	}

	public string GetJSText(string assetName)
	{
		return DLC.Loader.GetJsonText(assetName);
	}

	public string GetText(string assetName)
	{
		return DLC.Loader.GetText(assetName);
	}

	public T GetAsset<T>(string theAssetPath,string theAssetName)
	{
		if(assetBundleRef.ContainsKey(theAssetPath))
		{
			UnityEngine.Object theObject = assetBundleRef[theAssetPath].LoadAsset(theAssetName, typeof(T));

			return (T)Convert.ChangeType(theObject, typeof(T));
		}
		
		return (T)Convert.ChangeType(null, typeof(T));
	}

	public bool IsAssetExists(string theAssetPath)
	{
		if(assetBundleRef.ContainsKey(theAssetPath))
		{
			return true;
		}
		
		return false;
	}

	public bool IsAssetPending(string theAssetPath)
	{
		if(assetStack.ContainsKey(theAssetPath))
		{
			return true;
		}

		return false;
	}

	public void LoadBanner(string theAssetPath, int theVersion, AssetBundleController.AssetBundleCallback theCallback,bool autoDownload = true,bool loadToMemory = false)
	{
		LoadAsset (theAssetPath, theVersion, theCallback, autoDownload, loadToMemory, true);
	}

	public void LoadImageAsset(string theAssetPath, int theVersion = 0, AssetBundleController.AssetBundleCallback theCallback = null,bool autoDownload = true,bool loadToMemory = false)
	{
		LoadAsset (theAssetPath + ".png", theVersion, theCallback, autoDownload, loadToMemory);
	}
	
	public void LoadTextAsset(string theAssetPath, int theVersion, AssetBundleController.AssetBundleCallback theCallback,bool autoDownload = true,bool loadToMemory = false)
	{
		LoadAsset (theAssetPath + ".txt", theVersion,theCallback, autoDownload, loadToMemory);
	}
		
	public void LoadJSAsset(string theAssetPath, int theVersion, AssetBundleController.AssetBundleCallback theCallback,bool autoDownload = true,bool loadToMemory = false)
	{
		LoadAsset (theAssetPath + ".json", theVersion, theCallback, autoDownload, loadToMemory);
	}

	public bool HasContent(string theAssetPath, int theVersion)
	{
		DlcSyncData DLCData = DB.GetInstance ().GetDLC (theAssetPath, theVersion);
		
		if(DLCData != null)
		{
			if(File.Exists(Path.Combine(Application.persistentDataPath, Parser.JsonParse<string>(DLCData.filePath))))
			{
				return true;
			}
			
		}
		
		return false;
	}

	public void LoadAsset(string theAssetPath,int theVersion = 0,AssetBundleController.AssetBundleCallback theCallback = null,bool autoDownload = true,bool loadToMemory = false,bool ignorePlatform = false, bool liveData = false)
	{
		theAssetPath = theAssetPath;

		string localPath = string.Empty;

		bool loadFromLocal = false;

		if(IsAssetExists(theAssetPath))
		{
			if(theCallback != null)
				theCallback(true);

			return;
		}

		if(IsAssetPending(theAssetPath))
		{
			return;
		}

		int theSize = 0;

		ResourceContentData theData = ServerConnection.GetInstance().GetResourceByFile(theAssetPath);

		if(theData == null)
		{
			//Load banner

			if(File.Exists(Path.Combine(Application.persistentDataPath, DB.GetInstance().getMd5Sum(theAssetPath)))){

				if(theCallback != null)
				{
					theCallback(true);

					return;
				}
			}else if (ignorePlatform == false){

				#if CODELESS
				if(theCallback != null)
					theCallback(true);

				return;
				#endif

				if(theCallback != null)
					theCallback(false);
				
				return;
			}

		}else{

			theSize = theData.size;
			theVersion = theData.resourceID;
			 
			DlcSyncData DLCData = DB.GetInstance ().GetDLC (theAssetPath, theVersion);

			if(DLCData != null  && string.IsNullOrEmpty(DLCData.filePath) == false)
			{

				if(File.Exists(Path.Combine(Application.persistentDataPath, DLCData.filePath))){

					if(loadToMemory == true)
					{
						localPath = Parser.JsonParse<string>(DLCData.filePath);
						
						if(DLCData.type == AssetType.ASSET_BUNDLE)
							loadFromLocal = true;
						else{
							if(theCallback != null)
								theCallback(true);
							
							return;
						}

					}else{

						if(theCallback != null)
							theCallback(true);
					
						return;
					}

				}else{
					ReleaseAsset(theAssetPath);
					DB.GetInstance().DeleteDLC(theAssetPath);
				}
			}
		}

		AssetBundleData assetData;
		assetData = new AssetBundleData();
		assetData.assetName = string.Empty;
		assetData.assetPath = theAssetPath;
		assetData.version = theVersion;
		assetData.callback = theCallback;
		assetData.loadToMemory = loadToMemory;
		assetData.loadFromLocal = loadFromLocal;
		assetData.localPath = localPath;
		assetData.ignorePlatform = ignorePlatform;
		assetData.targetBytes = theSize;
		assetData.retryTimes = 0;
		assetData.platform = theData != null ? theData.platform : "common";

		assetStack.Add (theAssetPath, assetData);
		
		if(assetStack.Count == 1 && autoDownload)
		{

			StartCoroutine(Download(theAssetPath,theVersion,theCallback,loadToMemory,loadFromLocal,localPath,ignorePlatform,theSize,assetData.platform,0));

		}
		
	}

	public void Awake()
	{
		EventManager.GetInstance().addEventListener(ServerEvent.DL_ASSET, gameObject, "AssetEventHandler");
		DontDestroyOnLoad(gameObject);
	}
	
	public void Destroy()
	{
		if(currentAssetBundle != null){
			currentAssetBundle = null;
			assetStack.Clear();
		}
		
		foreach(KeyValuePair<string, AssetBundle> temp in assetBundleRef)
		{
			temp.Value.Unload(false);
		}
		
		EventManager.RemoveAllEventListeners(gameObject);
		
		Caching.CleanCache();
		Destroy(gameObject);
	}

	public void AssetEventHandler(CustomEvent e)
	{
		bool isUpdated = false;
		AssetBundleCallback callback = null;
		bool isFail = false;

		if(e.GetType() == typeof(ServerEvent))
		{
			string assetPath = e.arguments.Contains("assetPath")? e.arguments["assetPath"].ToString():string.Empty;
			
			if(((ServerEvent)e).result == ServerEvent.ServerResultCode.SUCCESS)
			{
				if(e.arguments.ContainsKey("loadFromLocal") == false)
				{
					SaveDLC((byte[])e.arguments["assetByte"],(int)e.arguments["version"],assetPath);
		
				}				

				if(e.arguments.ContainsKey("assetBundle"))
				{
					try{
						AssetBundle assetBundle = (AssetBundle)e.arguments["assetBundle"];

						if(assetBundle != null) {

							if(e.arguments.ContainsKey("loadIntoMemory"))
							{
								assetBundleRef[assetPath] = assetBundle;
							}else{
								assetBundle.Unload(false);
							}			
						}
					}catch(Exception ex){
						Debug.LogError("Error occur in loading asset bundle " + ex.Message);
					}
	 			}
				
				isUpdated = true;
				
			}else{
		
				if(assetStack.ContainsKey(assetPath)){

					if((int)e.arguments["retryTimes"] > 0)
					{
						if(errorAssetStack.ContainsKey(assetPath) == false)
							errorAssetStack.Add(assetPath, assetStack[assetPath]);
					}else{

						isFail = true;

					}
				}

			}
				
			if(isFail)
			{
				callback = null;

				if(assetStack.ContainsKey(assetPath))
				{
					AssetBundleData theFailCase = (AssetBundleData)assetStack[assetPath];
					theFailCase.retryTimes += 1;
					assetStack[assetPath] = theFailCase;
				}

			}else if(assetStack.ContainsKey(assetPath))
			{
				callback = (AssetBundleCallback)assetStack[assetPath].callback;
				
				assetStack.Remove(assetPath);
			}
			
			currentAssetBundle = null;
			
		}
		
		if(callback != null){
			callback(isUpdated);
		}
		
		if(assetStack.Count > 0)
		{
			string theMessage = string.Empty;
			
			foreach(KeyValuePair<string, AssetBundleData> pair in assetStack)
			{
				theMessage += pair.Key + ",";
			}

			foreach (KeyValuePair<string, AssetBundleData> pair in assetStack){
				AssetBundleData bundleData = pair.Value;
				string theAssetName = bundleData.assetName;
				string theAssetPath = bundleData.assetPath;
				int theVersion = bundleData.version;
				AssetBundleCallback theCallback = bundleData.callback;
				AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
				bool loadToMemory = bundleData.loadToMemory;
				bool loadFromLocal = bundleData.loadFromLocal;
				string localPath = bundleData.localPath;
				bool ignorePlatform = bundleData.ignorePlatform;
				int targetBytes = bundleData.targetBytes;
				
				StartCoroutine(Download(theAssetPath,theVersion,theCallback,loadToMemory,loadFromLocal,localPath,ignorePlatform, targetBytes,bundleData.platform, bundleData.retryTimes));
				break;
			}

		}else{

			isDownloading = false;

			if(mDownloadAllCallback != null)
			{

				if(errorAssetStack.Count > 0)
				{
					//Something when wrong, retry
				
					mDownloadAllCallback(false);
					mRetryDownloadAllCallback = mDownloadAllCallback;
					mDownloadAllCallback = null;


				}else{
				
					mDownloadAllCallback(true);
					mDownloadAllCallback = null;
				}
			}
			
		}
	}
		
	public void ReleaseAsset(string thePath)
	{
		if(assetBundleRef.ContainsKey(thePath))
		{
			assetBundleRef[thePath].Unload(false);
			
			assetBundleRef.Remove(thePath);
		}		
	}
	
	public void ReleaseAllAsset() {
		
		foreach(KeyValuePair<string, AssetBundle> temp in assetBundleRef)
		{
			temp.Value.Unload(false);
		}		
		
		assetBundleRef.Clear();		
	}

	public bool StartDownload(bool showDLScreen=true, AssetBundleCallback downloadAllCallback = null)
	{
		if(assetStack.Count > 0)
		{

			if(showDLScreen){
				UIController.getInstance().showDownloadPopup(UIController.getInstance().mCamera,UIController.getInstance().transform);
				UIController.getInstance().hideLoading();
			}

			if(currentAssetBundle == null){
				foreach (KeyValuePair<string, AssetBundleData> pair in assetStack){
					AssetBundleData bundleData = pair.Value;
					string theAssetName = bundleData.assetName;
					string theAssetPath = bundleData.assetPath;
					int theVersion = bundleData.version;
					AssetBundleCallback theCallback = bundleData.callback;
					AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
					bool loadToMemory = bundleData.loadToMemory;
					bool loadFromLocal = bundleData.loadFromLocal;
					string localPath = bundleData.localPath;
					bool ignorePlatform = bundleData.ignorePlatform;
					int targetBytes = bundleData.targetBytes;
					
					StartCoroutine(Download(theAssetPath,theVersion,theCallback,loadToMemory,loadFromLocal,localPath,ignorePlatform, targetBytes,bundleData.platform, bundleData.retryTimes));
					break;
				}
			}
			
			mDownloadAllCallback = downloadAllCallback;
			
			return  true;

		}else{

			if(mDownloadAllCallback != null){

				if(errorAssetStack.Count > 0)
				{
					mDownloadAllCallback(false);
					mRetryDownloadAllCallback = mDownloadAllCallback;
					mDownloadAllCallback = null;
					
				}else{
				
					mDownloadAllCallback(true);
					mDownloadAllCallback = null;
				}
			}else if(downloadAllCallback != null){
				if(errorAssetStack.Count > 0)
				{
					downloadAllCallback(false);
					mRetryDownloadAllCallback = downloadAllCallback;

				}else{
					
					downloadAllCallback(true);
				}
			}

		}
		
		return false;
	}

	IEnumerator StartDownloadDelay()
	{
		yield return new WaitForSeconds (1f);

		foreach (KeyValuePair<string, AssetBundleData> pair in assetStack){
			AssetBundleData bundleData = pair.Value;
			string theAssetName = bundleData.assetName;
			string theAssetPath = bundleData.assetPath;
			int theVersion = bundleData.version;
			AssetBundleCallback theCallback = bundleData.callback;
			AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
			bool loadToMemory = bundleData.loadToMemory;
			bool loadFromLocal = bundleData.loadFromLocal;
			string localPath = bundleData.localPath;
			bool ignorePlatform = bundleData.ignorePlatform;
			int targetBytes = bundleData.targetBytes;
			
			StartCoroutine(Download(theAssetPath,theVersion,theCallback,loadToMemory,loadFromLocal,localPath,ignorePlatform, targetBytes,bundleData.platform, bundleData.retryTimes));
			break;
		}
	}

	public void Reset()
	{
		ReleaseAllAsset();
		currentAssetBundle = null;
		assetStack.Clear();
		errorAssetStack.Clear();
		mRetryDownloadAllCallback = null;
	}

	public void RetryDownload()
	{
		currentAssetBundle = null;
		assetStack.Clear();
		
		Dictionary<string,AssetBundleData>.ValueCollection errors = errorAssetStack.Values;
		
		foreach (AssetBundleData assetData in errors) 
		{
			LoadAsset(assetData.assetPath,assetData.version,assetData.callback,false,assetData.loadToMemory);
		}
		
		errorAssetStack.Clear();
		
		StartDownload(false, mRetryDownloadAllCallback);

		mRetryDownloadAllCallback = null;
	}
	
	private IEnumerator Download(string theAssetPath,int theVersion,AssetBundleCallback theCallback,bool loadToMemory,bool loadFromLocal,string localPath,bool ignorePlatform, int targetBytes,string platform, int retryTimes)
	{

		isDownloading = true;

		AssetBundleLoader assetBundleLoader = new AssetBundleLoader();
		currentAssetBundle = assetBundleLoader;

		yield return StartCoroutine(assetBundleLoader.LoadBundle(theVersion,theAssetPath, theCallback,loadToMemory,loadFromLocal,localPath,ignorePlatform, targetBytes,platform,retryTimes));
	}
	
	public void SaveDLC(byte[] bundleByte, int theVersion,string thePath)
	{

		if(thePath == string.Empty) {
			return;
		}
		
		AssetType type = AssetType.ASSET_BUNDLE;
		
		if(thePath.LastIndexOf(".png") > -1){
			type = AssetType.IMAGE;
		}else if(thePath.LastIndexOf(".txt") > -1){
			type = AssetType.TEXT;
		}else if(thePath.LastIndexOf(".json") > -1){
			type = AssetType.JSON;
		}else if(thePath.LastIndexOf(".ogg") > -1){
			type = AssetType.OGG;
		}
		
		string filePath = SaveFile(bundleByte,thePath);

		if(filePath != string.Empty)
			DB.GetInstance().SaveDLC(thePath,theVersion,filePath,type);
		
	}
			
	public string SaveFile(byte[] bundleByte,string thePath)
	{

		if(bundleByte.Length == 0)
		{
			return string.Empty;
		}

		string fileName = DB.GetInstance().getMd5Sum(thePath);
		
		try{
			
			string path = Application.persistentDataPath + "/" + fileName;
			
			if (File.Exists (path)) {
				File.Delete (path);
			}
			File.WriteAllBytes(path,bundleByte);
			
		}catch(Exception e){
			
			if(e is IOException){

				if(UIController.getInstance() != null)
				{
					UIController.getInstance().showAlertPopup(StringDefine.NOT_ENOUGH_DISK_SPACE,StringDefine.OK,new UIAlertPopup.AlertPopupButtonCallback(UIController.getInstance().restartGame));
				}
			}else{
				
				Debug.LogError("error when saving file " + e.Message);
			}
		}
		
		return fileName;
	}

	public bool StartDownloadLanguagePack(string language,AssetBundleCallback callback)
	{
		List<ResourceContentData> pack = DB.GetInstance ().GetDLCPack(language);

		if(pack != null)
		{
			foreach(ResourceContentData data in pack)
			{
				string file = data.file;		
				int version = data.version;
				
				if(file != string.Empty)
				{
					LoadAsset(file,version,null,false);
				}
			}

		}		
		
		StartDownload (true, callback);

		return assetStack.Count > 0;
	}
		
	public struct AssetBundleData{
		public string assetPath;
		public string assetName;
		public int version;
		public AssetBundleCallback callback;
		public bool loadToMemory;
		public bool loadFromLocal;
		public string localPath;
		public bool ignorePlatform;
		public int targetBytes;
		public string platform;
		public int retryTimes;
	}

	public enum AssetType
	{
		NONE = 0,
		ASSET_BUNDLE = 1,
		IMAGE = 2,
		TEXT = 3,
		JSON = 4,
		OGG = 5
	}}
