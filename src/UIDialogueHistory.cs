/*
 * Builds a log of played dialogue lines under t_content. StoryDialogueHandler calls AddItem for
 * each played entry, and AddItem instantiates a name label (or a narrator label), a text label and
 * a spacer from template objects, then decodes their text. Whether the log is visible is held in
 * isHistoryShown; Show and Hide toggle it, and Show also ends fast-forward on dialogueParent.
 */
using System;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

public class UIDialogueHistory : MonoBehaviour
{
	public GameObject go_name;
	public GameObject go_script;
	public GameObject go_space;
	public GameObject go_narrator;
	public Transform t_content;

	private float currentTextPosition;

	public StoryDialogueHandler dialogueParent;

	private bool isHistoryShown = false;

	public void Show()
	{
		isHistoryShown = true;
		dialogueParent.fastForwardEnd();
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		isHistoryShown = false;
		gameObject.SetActive(false);
	}

	public void AddItem(StoryServerData data)
	{
		// The object is activated while the new labels are created and attached, then returned to
		// the state held in isHistoryShown at the end.
		gameObject.SetActive(true);

		string strScriptText = string.Empty;

		// Entries of any type other than SCRIPT add nothing.
		if (data.type.Trim().ToUpper() == "SCRIPT")
		{
			GameObject scriptText = null;
			GameObject spaceText = (GameObject)Instantiate(go_space);

			// A line with charID 0 and a blank name counts as narration: it uses the narrator
			// template and gets no name label.
			if (data.charID == 0 && data.charName.Trim() == string.Empty)
			{
				scriptText = (GameObject)Instantiate(go_narrator);
			}
			else
			{
				GameObject nameText = (GameObject)Instantiate(go_name);

				string characterName = data.charName;
				// Names and lines are URL-unescaped, then entity-decoded; &amp; comes last so text
				// such as "&amp;lt;" ends up as "&lt;", not "<".
				characterName = WWW.UnEscapeURL(characterName, Encoding.UTF8);
				characterName = characterName.Replace("\\n", "\n");
				characterName = characterName.Replace("&lt;", "<");
				characterName = characterName.Replace("&gt;", ">");
				characterName = characterName.Replace("&quot;", "\"");
				characterName = characterName.Replace("&amp;", "&");
				// This runs after entity decoding, so both <player> and &lt;player&gt; become the
				// username.
				characterName = characterName.Replace("<player>", ServerConnection.GetInstance().username);

				nameText.GetComponent<UnityEngine.UI.Text>().text = characterName;
				nameText.transform.SetParent(t_content);

				scriptText = (GameObject)Instantiate(go_script);
				// SetParent keeps the world transform by default, so scale is reset to 1 and the
				// left and right offsets are set to 0 to put those edges on the anchors, keeping
				// only the vertical offsets.
				nameText.transform.localScale = Vector3.one;
				nameText.GetComponent<RectTransform>().offsetMin = new Vector2(0, nameText.GetComponent<RectTransform>().offsetMin.y);
				nameText.GetComponent<RectTransform>().offsetMax = new Vector2(0, nameText.GetComponent<RectTransform>().offsetMax.y);
			}

			foreach (ContentServerData i in data.content)
			{
				string scriptPart = i.script;

				scriptPart = WWW.UnEscapeURL(scriptPart, Encoding.UTF8);
				scriptPart = scriptPart.Replace("\\n", "\n");
				scriptPart = scriptPart.Replace("&lt;", "<");
				scriptPart = scriptPart.Replace("&gt;", ">");
				scriptPart = scriptPart.Replace("&quot;", "\"");
				scriptPart = scriptPart.Replace("&amp;", "&");
				scriptPart = scriptPart.Replace("<player>", ServerConnection.GetInstance().username);

				// Rows are joined with no separator; line breaks come only from \n in the text.
				strScriptText += scriptPart;
			}

			scriptText.GetComponent<UnityEngine.UI.Text>().text = strScriptText;
			scriptText.transform.SetParent(t_content);

			// The spacer is attached last, so each entry reads name, text, spacer in child order.
			spaceText.transform.SetParent(t_content);

			scriptText.transform.localScale = Vector3.one;
			spaceText.transform.localScale = Vector3.one;

			scriptText.GetComponent<RectTransform>().offsetMin = new Vector2(0, scriptText.GetComponent<RectTransform>().offsetMin.y);
			scriptText.GetComponent<RectTransform>().offsetMax = new Vector2(0, scriptText.GetComponent<RectTransform>().offsetMax.y);

			spaceText.GetComponent<RectTransform>().offsetMin = new Vector2(0, spaceText.GetComponent<RectTransform>().offsetMin.y);
			spaceText.GetComponent<RectTransform>().offsetMax = new Vector2(0, spaceText.GetComponent<RectTransform>().offsetMax.y);
		}

		gameObject.SetActive(isHistoryShown);
	}
}
