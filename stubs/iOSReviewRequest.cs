// Stand-in for the operating system's store-review prompt plug-in: prints that a review was requested.
using UnityEngine;

public static class iOSReviewRequest
{
    public static void Request() => Debug.Log("Store review requested");
}
