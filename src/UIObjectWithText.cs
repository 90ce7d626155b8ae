using UnityEngine;

	/// <summary>
	/// Holds the name and dialogue strings that a text-showing UI object works with.
	/// </summary>
	public class UIObjectWithText : AnimeUIBase
	{
		[HideInInspector]
		public string strCharacterNameText = string.Empty;	//name in the character field

		[HideInInspector]
		public string showingDialogueStr = string.Empty;	// dialogue in the dialogue field

		/// <summary>
		/// The full target text; showingDialogueStr holds what is shown so far.
		/// </summary>
		[HideInInspector]
		public string strDialogueText = string.Empty;		// string that should be displayed in the dialogue field

		// Use this for initialization
		public override void Awake()
		{
			base.Awake();
		}
	}
