// Stand-in for the six ad networks' SDKs (AdMob, Unity Ads, Vungle, AdColony, AppLovin,
// Chartboost): nothing is rendered here, so it prints the ad it would show and answers whether it
// could, which it can only once initialised with an app ID or key, and for a placement ID.
using UnityEngine;

public class AdNetwork
{
    public readonly string name;
    string appId;

    public AdNetwork(string name)
    {
        this.name = name;
    }

    public void Initialize(string appId, string appSignature = null)
    {
        this.appId = appId;
        Debug.Log(name + (string.IsNullOrEmpty(appId) ? ": no app ID, not initialised" : ": initialised with " + appId + (appSignature == null ? "" : " and " + appSignature)));
    }

    public bool Show(string format, string placementId)
    {
        if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(placementId))
            return false;
        Debug.Log(name + ": showing " + format + " " + placementId);
        return true;
    }
}
