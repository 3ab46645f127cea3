/*
 * Keeps a static connection status that starts as Connected. A polling coroutine lowers it to
 * Disconnected when requests to a fixed address download nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InternetChecker : MonoBehaviour
{
    public static InternetChecker instance;

    public static Status appStatus;
    public enum Status
    {
        Disconnected,
        Connected,
    }

    void Start()
    {
        // A later instance leaves the existing instance and status as they are.
        if (instance != null)
        {
            return;
        }

        instance = this;

        appStatus = Status.Connected;
    }

    IEnumerator CheckConnectionToGoogle()
    {
        float testTime = 2f;
        string googleURL = "http://google.com";
        int successCount = 2;

        while (true)
        {
            // sets up the test
            WWW test = new WWW(googleURL);

            // waits two seconds
            yield return new WaitForSeconds(testTime);

            // checks to see if the test was successful
            bool success = (test.bytesDownloaded > 0);

            if (success)
            {
                successCount++;
            }
            else
            {
                successCount = 0;
            }

            // successCount starts at 2, so one success early on makes it 3 and Connected. Any
            // failure resets it to 0, and three consecutive successes are then needed.
            appStatus = successCount > 2 ? Status.Connected : Status.Disconnected;
        }
    }
}
