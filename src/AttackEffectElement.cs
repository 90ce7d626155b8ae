/*
 * Shows one of five element effect objects at a time, and returns the object for a given element.
 * SetElement turns on the matching field and turns off the other four, while GetObject only
 * returns a field and changes no active state.
 */
using UnityEngine;

public class AttackEffectElement : MonoBehaviour {
	public GameObject Water;
	public GameObject Fire;
	public GameObject Wood;
	public GameObject Light;
	public GameObject Dark;
	
	/// <summary>
	/// An element outside the five cases matches no branch, so each object keeps its current active
	/// state. All five fields must be assigned, because calling SetActive on an unassigned field
	/// throws.
	/// </summary>
	public void SetElement(Nature.Element element)
	{
		switch(element)
		{
		case Nature.Element.WATER:
		{
			Water.SetActive(true);
			Fire.SetActive(false);
			Wood.SetActive(false);
			Light.SetActive(false);
			Dark.SetActive(false);			
			break;
		}
		case Nature.Element.FIRE:
		{
			Water.SetActive(false);
			Fire.SetActive(true);
			Wood.SetActive(false);
			Light.SetActive(false);
			Dark.SetActive(false);
			break;
		}
		case Nature.Element.WOOD:
		{
			Water.SetActive(false);
			Fire.SetActive(false);
			Wood.SetActive(true);
			Light.SetActive(false);
			Dark.SetActive(false);
			break;
		}
		case Nature.Element.LIGHT:
		{
			Water.SetActive(false);
			Fire.SetActive(false);
			Wood.SetActive(false);
			Light.SetActive(true);
			Dark.SetActive(false);
			break;
		}
		case Nature.Element.DARK:
		{
			Water.SetActive(false);
			Fire.SetActive(false);
			Wood.SetActive(false);
			Light.SetActive(false);
			Dark.SetActive(true);
			break;
		}
		}
	}
	
	public GameObject GetObject(Nature.Element element)
	{
		switch(element)
		{
		case Nature.Element.WATER:
		{
			return Water;
		}
		case Nature.Element.FIRE:
		{
			return Fire;
		}
		case Nature.Element.WOOD:
		{
			return Wood;			
		}
		case Nature.Element.LIGHT:
		{
			return Light;
		}
		case Nature.Element.DARK:
		{
			return Dark;
		}
		}
		// Reached only for an element that matches none of the five cases, so callers get null.
		return null;
	}
}
