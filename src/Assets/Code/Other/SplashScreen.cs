/*
 * After a one-second delay, loads the Game scene asynchronously and fills the loading bar with its
 * progress each frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace IxveRio.DigDig.Assets.Code.Other
{
    public class SplashScreen : MonoBehaviour
    {
        public Image LoadingBar;

        private AsyncOperation _async;

	    void Start ()
	    {
            // The frame rate cap of 30 is set right away, before the delayed load starts.
            Invoke("LateStartCoroutine", 1f);
            Application.targetFrameRate = 30;
	    }

        private void LateStartCoroutine()
        {
            StartCoroutine(Load());   
        }

	    private IEnumerator Load()
	    {
            _async = Application.LoadLevelAsync("Game");
            while (!_async.isDone)
            {
                LoadingBar.fillAmount = _async.progress;
                yield return null;
            }
	    }
    }
}
