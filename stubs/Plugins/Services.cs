// Stand-ins for the EasyAnalytics plug-in (an analytics service: records and prints the tracker
// and the views sent) and Etcetera for Android (native dialogs: records and prints the alert;
// the host or a test answers it with a button's text). See README.md.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EasyAnalytics
{
    static EasyAnalytics _instance;
    public static EasyAnalytics Instance { get { return _instance ?? (_instance = new EasyAnalytics()); } }

    public string TrackingId;
    public int DispatchPeriod;
    public readonly List<string> Views = new List<string>();

    public void trackerWithTrackingId(string id)
    {
        TrackingId = id;
        Console.WriteLine("[analytics] tracker " + id);
    }

    public void setDispatchPeriod(int seconds) { DispatchPeriod = seconds; }

    public void sendView(string view)
    {
        Views.Add(view);
        Console.WriteLine("[analytics] view " + view);
    }
}

public static class EtceteraAndroid
{
    /// <summary>The open alert as title, message and buttons; null when none is open.</summary>
    public static string[] OpenAlert;

    public static void showAlert(string title, string message, string positiveButton, string negativeButton)
    {
        OpenAlert = new[] { title, message, positiveButton, negativeButton };
        Console.WriteLine("[alert] " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
    }
}

public static class EtceteraAndroidManager
{
    public static event Action<string> alertButtonClickedEvent;

    /// <summary>Answers the open alert with a button's text.</summary>
    public static void AnswerAlert(string button)
    {
        EtceteraAndroid.OpenAlert = null;
        if (alertButtonClickedEvent != null) alertButtonClickedEvent(button);
    }
}
