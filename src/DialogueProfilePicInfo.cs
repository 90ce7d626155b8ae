using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A character's portrait in the story dialogue: the container object of one character (id),
/// its portraits by id, and the offset its art needs from the character's dialogue position.
/// </summary>
public class DialogueProfilePicInfo : MonoBehaviour
{
	public int id;
	public Vector3 offsetPosition = Vector3.zero;

	private Dictionary<int, Sprite> profiles = new Dictionary<int, Sprite>();
	private Image profileImage;

	/// <summary>The portrait shown now (0 when none was set).</summary>
	public int currentProfileId { get; private set; }

	Image image
	{
		get
		{
			if (profileImage == null)
			{
				profileImage = GetComponentInChildren<Image>(true);
				if (profileImage == null)
					profileImage = gameObject.AddComponent<Image>();
			}
			return profileImage;
		}
	}

	public void AddProfile(int profileId, Sprite sprite)
	{
		profiles[profileId] = sprite;
	}

	/// <summary>Shows the portrait added under profileId; an unknown id keeps the current one.</summary>
	public void SetProfile(int profileId)
	{
		Sprite sprite;
		if (profiles.TryGetValue(profileId, out sprite))
		{
			image.sprite = sprite;
			currentProfileId = profileId;
		}
	}

	/// <summary>The speaking character is drawn in full colour, the listening ones darker.</summary>
	public void SetSpeaking(bool speaking)
	{
		image.color = speaking ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1f);
	}
}
