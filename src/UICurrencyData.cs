/*
 * Pairs a currency or asset type with a cost for display and purchase checks. It wraps a UserAsset
 * built either directly from an asset type or parsed from a currency type. Names, suffix, sprite
 * and messages come through that asset, and affordability compares the cost with the holding the
 * asset reports.
 */
using System;

using UnityEngine;

public class UICurrencyData
{
    public UserAsset userAsset;

    public UICurrencyData(UserAsset.Type assetType, long cost) {
        userAsset = new UserAsset(assetType, cost);
    }
    
    public UICurrencyData(UserDefine.CurrencyType currencyType, long cost) {
        userAsset = UserAsset.Parse(currencyType, cost);
    }

    public UserAsset.Type type {
        get { return userAsset.type; }
    }

    public long cost {
        get { return userAsset.quantity; }
    }

    public string name {
        get { return userAsset.title; }
    }

    public string fullName {
        get { return Translate.T("USERASSET_FULLNAME", name, cost.ToNumberString(), suffix); }
    }

    public string userHoldingDescription {
        get { return Translate.T("USERASSET_USERHOLDING_DESCRIPTION", new UserAsset(type, userHoldingCount).titleFull); }
    }

    public string suffix {
        get { return userAsset.suffix; }
    }

    public Sprite sprite {
        get {
            // Coins and diamonds use the type icon for quantity 0, so their icon does not vary
            // with the cost; other types use the asset's own sprite.
            if (userAsset.type == UserAsset.Type.COIN) return UserAsset.GetIconSprite(userAsset.type, 0);
            if (userAsset.type == UserAsset.Type.DIAMOND) return UserAsset.GetIconSprite(userAsset.type, 0);
            return userAsset.sprite;
        }
    }

    public bool isEnough {
        get {
            // A zero or negative cost is always affordable; otherwise, e.g. cost 100 with 80 held,
            // the check fails.
            if (cost <= 0) return true;
            return userHoldingCount >= cost;
        }
    }

    public string audioRes {
        get {
            // Friend points share the diamond sound, and unlisted types fall back to the buy/sell
            // sound.
            switch (userAsset.type) {
            case UserAsset.Type.COIN: return "Sounds/SFX Master/ogg/UI/General/UI_buy_sell_button";
            case UserAsset.Type.FRIEND_POINT: return "Sounds/SFX Master/ogg/UI/Shop/diamond";
            case UserAsset.Type.DIAMOND: return "Sounds/SFX Master/ogg/UI/Shop/diamond";
            case UserAsset.Type.CANDY: return "Sounds/SFX Master/ogg/GamePlay/Characters/enemy_seed_drop";
            }
            return "Sounds/SFX Master/ogg/UI/General/UI_buy_sell_button";
        }
    }

    public string insufficientMessage {
        get {
            // Uses the generic message when either name text is empty, otherwise the detailed
            // message with both.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(fullName))
                return Translate.T("ALERT_INSUFFICIENT_ASSET");
            return Translate.T("ALERT_INSUFFICIENT_ASSET2", name, fullName);
        }
    }

    public long userHoldingCount {
        get {
            return userAsset.userHoldingCount;
        }
    }
}
