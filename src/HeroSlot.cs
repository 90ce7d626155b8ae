/*
 * Holds the images and labels of one character slot and switches it between a dimmed selected look
 * (all four images at 0.5 grey) and full colour. SetSelect and SetUnselect return early when
 * already in that state, and images that are not assigned are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroSlot : MonoBehaviour {

	public Image elementIcon;
	public Image charIcon;
	public Image bg;
	public tk2dTextMesh label;
	public Image FavIcon;
	public tk2dTextMesh starLabel;
	public Animation anim;
	public tk2dTextMesh number;
	public Image numberBg;
	public bool selected;

	public int parentOrder = 11;

	/// <summary>
	/// True maps to the undimmed look and false to the dimmed one.
	/// </summary>
	public void SetEnable(bool enable) {
		if (enable) {
			SetUnselect ();
		} else {
			SetSelect ();
		}
	}

	public void SetSelect() {
		if (selected) {
			return;
		}
		selected = true;

		float color = 0.5f;
		if (charIcon)
			charIcon.color = new Color (color, color, color);
		if (bg)
			bg.color = new Color (color, color, color);
		if (elementIcon)
			elementIcon.color = new Color (color, color, color);
		if (FavIcon)
			FavIcon.color = new Color (color, color, color);
	}

	public void SetUnselect() {
		if (!selected) {
			return;
		}
		selected = false;

		float color = 1f;
		if (charIcon)
			charIcon.color = new Color (color, color, color);
		if (bg)
			bg.color = new Color (color, color, color);
		if (elementIcon)
			elementIcon.color = new Color (color, color, color);
		if (FavIcon)
			FavIcon.color = new Color (color, color, color);
	}

	/// <summary>
	/// An id of -1 leaves the number text unchanged; the selected parameter hides the field and
	/// only decides the dimming.
	/// </summary>
	public void SetNum(bool active, bool selected, int id = -1) {
		if (active) {
			numberBg.gameObject.SetActive (true);
			number.gameObject.SetActive (true);
			if (id != -1) {
				number.text = string.Empty + id;
			}
		} else {
			numberBg.gameObject.SetActive (false);
			number.gameObject.SetActive (false);
		}
		if (selected) {
			SetSelect ();
		} else {
			SetUnselect ();
		}
	}

	/// <summary>
	/// Restores full colour and hides the number badge; missing badge parts are skipped.
	/// </summary>
	public void Reset() {
		SetUnselect ();
		if (numberBg) {
			numberBg.gameObject.SetActive (false);
		}
		if (number) {
			number.gameObject.SetActive (false);
		}
	}
}
