/*
 * Singleton Unity component for rewarded video ads. GetInstance reuses an instance already in the
 * scene or builds one on a new GameObject, and Awake keeps that object across scene loads. Init,
 * playback, callbacks and destroy handling have empty bodies, so isPlayable always reports false
 * and PlayVideo never invokes its callback.
 */
using UnityEngine;
using System;

public class JalnorexMonetization : MonoBehaviour
{
    #region Singleton
    private bool isAdcolonyAvailable = false;
    private static JalnorexMonetization mInstance = null;
    public static JalnorexMonetization GetInstance()
    {
        // Lookup order is the cached field, then any instance already in the scene, then a newly
        // created one, so repeated calls return the same component.
        if (mInstance == null)
        {
            JalnorexMonetization mJalnorex = FindObjectOfType<JalnorexMonetization>();
            if (mJalnorex != null)
                mInstance = mJalnorex;
            else
                mInstance = new GameObject("JalnorexMonetization").AddComponent<JalnorexMonetization>();
        }
        return mInstance;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
    #endregion

    public void Init()
    {
    }

    /// <summary>
    /// Gets the video zone ids as string array.
    /// </summary>
    /// <returns>The video zone ids as string array.</returns>
    public string[] GetVideoZoneIdsAsStringArray()
    {
        // Only the single iOS zone id from JalnorexConfig is returned, whatever the platform.
        return new string[] { JalnorexConfig.AD_COLONY_IOS_ZONE_ID };
    }

    public bool isPlayable
    {
        get
        {
            return false;
        }
    }

    public void OnDestroy()
    {
    }

    void OnV4VCResult(bool success, string name, int amount)
    {
    }

    void OnVideoStarted()
    {
    }

    public void ShowRewardedAd()
    {
    }

    void HandleResult(bool result)
    {
    }

    private System.Action<bool> __callback;
    public void PlayVideo(Action<bool> callback)
    {
    }
}
