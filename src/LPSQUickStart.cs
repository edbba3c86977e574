/*
 * Back button that returns to the scene AppManager recorded as previous.
 */
using UnityEngine;

public class LPSQUickStart : MonoBehaviour
{
    public void BackClick()
    {
        AppManager.Singleton.LoadPreviousScene();
    }
}
