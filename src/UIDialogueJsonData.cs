/*
 * Serializable dialogue record; its defaults keep name and messages non-null.
 */
using System;
using UnityEngine;

[Serializable]
public class UIDialogueJsonData : JsonBase
{
    public int dialogueID;
    public int heroID;
    public string name = string.Empty;
    public string[] messages = new string[0];
}
