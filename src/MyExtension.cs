/*
 * Test extension of InfoExtendable whose methods only write an info, warning or error log message.
 */
using UnityEngine;

public class MyExtension : InfoExtendable
{
    public void DoDownload()
    {
        Debug.Log("test download");
    }
    
    public void ShowWarning()
    {
        Debug.LogWarning("you can ignore me");
    }
    
    public void ShowError()
    {
        Debug.LogError("ignore me, test error");
    }
}
