using UnityEngine;

/// <summary>
/// Base of the game's UI behaviours: helpers to create components from prefabs under a parent,
/// the object's rect size, its alpha (through a CanvasGroup) and re-parenting.
/// </summary>
public class iMono : MonoBehaviour
{
	/// <summary>This object's RectTransform (null when it has a plain Transform).</summary>
	public RectTransform rectTransform
	{
		get { return transform as RectTransform; }
	}

	/// <summary>Shows or hides this object (its GameObject).</summary>
	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	/// <summary>
	/// Width of this object's RectTransform (0 when it has none).
	/// </summary>
	public float rectWidth
	{
		get
		{
			RectTransform rt = transform as RectTransform;
			return rt != null ? rt.rect.width : 0f;
		}
	}

	public float rectHeight
	{
		get
		{
			RectTransform rt = transform as RectTransform;
			return rt != null ? rt.rect.height : 0f;
		}
	}

	/// <summary>
	/// Opacity of the object and its children, kept on a CanvasGroup added when first needed.
	/// </summary>
	public float alpha
	{
		get
		{
			CanvasGroup group = GetComponent<CanvasGroup>();
			return group != null ? group.alpha : 1f;
		}
		set
		{
			CanvasGroup group = GetComponent<CanvasGroup>();
			if (group == null)
			{
				group = gameObject.AddComponent<CanvasGroup>();
			}
			group.alpha = value;
		}
	}

	/// <summary>
	/// Moves this object under parent, keeping its local layout.
	/// </summary>
	public void SetParent(Transform parent)
	{
		transform.SetParent(parent, false);
	}

	/// <summary>
	/// Removes this object (at the end of the frame, as Destroy does); onDestroyed runs once it is
	/// on its way out.
	/// </summary>
	public void Destroy(System.Action onDestroyed)
	{
		Destroy(gameObject);
		if (onDestroyed != null)
		{
			onDestroyed();
		}
	}

	/// <summary>Removes this object (at the end of the frame).</summary>
	public void Destroy()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// A new object of that name carrying a T (for scene-wide singletons).
	/// </summary>
	public static T CreateGameObject<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Instantiates prefab under parent (keeping the prefab's local layout), sets it active or
	/// not, and returns its T.
	/// </summary>
	public static T InstantiateAt<T>(GameObject prefab, Transform parent, bool active = true) where T : Component
	{
		GameObject go = (GameObject)Instantiate(prefab, parent, false);
		go.SetActive(active);
		return go.GetComponent<T>();
	}

	/// <summary>
	/// Instantiates prefab in the main UI's staging layer (the layer for popups over the page).
	/// </summary>
	public static T InstantiateAtStaging<T>(GameObject prefab) where T : Component
	{
		return InstantiateAt<T>(prefab, Game.mainUIController.mainContentStagingLayer_RT, true);
	}
}
