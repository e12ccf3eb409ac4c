using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the game's scene holds, built as Unity would load it: the AdsManager, the ServerManager with
/// the account key, and a canvas with AdsTestManager, LoadingAdsManager and its text and fill bar.
/// </summary>
public class GameScene
{
    public readonly AdsManager Ads;
    public readonly GameObject Canvas = new GameObject("Canvas");
    public readonly AdsTestManager Panel;
    public readonly LoadingAdsManager Loading;

    public GameScene(string accountKey)
    {
        Ads = new GameObject("AdsManager").AddComponent<AdsManager>();
        // Blank placeholders for the pop-up prefabs, whose art is not here.
        Ads.rateUsPopUp = new GameObject("RateUsPopUp");
        Ads.removeAdsPopUp = new GameObject("RemoveAdsPopUp");
        new GameObject("ServerManager").AddComponent<ServerManager>().accountKey = accountKey;
        Panel = Canvas.AddComponent<AdsTestManager>();
        Loading = Canvas.AddComponent<LoadingAdsManager>();
        Loading.LoadingPercentage = Child("LoadingPercentage").AddComponent<Text>();
        Loading.LoadingFiller = Child("LoadingFiller").AddComponent<Image>();
    }

    GameObject Child(string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = Canvas.transform;
        return child;
    }
}
