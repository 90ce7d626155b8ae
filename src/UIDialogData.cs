/*
 * Turns a dialogue JSON record into display data. It resolves the speaking hero from the card
 * table and translates each message key once, at construction. A null record or an unknown hero
 * gives an instance that isValid reports as unusable, and name then returns empty text.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDialogData
{
    public UIDialogueJsonData dialogueJsonData;
    public UIHeroData heroData;
    public List<string> messages = new List<string>();

    public UIDialogData(UIDialogueJsonData dialogueJsonData) {
        this.messages = new List<string>();
        // A null record leaves an empty message list and no hero, so isValid is false.
        if (dialogueJsonData == null) return;
        this.dialogueJsonData = dialogueJsonData;
        
        this.heroData = Game.runtimeData.db.cardTable.FindByKey(dialogueJsonData.heroID);

        if (dialogueJsonData.messages != null) {
            foreach (var _message in dialogueJsonData.messages) {
                messages.Add(Translate.T(_message));
            }
        }
    }

    public bool isValid {
        get { return dialogueJsonData != null && heroData != null && messages != null && messages.Count > 0; }
    }

    public int id {
        get { return dialogueJsonData.dialogueID; }
    }

    public string name {
        get {
            // A non-empty dialogue name is translated and used instead of the hero's name.
            return isValid ? (string.IsNullOrEmpty(dialogueJsonData.name) ? heroData.name : Translate.T(dialogueJsonData.name)) : string.Empty;
        }
    }

    public string GetHeroProfileAssetName() {
        // Assumes heroData is set; check isValid first.
        return UIHeroData.GetAssetName(heroData.cardID, UIHeroData.AssetType.PROFILE);
    }

	public HeroProfile_TextureRawBundle GetHeroProfileTextureRawBundle() {
		return DLC.Loader.GetTextureRawBundle<HeroProfile_TextureRawBundle>(GetHeroProfileAssetName());
	}
}
