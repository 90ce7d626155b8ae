using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace DLC
{
	/// <summary>
	/// Reads downloaded assets from the device: the download index of the local DB gives the file
	/// (md5 name under persistentDataPath) of an asset name. Loaded pictures are kept by name.
	/// </summary>
	public static class Loader
	{
		static Dictionary<string, TextureRawBundle> bundles = new Dictionary<string, TextureRawBundle>();
		static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

		/// <summary>The bytes of a stored asset; null when it is not on the device.</summary>
		public static byte[] GetBytes(string assetName)
		{
			if (string.IsNullOrEmpty(assetName))
				return null;
			DlcSyncData entry = DB.GetInstance().GetDLC(assetName, 0);
			string fileName = entry != null && !string.IsNullOrEmpty(entry.filePath) ? entry.filePath : DB.GetInstance().getMd5Sum(assetName);
			string path = Path.Combine(Application.persistentDataPath, fileName);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		static byte[] FindBytes(string assetName, params string[] extensions)
		{
			byte[] bytes = GetBytes(assetName);
			foreach (string extension in extensions)
			{
				if (bytes != null)
					break;
				bytes = GetBytes(assetName + extension);
			}
			return bytes;
		}

		public static TextureRawBundle GetTextureRawBundle(string assetName)
		{
			return GetTextureRawBundle<TextureRawBundle>(assetName);
		}

		/// <summary>The picture bundle of assetName (stored as "name" or "name.lz4"); null when not downloaded.</summary>
		public static T GetTextureRawBundle<T>(string assetName) where T : TextureRawBundle, new()
		{
			if (string.IsNullOrEmpty(assetName))
				return null;
			TextureRawBundle known;
			if (bundles.TryGetValue(assetName, out known) && known is T)
				return (T)known;
			T bundle = TextureRawBundle.Read<T>(assetName, FindBytes(assetName, ".lz4"));
			if (bundle != null)
				bundles[assetName] = bundle;
			return bundle;
		}

		/// <summary>A plain picture asset (stored as "name" or "name.png") as a sprite; null when not downloaded.</summary>
		public static Sprite GetSprite(string assetName, int pixelPerUnit)
		{
			string key = assetName + "@" + pixelPerUnit;
			Sprite sprite;
			if (sprites.TryGetValue(key, out sprite) && sprite != null)
				return sprite;
			Texture2D texture = GetTexture2D(assetName);
			if (texture == null)
				return null;
			sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelPerUnit);
			sprite.name = assetName;
			sprites[key] = sprite;
			return sprite;
		}

		public static Texture2D GetTexture2D(string assetName)
		{
			byte[] bytes = FindBytes(assetName, ".png", ".jpg");
			if (bytes == null)
				return null;
			Texture2D texture = new Texture2D(2, 2);
			texture.LoadImage(bytes);
			texture.name = assetName;
			return texture;
		}

		/// <summary>The text of a JSON asset (stored as "name.json" or "name"); empty when not downloaded.</summary>
		public static string GetJsonText(string assetName)
		{
			byte[] bytes = GetBytes(assetName + ".json") ?? GetBytes(assetName);
			return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);
		}

		/// <summary>The text of a text asset (stored as "name.txt" or "name"); empty when not downloaded.</summary>
		public static string GetText(string assetName)
		{
			byte[] bytes = GetBytes(assetName + ".txt") ?? GetBytes(assetName);
			return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes);
		}

		/// <summary>Forgets the loaded copy of an asset (after it was downloaded again).</summary>
		public static void Release(string assetName)
		{
			bundles.Remove(assetName);
			List<string> keys = new List<string>(sprites.Keys);
			foreach (string key in keys)
			{
				if (key.StartsWith(assetName + "@"))
					sprites.Remove(key);
			}
		}
	}
}
