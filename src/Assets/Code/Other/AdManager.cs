/*
 * Initializes Unity Ads on Awake with the Inspector game ID, not in test mode, and shows a
 * rewarded video when asked.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace IxveRio.DigDig.Assets.Code.Other
{
    public class AdManager : MonoBehaviour
    {
        public string UnityAdsGameID;

        void Awake()
        {
            if (Advertisement.isSupported)
            {
                Advertisement.Initialize(UnityAdsGameID, false);
            }
            else
            {
                Debug.Log("Unity Ads: platform not supported. Initialization failed.");
            }
        }

        public void ShowRewardedVideo(Action<ShowResult> showResultCallback)
        {
            // If no ad is ready, nothing is shown and the callback is not called.
            if (Advertisement.IsReady())
            {
                var options = new ShowOptions { resultCallback = showResultCallback };
                Advertisement.Show(null, options);
            }
        }
    }
}
