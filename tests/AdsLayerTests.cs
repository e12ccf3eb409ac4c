/*
 * Runs the example scene against a local HTTP server and against unreachable hosts. The tests
 * check how IDs, rankings and the ID cache reach AdsManager, which network shows each ad, how
 * purchases are reported, where pop-ups land and how the loading screen follows a scene load. Each
 * test builds a fresh Game, which runs frames until start-up requests end. xUnit makes a new
 * instance per test, so each test gets its own cache folder. ServerManager.isECPMAccessed, the
 * hosts and the build scene list are static and shared, which the assembly's no-parallel setting
 * allows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AdsLayerTests : IClassFixture<AdsApiServer>, IDisposable
{
    // What stubs/adsapi serves for the account "demo", in the order of Game.Ids.
    static readonly string[] ServedIds = { "ca-app-pub-0000~1111", "ca-app-pub-0000/2222", "ca-app-pub-0000/3333", "1234567", "vungle-app-1",
        "VUNGLE_INT-1", "VUNGLE_REW-1", "app-adcolony-1", "vz-int-1", "vz-rew-1", "applovin-sdk-key-1", "cb-app-1", "cb-signature-1",
        "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8A" };

    readonly AdsApiServer server;
    readonly string cacheFolder = Path.Combine(Path.GetTempPath(), "ads-" + Guid.NewGuid().ToString("N"));
    // ServerManager joins the folder and the file name with a backslash.
    string CacheFile => cacheFolder + "\\GameIds.xml";

    public AdsLayerTests(AdsApiServer server)
    {
        this.server = server;
    }

    public void Dispose() => File.Delete(CacheFile);

    [Fact]
    public void MainLinkIdsReachAdsManagerAndCache()
    {
        // With the fallback refused, only the main link can supply the IDs, and the cache must
        // then hold every served ID and the package name.
        Game game = new Game(server.Host, AdsApiServer.Refused, cacheFolder);

        Assert.Equal(ServedIds, game.Ids());
        string cache = File.ReadAllText(CacheFile);
        Assert.All(ServedIds, id => Assert.Contains(id, cache));
        Assert.Contains("com.demo.game", cache);
        Assert.Contains("Initialization Completed with Server Ads Ids", game.StartLog);
    }

    [Fact]
    public void FallbackLinkServesIdsAndRankingsWhenMainIsDown()
    {
        // With the main link refused, both IDs and rankings must come from the fallback host.
        Game game = new Game(AdsApiServer.Refused, server.Host, cacheFolder);

        Assert.Equal(ServedIds, game.Ids());
        Assert.Equal("[\"Vungle\",\"Unity\",\"Admob\"]", game.Ads.mediatedBanner);
    }

    [Fact]
    public void RankingsReachMediatedFields()
    {
        Game game = new Game(server.Host, server.Host, cacheFolder);

        Assert.True(ServerManager.isECPMAccessed);
        Assert.Equal("[\"Vungle\",\"Unity\",\"Admob\"]", game.Ads.mediatedBanner);
        Assert.Equal("[\"Chartboost\",\"AdColony\",\"Admob\"]", game.Ads.mediatedInterstitial);
        Assert.Equal("[\"Unity\",\"Vungle\"]", game.Ads.mediatedrewardedVideo);
    }

    [Fact]
    public void BothLinksDownLoadsCachedIdsWithoutRankings()
    {
        // The first game fills the cache folder; the second, with both hosts down, must read it
        // back.
        new Game(server.Host, server.Host, cacheFolder);
        Game offline = new Game(AdsApiServer.Refused, AdsApiServer.Refused, cacheFolder);

        Assert.Equal(ServedIds, offline.Ids());
        Assert.False(ServerManager.isECPMAccessed);
        // Rankings are not restored from the cache, so the banner ranking stays null.
        Assert.Null(offline.Ads.mediatedBanner);
        Assert.Contains("Initialization Completed with Local Saved Ids", offline.StartLog);
    }

    [Fact]
    public void BothLinksDownWithoutCacheInitialisesWithNulls()
    {
        Game offline = new Game(AdsApiServer.Refused, AdsApiServer.Refused, cacheFolder);

        // Without a cache every ID is null, so no network is initialised and the banner finds
        // none.
        Assert.All(offline.Ids(), Assert.Null);
        Assert.Contains("Initialization Completed with Local Saved Ids", offline.StartLog);
        Assert.Contains("No network could show the banner", Game.Press(offline.Panel.ShowBanner));
    }

    [Fact]
    public void BannerGoesToTopRankedNetworkWithAnId()
    {
        Game game = new Game(server.Host, server.Host, cacheFolder);

        // Vungle ranks first but has no banner ID.
        Assert.Contains("Unity: showing banner 1234567", Game.Press(game.Panel.ShowBanner));
        // With the flag cleared, Ranking ignores mediatedBanner and uses the fixed order, where
        // Admob comes first.
        ServerManager.isECPMAccessed = false;
        Assert.Contains("Admob: showing banner ca-app-pub-0000/2222", Game.Press(game.Panel.ShowBanner));
    }

    [Fact]
    public void GameScreenShowsInterstitialThroughRanking()
    {
        Game game = new Game(server.Host, server.Host, cacheFolder);

        // The pause panel leads to an interstitial; Chartboost ranks first for interstitials and
        // has a placement.
        Assert.Contains("Chartboost: showing interstitial cb-app-1", Game.Press(game.Panel.GamePausePanel));
    }

    [Fact]
    public void EachPurchaseIsAnsweredOnceUnpaid()
    {
        Game game = new Game(server.Host, server.Host, cacheFolder);
        List<string> answers = new List<string>();
        game.Ads.OnItemPurchased += (paid, product) => answers.Add(paid + " " + product);

        for (int purchase = 1; purchase <= 2; purchase++)
        {
            string log = Game.Press(() => game.Panel.PurchaseProduct("remove_ads"));
            // Single checks that each press logs the misspelt "Purchaed" line exactly once, not
            // once per extra listener.
            Assert.Single(log.Split('\n'), line => line.StartsWith("Purchaed remove_ads"));
        }
        Assert.Equal(new[] { "False remove_ads", "False remove_ads" }, answers);

        // Once the canvas's behaviours are destroyed, a purchase made straight on AdsManager must
        // log no "Purchaed" line.
        UnityEngine.Object.Destroy(game.Canvas);
        Assert.DoesNotContain("Purchaed", Game.Press(() => game.Ads.PurchaseProduct("coins")));
    }

    [Fact]
    public void PopUpsOpenUnderTheCanvas()
    {
        Game game = new Game(server.Host, server.Host, cacheFolder);

        Game.Press(game.Panel.ShowRateUsDialog);
        Game.Press(game.Panel.ShowRemoveAdsDialog);

        // After the loading text and fill bar.
        Assert.Equal(4, game.Canvas.transform.childCount);
        Assert.Equal("RateUsPopUp(Clone)", game.Canvas.transform.GetChild(2).gameObject.name);
        Assert.Equal("RemoveAdsPopUp(Clone)", game.Canvas.transform.GetChild(3).gameObject.name);
    }

    LoadingAdsManager LoadingScreen()
    {
        // The build list is static, so it is reset to a known Menu and Gameplay pair; both hosts
        // are refused because these tests need no IDs.
        SceneManager.buildScenes.Clear();
        SceneManager.buildScenes.AddRange(new[] { "Assets/Scenes/Menu.unity", "Assets/Scenes/Gameplay.unity" });
        return new Game(AdsApiServer.Refused, AdsApiServer.Refused, cacheFolder).Loading;
    }

    [Fact]
    public void LoadSceneByNameFollowsProgressAndActivates()
    {
        LoadingAdsManager loading = LoadingScreen();
        // ShowAds is set before any frame runs, from the scene name alone.
        loading.LoadScene("Gameplay");
        Assert.True(loading.ShowAds);

        List<string> texts = new List<string>();
        bool busy;
        do
        {
            busy = Engine.Frame();
            texts.Add(loading.LoadingPercentage.text);
            // ShowAds is cleared once progress passes half.
            Assert.Equal(loading.LoadingFiller.fillAmount <= 0.5f, loading.ShowAds);
        } while (busy);

        // Progress rises by 0.1 a frame up to 0.9, and activation then gives 1. That makes ten
        // frames, from "10 %" to "100 %".
        Assert.Equal(new[] { "10 %", "20 %", "30 %", "40 %", "50 %", "60 %", "70 %", "80 %", "90 %", "100 %" }, texts);
        Assert.Equal(1f, loading.LoadingFiller.fillAmount);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LoadSceneByIndexSetsShowAdsByFileName()
    {
        LoadingAdsManager loading = LoadingScreen();

        // Build index 0 is Menu.unity, whose file name gives ShowAds false.
        Game.Press(() => loading.LoadScene(0));
        Assert.False(loading.ShowAds);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        loading.LoadScene(1);
        Assert.True(loading.ShowAds);
        // The empty press only runs frames until the load started above ends.
        Game.Press(() => { });
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
    }
}
