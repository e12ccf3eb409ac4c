/*
 * Keeps the ad IDs and mediated rankings that other scripts set on it, and turns calls from game
 * screens into ad showings, purchases and pop-ups. Awake publishes the instance in Instance.
 * InitializeValviVo must run before PurchaseProduct, because billing is created only there. Every
 * banner and interstitial goes through Show, which tries networks in Ranking's order and stops at
 * the first that accepts. A mediated ranking counts only while ServerManager.isECPMAccessed is
 * set; otherwise the fixed order of networks applies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The ad layer's singleton: holds the IDs and rankings that ServerManager hands over, shows a
/// banner or an interstitial on the best-ranked network that can, sells in-app products and opens
/// the pop-ups on the canvas.
/// </summary>
public class AdsManager : MonoBehaviour {

    public static AdsManager Instance;

    public string admobAppId;
    public string admobBannerId;
    public string admobInterstitialId;
    public string UnityAdsId;
    public string vungleAndroidAppID;
    public string vungleInterstitialPlacement;
    public string vungleRewardedPlacement;
    public string adColonyAppID;
    public string adColonyinterstialZoneId;
    public string adColonyrewardedZoneId;
    public string applovinSdkKey;
    public string chartboostAppID;
    public string chartboostAppSignature;
    public string base64Key;

    // JSON arrays of network names, best first, as GetAdsEcpm hands them over.
    public string mediatedBanner;
    public string mediatedInterstitial;
    public string mediatedrewardedVideo;

    public GameObject rateUsPopUp;
    public GameObject removeAdsPopUp;

    public event Action<bool, string> OnItemPurchased;

    // In the order in which RootObject lists them, the ranking used until the server's is fetched.
    readonly AdNetwork[] networks = { new AdNetwork("Admob"), new AdNetwork("Unity"), new AdNetwork("Vungle"),
        new AdNetwork("AdColony"), new AdNetwork("Applovin"), new AdNetwork("Chartboost") };
    Billing billing;
    GameObject canvas;

    void Awake()
    {
        Instance = this;
    }

    public void SetEvent(string message)
    {
        Debug.Log("AdsManager: " + message);
    }

    public void InitializeValviVo()
    {
        // Indexes 0 to 5 must match the order of placementIds that ShowBanner and ShowInterstitial
        // pass to Show.
        networks[0].Initialize(admobAppId);
        networks[1].Initialize(UnityAdsId);
        networks[2].Initialize(vungleAndroidAppID);
        networks[3].Initialize(adColonyAppID);
        networks[4].Initialize(applovinSdkKey);
        networks[5].Initialize(chartboostAppID, chartboostAppSignature);
        billing = new Billing(base64Key);
    }

    public void ShowBanner()
    {
        // Vungle, AdColony and Chartboost get null here, so they have no banner placement to show.
        Show("banner", mediatedBanner, admobBannerId, UnityAdsId, null, null, applovinSdkKey, null);
    }

    public void OnLoading() { ShowInterstitial(); }
    public void OnGamePause() { ShowInterstitial(); }
    public void OnGameFail() { ShowInterstitial(); }
    public void OnGameComplete() { ShowInterstitial(); }
    public void OnMoreGames() { ShowInterstitial(); }
    public void OnExitScreen() { ShowInterstitial(); }
    public void OnReplayButton() { ShowInterstitial(); }
    public void OnHomeButton() { ShowInterstitial(); }
    public void OnSettingsScreen() { ShowInterstitial(); }

    void ShowInterstitial()
    {
        // For Unity, AppLovin and Chartboost, the app ID or key serves as the placement. With
        // Chartboost ranked first, this logs "Chartboost: showing interstitial cb-app-1".
        Show("interstitial", mediatedInterstitial, admobInterstitialId, UnityAdsId, vungleInterstitialPlacement,
            adColonyinterstialZoneId, applovinSdkKey, chartboostAppID);
    }

    // placementIds stand in the order of networks.
    void Show(string format, string mediated, params string[] placementIds)
    {
        foreach (string network in Ranking(mediated))
        {
            // A name missing from networks gives -1 and is skipped.
            int i = Array.FindIndex(networks, n => n.name == network);
            if (i >= 0 && networks[i].Show(format, placementIds[i]))
                return;
        }
        SetEvent("No network could show the " + format);
    }

    IEnumerable<string> Ranking(string mediated)
    {
        List<string> names = new List<string>();
        if (ServerManager.isECPMAccessed && !string.IsNullOrEmpty(mediated))
        {
            JSONNode ranking = JSON.Parse(mediated);
            // Reads until an index gives a null string. For example, ["Vungle","Unity","Admob"]
            // yields three names, and a JSON value that is not an array yields none.
            for (int i = 0; (string)ranking[i] != null; i++)
                names.Add((string)ranking[i]);
        }
        // An empty list falls back to the fixed order, so an empty array acts like no ranking.
        return names.Count > 0 ? names : Array.ConvertAll(networks, n => n.name);
    }

    public void PurchaseProduct(string productID)
    {
        bool result = billing.Purchase(productID);
        // Subscribers hear of every purchase, paid or not, with its product ID.
        OnItemPurchased?.Invoke(result, productID);
    }

    public void SetCanvas(GameObject canvas)
    {
        this.canvas = canvas;
    }

    public void ShowRateUsPopUp()
    {
        OpenPopUp(rateUsPopUp);
    }

    public void ShowRemoveAdsPopUp()
    {
        OpenPopUp(removeAdsPopUp);
    }

    void OpenPopUp(GameObject popUp)
    {
        // SetCanvas must have been called first; the clone is parented under the canvas.
        SetEvent(Instantiate(popUp, canvas.transform).name + " opened on " + canvas.name);
    }
}
