/*
 * Copies a fixed set of streaming assets into persistent storage on the first run or after a
 * bundle version change, and records them in a sync list file. CopyStreamingAssets decides whether
 * any work is needed. ProcressStreamingAssets runs as a coroutine on the given MonoBehaviour: it
 * reads each selected asset that is not yet on disk into a CacheFile, merges the new sync entries
 * with those already listed, writes the list and then the file bytes, and calls the callback last.
 * Destination names come from DB.GetInstance().getMd5Sum of the asset file name, so the existence
 * checks and the write paths resolve to the same files.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using MiniJSON;

public class PreDownload {

	/// <summary>
	/// Holds one asset's source path, destination file, read bytes and the sync entry to record for
	/// it. The bytes stay null until SetBytes is called after a successful read.
	/// </summary>
	public class CacheFile
	{
		private StreamingAssetInfo streamingAssetInfo;

		public CacheFile(StreamingAssetInfo streamingAssetInfo)
		{
			this.streamingAssetInfo = streamingAssetInfo;

			sourceFilePath = Application.streamingAssetsPath + streamingAssetInfo.filePath;
			sourceFilePath = sourceFilePath.Replace("\\", "/");

			// The destination is the getMd5Sum value of the asset's file name under
			// persistentDataPath, with backslashes turned into slashes as the source path is.
			destinationFileInfo = new FileInfo ( (Application.persistentDataPath + "/" +
			                                    DB.GetInstance().getMd5Sum(streamingAssetInfo.fileName)).Replace ("\\", "/"));

			// The type defaults to asset bundle. ".png" is tested first, then ".txt", then
			// ".json", and a match anywhere in the path counts, not only at its end.
			AssetBundleController.AssetType assetType = AssetBundleController.AssetType.ASSET_BUNDLE;
			if (sourceFilePath.LastIndexOf(".png") > -1) {
				assetType = AssetBundleController.AssetType.IMAGE;
			}
			else if(sourceFilePath.LastIndexOf(".txt") > -1) {
				assetType = AssetBundleController.AssetType.TEXT;
			}
			else if(sourceFilePath.LastIndexOf(".json") > -1) {
				assetType = AssetBundleController.AssetType.JSON;
			}
			// The entry records the source file's own name as file, the destination's name as
			// filePath, and version 0.
			dlcSyncData = new DlcSyncData
			{
				file = new FileInfo(streamingAssetInfo.filePath).Name,
				filePath = destinationFileInfo.Name,
				version = 0,
				type = assetType
			};
		}

		public string sourceFilePath {
			get;
			private set;
		}

		public FileInfo destinationFileInfo {
			get;
			private set;
		}

		public byte[] bytes {
			get;
			private set;
		}

		public DlcSyncData dlcSyncData {
			get;
			private set;
		}

		public void SetBytes(byte[] bytes)
		{
			this.bytes = bytes;
		}

	}

	public static void CopyStreamingAssets(MonoBehaviour mono,Action onAfterCopy)
	{
		FileInfo dlcFile = new FileInfo (Path.Combine (Application.persistentDataPath, DB.GetInstance ().getMd5Sum ("dlc")));
		bool checkDlcFile = File.Exists (dlcFile.FullName);
		// Copying is skipped only when the sync list file exists and the saved version equals
		// ServerConnection.bundleVersion; if either check fails, the coroutine runs.
		bool checkVersion = PlayerPrefs.GetString ("clientVersionStreamingAsset", string.Empty) == ServerConnection.bundleVersion;

		if (!checkDlcFile || !checkVersion ) {
			// The version is saved only after every file has been read and written, so a copy that
			// fails partway is retried on the next start.
			mono.StartCoroutine (ProcressStreamingAssets(onAfterCopy));
		} else {
			onAfterCopy ();
		}
	}

	private static IEnumerator ProcressStreamingAssets(Action onAfterCopy)
	{
		List<StreamingAssetInfo> list = StreamingAssetsGridInfo.GetStreamingAssetInfoList ();
		// Only these names are selected. The bundle and prefab names carry the suffix from
		// ServerConnection, so a different suffix selects different entries.
		StreamingAssetInfo[] resources = (from l in list
		                                  where l.fileName == "dlc.dlc" || l.fileName == "onestore_licence.key.plist" || l.fileName == "text.json" ||
		 l.fileName == "asset_bundle_2048_dxt" +  ServerConnection.GetInstance().GetSuffix() ||
		 l.fileName == "asset_bundle_2048_pvr" +  ServerConnection.GetInstance().GetSuffix() ||
		 l.fileName == "stage_prefab_2048_dxt" +  ServerConnection.GetInstance().GetSuffix() ||
		 l.fileName == "stage_prefab_2048_pvr" +  ServerConnection.GetInstance().GetSuffix() ||
		 l.fileName == "script_prefab_2048_dxt" +  ServerConnection.GetInstance().GetSuffix() ||
		 l.fileName == "script_prefab_2048_pvr" +  ServerConnection.GetInstance().GetSuffix()
		                                  select l).ToArray();

		List<DlcSyncData> dlcSyncDataList = new List<DlcSyncData> ();
		List<CacheFile> copyFiles = new List<CacheFile> ();
		bool allRead = true;

		foreach(StreamingAssetInfo streamingAssetInfo in resources ) {
			Debug.Log (Application.persistentDataPath + " abc " + DB.GetInstance ().getMd5Sum (streamingAssetInfo.fileName));
			FileInfo fileInfo = new FileInfo (Path.Combine (Application.persistentDataPath, DB.GetInstance ().getMd5Sum (streamingAssetInfo.fileName)));
			// Assets already present at their destination are neither read again nor added to the
			// new sync entries.
			if (!File.Exists (fileInfo.FullName)) {
				CacheFile cacheFile = new CacheFile (streamingAssetInfo);
				copyFiles.Add (cacheFile);
				Debug.Log (cacheFile.sourceFilePath);
				WWW www = new WWW(cacheFile.sourceFilePath);
				// Each read waits for its WWW request before the next one starts, so the files
				// load one at a time.
				yield return www;

				if (string.IsNullOrEmpty(www.error)) {
					cacheFile.SetBytes (www.bytes);

					dlcSyncDataList.Add (cacheFile.dlcSyncData);
				} else {
					// A failed read leaves bytes null, so that file is not written and gets no new
					// sync entry, and the version is not saved.
					allRead = false;
				}
			}
		}

		// With nothing to copy, the sync list file is left as it is.
		if (copyFiles.Count > 0) {
			FileInfo fileInfo = new FileInfo ( Application.persistentDataPath + "/" + DB.GetInstance().getMd5Sum("dlc") );
			DlcSyncList dlcSyncList;

			//exist dlc file
			if(File.Exists(fileInfo.FullName)) {
				string dlcContent = File.ReadAllText ( fileInfo.FullName );
				dlcSyncList = ConfigSaves.CreateFromJSON<DlcSyncList> (dlcContent);

				if(dlcSyncList != null && dlcSyncList.syncList !=null && dlcSyncList.syncList.Length > 0) {
					{
						//Move other dlc sync file data to new file
						for(int i=0;i<dlcSyncList.syncList.Length ;++i) {
							DlcSyncData ds = dlcSyncList.syncList[i];
							// Entries are matched by file name: new entries replace old ones, and
							// old entries for other files are carried over. For example, new [a]
							// plus old [a, b] gives [a, b] with the new a.
							if(dlcSyncDataList.Find( x=> x.file == ds.file) == null) {
								dlcSyncDataList.Add(ds);
							}
						}
					}
				}
			}


			dlcSyncList = new DlcSyncList ();
			dlcSyncList.syncList = dlcSyncDataList.ToArray (); 
			string strDlcSyncListJson = JsonUtility.ToJson (dlcSyncList);
			// The merged list is written before any asset file.
			File.WriteAllText ( fileInfo.FullName ,  strDlcSyncListJson );


			foreach (CacheFile copyFile in copyFiles) {
				if (copyFile != null && copyFile.bytes != null && copyFile.bytes.Length > 0) {
					FileInfo destinationFileInfo = new FileInfo(copyFile.destinationFileInfo.FullName);
					// On mobile an earlier copy is marked read-only further below, so the flag is
					// cleared before deleting.
					if(destinationFileInfo.Exists) {
						destinationFileInfo.IsReadOnly = false;
						destinationFileInfo.Delete();
					}

					File.WriteAllBytes( copyFile.destinationFileInfo.FullName, copyFile.bytes );
					if(Application.isMobilePlatform) {
						destinationFileInfo = new FileInfo(copyFile.destinationFileInfo.FullName);
						destinationFileInfo.IsReadOnly = true;
					}
				}		
			}

		    
			// Waits for the end of the frame after writing, before saving the version and calling
			// back.
			yield return new WaitForEndOfFrame ();

			
		}

		if (allRead) {
			PlayerPrefs.SetString ("clientVersionStreamingAsset", ServerConnection.bundleVersion);
			PlayerPrefs.Save ();
		}

		if (onAfterCopy != null)
			onAfterCopy ();
	}
}
