using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AdMediation;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The ads API stand-in, served from stubs/adsapi by python3 on a free loopback port.</summary>
public sealed class AdsApiServer : IDisposable
{
    readonly Process process;
    public readonly string Host;

    public AdsApiServer()
    {
        string folder = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(folder, "stubs", "adsapi")))
            folder = Path.GetDirectoryName(folder);
        int port = FreePort();
        process = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory \"{Path.Combine(folder, "stubs", "adsapi")}\"")
            { RedirectStandardError = true, RedirectStandardOutput = true });
        process.BeginErrorReadLine();
        Host = "http://127.0.0.1:" + port;
        for (int tries = 0; ; tries++)
            try
            {
                new TcpClient("127.0.0.1", port).Dispose();
                return;
            }
            catch (SocketException) when (tries < 100)
            {
                Thread.Sleep(100);
            }
    }

    /// <summary>A loopback address that refuses connections: a server that is down.</summary>
    public static string Refused => "http://127.0.0.1:" + FreePort();

    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose() => process.Kill();
}

/// <summary>The game's scene as the example builds it, started and run until its requests are done.</summary>
public class Game
{
    public readonly AdsManager Ads;
    public readonly AdsTestManager Panel;
    public readonly LoadingAdsManager Loading;
    public readonly GameObject Canvas = new GameObject("Canvas");
    public readonly string StartLog;

    public Game(string mainHost, string fallBackHost, string cacheFolder)
    {
        AdsMediation.MainHost = mainHost;
        AdsMediation.FallBackHost = fallBackHost;
        Application.persistentDataPath = cacheFolder;
        ServerManager.isECPMAccessed = false;
        Ads = new GameObject("AdsManager").AddComponent<AdsManager>();
        Ads.rateUsPopUp = new GameObject("RateUsPopUp");
        Ads.removeAdsPopUp = new GameObject("RemoveAdsPopUp");
        new GameObject("ServerManager").AddComponent<ServerManager>().accountKey = "demo";
        Panel = Canvas.AddComponent<AdsTestManager>();
        Loading = Canvas.AddComponent<LoadingAdsManager>();
        Loading.LoadingPercentage = new GameObject("LoadingPercentage").AddComponent<UnityEngine.UI.Text>();
        Loading.LoadingFiller = new GameObject("LoadingFiller").AddComponent<UnityEngine.UI.Image>();
        StartLog = Press(() => { });
    }

    /// <summary>Presses a button, runs frames until all is done, and returns what was logged.</summary>
    public static string Press(Action button)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            button();
            for (int frame = 0; Engine.Frame(); frame++)
            {
                Assert.True(frame < 1000, "frames never ended");
                Thread.Sleep(5);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    public string[] Ids() => new[] { Ads.admobAppId, Ads.admobBannerId, Ads.admobInterstitialId, Ads.UnityAdsId, Ads.vungleAndroidAppID,
        Ads.vungleInterstitialPlacement, Ads.vungleRewardedPlacement, Ads.adColonyAppID, Ads.adColonyinterstialZoneId,
        Ads.adColonyrewardedZoneId, Ads.applovinSdkKey, Ads.chartboostAppID, Ads.chartboostAppSignature, Ads.base64Key };
}
