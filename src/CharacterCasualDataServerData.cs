/*
 * Holds one character's casual data as read from a server JSON object: an id, prefab and name,
 * four position records and a list of special prefab names. Parse reads each key from the decoded
 * dictionary and falls back to 0, empty strings or an empty list when a scalar or list key is
 * absent. It hands the nested position dictionaries to each position type's own Parse; a
 * dictionary is null when its key is missing or its value is not a dictionary. It then passes
 * everything to the constructor. Afterwards the instance is read-only through its getters, except
 * that the special prefab list is shared by reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterCasualDataServerData
{
    private int mId;
    private string mPrefab;
    private string mName;
    private DialoguePositionServerData mDialoguePosition;
    private InBattlePositionServerData mInBattlePosition;
    private ProfilePositionServerData mProfilePosition;
    private DialogueEffectPositionServerData mDialogueEffectPosition;

    /// <summary>
    /// The constructor always replaces this initial list with its argument, so a null argument
    /// leaves specialPrefab null.
    /// </summary>
    private List<string> mSpecialPrefab = new List<string>();



    public CharacterCasualDataServerData(int _id, string _prefab, string _name, DialoguePositionServerData _DialoguePosition, InBattlePositionServerData _InBattlePosition, ProfilePositionServerData _ProfilePosition, DialogueEffectPositionServerData _DialogueEffectPosition, List<string> _specialPrefab)
    {
        mId = _id;
        mPrefab = _prefab;
        mName = _name;
        mDialoguePosition = _DialoguePosition;
        mInBattlePosition = _InBattlePosition;
        mProfilePosition = _ProfilePosition;
        mDialogueEffectPosition = _DialogueEffectPosition;
        // Stores the caller's list itself, so later changes made through specialPrefab or by the
        // caller are visible on both sides.
        mSpecialPrefab = _specialPrefab;
    }

    public int id
    {
        get { return mId; }
    }

    public string prefab
    {
        get { return mPrefab; }
    }

    public string name
    {
        get { return mName; }
    }

    public DialoguePositionServerData DialoguePosition
    {
        get { return mDialoguePosition; }
    }

    public InBattlePositionServerData InBattlePosition
    {
        get { return mInBattlePosition; }
    }

    public ProfilePositionServerData ProfilePosition
    {
        get { return mProfilePosition; }
    }

    public DialogueEffectPositionServerData DialogueEffectPosition
    {
        get { return mDialogueEffectPosition; }
    }

    public List<string> specialPrefab
    {
        get { return mSpecialPrefab; }
    }
    

    /// <summary>
    /// Expects a non-null dictionary, since ContainsKey is called on it directly; a value under
    /// "prefab" or "name" that is not a string makes the cast throw.
    /// </summary>
    public static CharacterCasualDataServerData Parse(Dictionary<string, object> obj)
    {
        int _id = 0;
        if (obj.ContainsKey("id"))
        {
            _id = Parser.JsonParse<int>((obj.ContainsKey("id") ? obj["id"] : null));
        }
        //===prefab
        string _prefab = string.Empty;
        if (obj.ContainsKey("prefab"))
        {
            _prefab = (string)obj["prefab"];
        }

        //名前
        string _name = string.Empty;
        if (obj.ContainsKey("name"))
        {
            _name = (string)obj["name"];
        }
        
        

        Dictionary<string, object> _DialoguePosition_map = ((obj.ContainsKey("DialoguePosition") ? obj["DialoguePosition"] : null) as Dictionary<string, object>);
        DialoguePositionServerData _DialoguePosition = DialoguePositionServerData.Parse(_DialoguePosition_map);

        // In-battle positions come from two separate keys, normal and hurt, which are combined
        // into one record.
        Dictionary<string, object> _InBattlePosition_Normal_map = ((obj.ContainsKey("InBattleNormalPosition") ? obj["InBattleNormalPosition"] : null) as Dictionary<string, object>);
        Dictionary<string, object> _InBattlePosition_Hurt_map = ((obj.ContainsKey("InBattleHurtPosition") ? obj["InBattleHurtPosition"] : null) as Dictionary<string, object>);
        InBattlePositionServerData _InBattlePosition = InBattlePositionServerData.Parse(_InBattlePosition_Normal_map, _InBattlePosition_Hurt_map);

        Dictionary<string, object> _ProfilePosition = ((obj.ContainsKey("ProfilePosition") ? obj["ProfilePosition"] : null) as Dictionary<string, object>);
        ProfilePositionServerData _ProfilePosition_map = ProfilePositionServerData.Parse(_ProfilePosition);

        Dictionary<string, object> _DialogueEffectPosition = ((obj.ContainsKey("DialogueEffectPosition") ? obj["DialogueEffectPosition"] : null) as Dictionary<string, object>);
        DialogueEffectPositionServerData _DialogueEffectPosition_map = DialogueEffectPositionServerData.Parse(_DialogueEffectPosition);


        List<string> _specialPrefab = new List<string>();
        if (obj.ContainsKey("special"))
        {
            // A "special" value that is not a list yields null here, and the result stays empty;
            // the foreach casts each element to string, so a non-string element throws.
            List<object> _list = obj["special"] as List<object>;

            if (_list != null)
            {
                foreach (string _obj in _list)
                {
                    _specialPrefab.Add(_obj);
                }
            }
        }


        CharacterCasualDataServerData _CharacterCasualDataServerData = new CharacterCasualDataServerData(_id, _prefab, _name, _DialoguePosition, _InBattlePosition, _ProfilePosition_map, _DialogueEffectPosition_map, _specialPrefab);

        return _CharacterCasualDataServerData;
    }
}
