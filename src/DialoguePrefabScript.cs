/*
 * Drives one dialogue prefab from appearing to leaving. Play stores the callbacks and content,
 * then starts ShowPrefab, which restarts any sound, plays a start animation or fades an image in,
 * runs the content's effect and may start HidePrefab. HidePrefab waits the content's delay, plays
 * an end animation or fades out, then reports completion once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DialoguePrefabScript : MonoBehaviour {
	public bool autoDisappear = true;

	private StoryDialogueHandler.ReportScriptDoneDelegate reportToHandler;
	private StoryDialogueHandler.ReportScriptPlayBGDelegate playBG;
	public AnimationClip startClip;
	public AnimationClip endClip;
	public Animation anim;
	public float myDelay = 0f;
	public ContentServerData data;
    public Image myImage;

    bool isLeaving = false;

	public void Play (StoryDialogueHandler.ReportScriptDoneDelegate _delegate, ContentServerData _data, StoryDialogueHandler.ReportScriptPlayBGDelegate _playBGdelegate = null , bool _autoDisappear = false)
	{
        isLeaving = false;
		reportToHandler = _delegate;
		data = _data;
        myDelay = _data.delay;
		playBG = _playBGdelegate;
		gameObject.SetActive (true);
		// Only ever turns auto-disappear on; passing false keeps whatever value the field already
		// had, which starts as true.
		if(_autoDisappear)
		{
			autoDisappear = true;
		}
		if (anim == null)
		{
			anim = gameObject.GetComponentInChildren<Animation> ();
        }
		StartCoroutine (ShowPrefab ());
    }

    IEnumerator ShowPrefab ()
    {
		if (anim == null)
		{
			anim = gameObject.GetComponentInChildren<Animation> ();
        }
        AudioSource sfx = gameObject.GetComponent<AudioSource>();
        if ( sfx != null)
        {
            sfx.Stop();
            sfx.Play();
        }
		if (anim != null)
		{
			if (startClip != null)
			{
				if (anim.GetClip (startClip.name) == null)
				{
					anim.AddClip (startClip, startClip.name);
				}
				anim.clip = anim.GetClip (startClip.name);
            }
            anim.Play ();
			yield return new WaitForSeconds(anim.clip.length);
        }
		else if (myImage != null)
		{
			myImage.CrossFadeAlpha (0f, 0f, true);
			myImage.CrossFadeAlpha (1f, 2f, true);
			yield return new WaitForSeconds(2f);
		}

        if (data.effect != string.Empty)
        {
            PlayEffect(data.effect);
        }

        if (autoDisappear)
        {
            StartCoroutine(HidePrefab());
        }
    }
    
	public void PrefabDisappeared()
	{
		if (reportToHandler != null)
		{
			reportToHandler ();
			// Clearing the delegate makes later calls, such as one from a click after an automatic
			// hide, do nothing, so the handler hears about this prefab only once.
			reportToHandler = null;
			transform.parent.gameObject.SetActive (false);
		}
    }

    public void PlayEffect(string effect)
    {
        string effect_ = effect.Trim().ToUpper();

        switch( effect_)
        {
            case "SCREENSHAKE":
        
                break;
               
        }



        // The prefix is searched for in the uppercased text but cut from the original, 11 being
        // the length of "BACKGROUND:"; for "background: Forest" the delegate receives "Forest".
        if( effect_.IndexOf("BACKGROUND:") > -1)
        {
            string _effect = effect.Substring(11).Trim();
            if (playBG != null)
            {
                playBG(_effect);
            }

        }
        
       

    }

	public IEnumerator HidePrefab()
	{	
        yield return new WaitForSeconds(myDelay);
		if (anim == null)
		{
			anim = gameObject.GetComponentInChildren <Animation> ();
		}
		if (anim != null && endClip != null)
		{
			AnimationClip _endClip = anim.GetClip (endClip.name);
			// When the end clip is already registered, it is played and completion is reported
			// without waiting for its length; the wait applies only after the clip is first added.
			if (_endClip != null)
			{
				anim.clip = _endClip;
				anim.Play ();
			}
			else
			{
				anim.AddClip (endClip, endClip.name);
				anim.clip = anim.GetClip (endClip.name);
				anim.Play ();
				yield return new WaitForSeconds(anim.clip.length);
            }
			PrefabDisappeared ();
		}
		else 
		{
			if (myImage != null)
			{
				myImage.CrossFadeAlpha (0f, 2f, true);
				yield return new WaitForSeconds(2f);
			}
			PrefabDisappeared ();
        }
    }
    
	public void PrefabClick()
	{
        isLeaving = true;
        AudioController.Play("Sounds/SFX Master/ogg/Dialogue/dialogue_skip");
        // The hide still waits the content's delay before the end animation starts.
        StartCoroutine(HidePrefab ());
    }
	
}
