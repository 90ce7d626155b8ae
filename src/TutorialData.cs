using System;
using System.Collections.Generic;

/// <summary>
/// One tutorial lesson: its id, group, the area and category the classroom lists it under, its
/// title, and its pages (a picture name and a text each).
/// </summary>
[Serializable]
public class TutorialData
{
	public int id;
	public int gid;
	public string area = string.Empty;
	public string cate = string.Empty;
	public string title = string.Empty;
	public List<string> images = new List<string>();
	public List<string> texts = new List<string>();

	public int pageCount {
		get { return Math.Max(images.Count, texts.Count); }
	}

	static string S(Dictionary<string, object> d, string key)
	{
		return d.ContainsKey(key) && d[key] != null ? d[key].ToString() : string.Empty;
	}

	static void ReadList(object o, List<string> into)
	{
		List<object> list = o as List<object>;
		if (list != null)
		{
			foreach (object x in list)
				into.Add(x == null ? string.Empty : x.ToString());
		}
		else if (o is string && !string.IsNullOrEmpty((string)o))
		{
			into.Add((string)o);
		}
	}

	/// <summary>
	/// Reads a lesson from the tutorial JSON: "id", "gid", "area", "cate", "title", and its pages
	/// as "image"/"images" and "text"/"texts".
	/// </summary>
	public static TutorialData Parse(Dictionary<string, object> d)
	{
		TutorialData data = new TutorialData();
		if (d == null)
			return data;
		if (d.ContainsKey("id")) data.id = Parser.JsonParse<int>(d["id"]);
		if (d.ContainsKey("gid")) data.gid = Parser.JsonParse<int>(d["gid"]);
		data.area = S(d, "area");
		data.cate = S(d, "cate");
		data.title = S(d, "title");
		if (d.ContainsKey("images")) ReadList(d["images"], data.images);
		else if (d.ContainsKey("image")) ReadList(d["image"], data.images);
		if (d.ContainsKey("texts")) ReadList(d["texts"], data.texts);
		else if (d.ContainsKey("text")) ReadList(d["text"], data.texts);
		return data;
	}
}
