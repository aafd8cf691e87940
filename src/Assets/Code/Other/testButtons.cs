/*
 * Logs Click to the console whenever Test is called.
 */
using UnityEngine;

public class testButtons : MonoBehaviour {
    public void Test()
    {
        Debug.Log("Click");
    }
}
