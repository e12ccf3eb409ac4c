/*
 * Two serializable data holders. RootObject holds the per-network ids and keys that ServerManager
 * fills from the server's JSON or the local XML. AdsEcpm holds the banner, interstitial and
 * rewarded strings taken from the networks response.
 */
using System;


[System.Serializable]
public class RootObject
{
    public string GameBundleId;
    public string AdmobAppId;
    public string AdmobBanner;
    public string AdmobInterstitials;
    public string UnityAddKey;
    public string VungleAPlKey;
    public string VungleInterstitialReplacement;
    public string VungleRewardedReplacement;
    public string AdColonyAppId;
    public string AdColonyInterstitialZoneId;
    public string AdColonyRewardedZoneId;
    public string ApplovinSDkKey;
    public string CBAppId;
    public string CBAppSignature;
    public string Base64Key;
}

[System.Serializable]
public class AdsEcpm
{
    public string Banner;
    public string Interstitials;
    public string Rewarded;

}
