using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero drawn as its battle coin: the hero icon in the round coin, its element, its coin size,
/// and (on request) its rarity stars. Created from its prefab inside a container.
/// </summary>
public class UIHeroCoin : iMono
{
	public const string PREFAB_PATH = "Prefabs/UI/UIHeroCoin";

	public Image icon_Image;
	public Image element_Image;
	public Image size_Image;
	public RectTransform starContainer_RT;
	public Image star_Image;

	private List<Image> stars = new List<Image>();

	public UIHeroData heroData { get; private set; }

	public static UIHeroCoin CreateAt(RectTransform container)
	{
		GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH);
		GameObject go = (GameObject)Instantiate(prefab, container, false);
		go.name = "UIHeroCoin";
		go.SetActive(true);
		UIHeroCoin heroCoin = go.GetComponent<UIHeroCoin>();
		if (heroCoin == null)
		{
			heroCoin = go.AddComponent<UIHeroCoin>();
		}
		if (container != null)
		{
			go.layer = container.gameObject.layer;
		}
		heroCoin.starContainer_RT.gameObject.SetActive(false);
		return heroCoin;
	}

	/// <summary>
	/// Shows the hero's coin; isShowElement shows its element mark on the coin. Stars stay as
	/// they were (ShowStars / HideStars).
	/// </summary>
	public void Setup(UIHeroData heroData, bool isShowElement)
	{
		this.heroData = heroData;
		icon_Image.sprite = heroData.GetSprite(UIHeroData.SpriteType.ICON);
		element_Image.gameObject.SetActive(isShowElement);
		if (isShowElement)
		{
			element_Image.sprite = heroData.elementIconSprite;
		}
		size_Image.sprite = UIResource.GetHeroSizeSprite(heroData.size);
		if (starContainer_RT.gameObject.activeSelf)
		{
			RefreshStars();
		}
	}

	/// <summary>
	/// Shows one star per rarity level of the hero.
	/// </summary>
	public void ShowStars()
	{
		starContainer_RT.gameObject.SetActive(true);
		RefreshStars();
	}

	private void RefreshStars()
	{
		int count = heroData != null ? heroData.rarity : 0;
		star_Image.gameObject.SetActive(false);
		while (stars.Count < count)
		{
			stars.Add(InstantiateAt<Image>(star_Image.gameObject, starContainer_RT));
		}
		for (int i = 0; i < stars.Count; i++)
		{
			stars[i].gameObject.SetActive(i < count);
		}
	}
}
