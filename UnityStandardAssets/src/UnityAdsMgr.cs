/*
 * Wraps Unity Ads in a singleton component that initializes the SDK when it starts, shows the
 * rewarded video placement on request and logs how each showing ended.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsMgr : MonoBehaviour {

    private string m_szGameID_Android = "YOUR_ANDROID_GAME_ID";
    private string m_szGameID_iOS = "YOUR_IOS_GAME_ID";

    private static UnityAdsMgr instance = null;
    /// <summary>
    /// Looks for an existing UnityAdsMgr in the scene first and creates a new GameObject with one
    /// only when none is found; the result is cached in instance.
    /// </summary>
    public static UnityAdsMgr Instance
    {
        get
        {
            if (instance == null)
            {
                UnityAdsMgr obj = FindObjectOfType<UnityAdsMgr>();
                if (obj == null)
                {
                    GameObject go = new GameObject("UnityAdsMgr");
                    obj = go.AddComponent<UnityAdsMgr>();
                }
                instance = obj;
            }
            return instance;
        }
    }

    // Use this for initialization
    void Start () {
        Debug.LogWarning("Log UnityAdsMgr Start");
        Advertisement.Initialize(m_szGameID_Android);
    }

    public void ShowRewardedAd()
    {
        // If the placement is not ready, including before initialization completes, nothing is
        // shown and HandleShowResult is not called.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    /// <summary>
    /// Only logs the outcome, and Finished is also sent to NGUIDebug.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                NGUIDebug.Log("UnityAds : The ad was successfully shown.");
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
