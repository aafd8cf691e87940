/*
 * Waits on the title screen for Space, then hides the title objects and fires the camera's
 * ScrollDown trigger.
 */
using UnityEngine;

public class TitleScreenScript : MonoBehaviour {
    public Animator CameraAnimator;
    public GameObject[] TitleScreenObjects;

    private bool _isTitleScreen = true;
    void Update()
    {
        if (_isTitleScreen)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                foreach (var TitleScreenObject in TitleScreenObjects)
                {
                    TitleScreenObject.SetActive(false);
                }
                
                CameraAnimator.SetTrigger("ScrollDown");
                // Clearing the flag stops later Space presses from triggering the scroll again.
                _isTitleScreen = false;
            }
        }
    }
	
    
}
