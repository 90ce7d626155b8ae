using System;
using System.Text;
using UnityEngine;

/// <summary>
/// A downloaded picture with its display settings. The stored file is: a 4-byte little-endian
/// length, that many bytes of JSON holding the settings (the serialized fields of the bundle's
/// kind), then the image bytes (PNG or JPG).
/// </summary>
[Serializable]
public class TextureRawBundle
{
	public string name = string.Empty;
	public int width;
	public int height;
	public int pixelsPerUnit = 100;
	// Pivot of the sprite, 0..1 of the size.
	public float pivotX = 0.5f;
	public float pivotY = 0.5f;

	[NonSerialized]
	Texture2D texture;
	[NonSerialized]
	byte[] imageBytes;

	/// <summary>Reads a stored bundle file into a T; null when the bytes are not one.</summary>
	public static T Read<T>(string name, byte[] bytes) where T : TextureRawBundle, new()
	{
		if (bytes == null || bytes.Length < 4)
			return null;
		int headerLength = BitConverter.ToInt32(bytes, 0);
		if (headerLength < 0 || headerLength > bytes.Length - 4)
			return null;
		T bundle = headerLength > 0 ? JsonUtility.FromJson<T>(Encoding.UTF8.GetString(bytes, 4, headerLength)) : null;
		if (bundle == null)
			bundle = new T();
		if (string.IsNullOrEmpty(bundle.name))
			bundle.name = name;
		bundle.imageBytes = new byte[bytes.Length - 4 - headerLength];
		Buffer.BlockCopy(bytes, 4 + headerLength, bundle.imageBytes, 0, bundle.imageBytes.Length);
		return bundle;
	}

	/// <summary>The picture as a texture (made once).</summary>
	public Texture2D GetTexture()
	{
		if (texture == null)
		{
			texture = new Texture2D(Mathf.Max(1, width), Mathf.Max(1, height));
			if (imageBytes != null && imageBytes.Length > 0)
				texture.LoadImage(imageBytes);
			texture.name = name;
			if (width <= 0) width = texture.width;
			if (height <= 0) height = texture.height;
		}
		return texture;
	}

	/// <summary>The picture as a sprite at the bundle's own pixels per unit.</summary>
	public Sprite GetSprite()
	{
		return GetSprite(pixelsPerUnit);
	}

	public Sprite GetSprite(float pixelsPerUnit)
	{
		Texture2D tex = GetTexture();
		Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(pivotX, pivotY), pixelsPerUnit);
		sprite.name = name;
		return sprite;
	}
}
