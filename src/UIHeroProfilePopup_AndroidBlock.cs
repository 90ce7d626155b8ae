/*
 * Destroys its own game object when KillThisBlock is called.
 */
using UnityEngine;

public class UIHeroProfilePopup_AndroidBlock : iMono
{
    public void KillThisBlock()
    {
        DestroyObject(this.gameObject);
    }
}
