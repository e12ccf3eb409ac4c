/*
 * Forwards UI calls to the AdsManager singleton, so ad placements and purchases can be triggered
 * from scene buttons. Start passes this GameObject to SetCanvas and subscribes to purchase
 * results, and OnDestroy removes that subscription. Each public method with a body makes exactly
 * one AdsManager.Instance call, and bodyless ones do nothing.
 */
using UnityEngine;

public class AdsTestManager : MonoBehaviour {

	// Use this for initialization
    void Start()
    {
        AdsManager.Instance.SetCanvas(gameObject);
        // The subscription here pairs with the removal in OnDestroy; without that removal the
        // singleton's event would keep a reference to this component and call its handler after
        // destruction.
        AdsManager.Instance.OnItemPurchased += Instance_OnItemPurchased;
	}
	
    public void ShowBanner()
    {
        AdsManager.Instance.ShowBanner();
    }
    public void ShowAdmobInterstitial()
    {

    }

    public void ShowAdmobRewardBasedVideo()
    {

    }

    public void ShowUnitySkippable()
    {

    }

    public void ShowUnityRewardedVideo()
    {

    }

    public void EveryLoadingScreen()
    {
        AdsManager.Instance.OnLoading();
    }
    public void GamePausePanel()
    {
        AdsManager.Instance.OnGamePause();
    }
    public void GameFailPanel()
    {
        AdsManager.Instance.OnGameFail();
    }
    public void GameCompletePanel()
    {
        AdsManager.Instance.OnGameComplete();
    }
    public void MoreGameExitPanel()
    {
        AdsManager.Instance.OnMoreGames();
    }
    public void ExitGamePanel()
    {
        AdsManager.Instance.OnExitScreen();
    }
    public void ReplayButton()
    {
        AdsManager.Instance.OnReplayButton();
    }

    public void HomeButton()
    {
        AdsManager.Instance.OnHomeButton();
    }

    public void SettingsGamePanel()
    {
        AdsManager.Instance.OnSettingsScreen();
    }

    public void ShowChartBoost_Interstitial()
    {

    }

    public void ShowChartBoost_RewardedVideo()
    {

    }

    public void PurchaseProduct(string InAppID)
    {
       // The id is passed on unchanged, and the outcome arrives later through OnItemPurchased.
       AdsManager.Instance.PurchaseProduct(InAppID);
    }

    void OnDestroy()
    {
        // This assumes AdsManager.Instance still exists when this object is destroyed, because it
        // is dereferenced without a check.
        AdsManager.Instance.OnItemPurchased -= Instance_OnItemPurchased;
    }

    /// <summary>
    /// The handler only logs the product id; the success flag in _result is not read.
    /// </summary>
    private void Instance_OnItemPurchased(bool _result, string _productID)
    { 
        Debug.Log("Purchaed " + _productID);
    }

    public void GetLocalizedPrice(string InAppID)
    {
    }

    public void ShowRateUsDialog()
    {
        AdsManager.Instance.ShowRateUsPopUp();
    }

    public void ShowRemoveAdsDialog()
    {
        AdsManager.Instance.ShowRemoveAdsPopUp();
    }

    public void ShowVungleInterstitial()
    {

    }

    public void ShowVungleRewarded()
    {

    }

    public void PlayAdcolonyAd()
    {

    }

    public void ShowApplovinInterstitital()
    {

    }

    public void ShowApplovinBanner()
    {

    }

    public void ShowApplovinReawrded()
    {

    }
}
