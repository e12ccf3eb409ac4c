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

/// <summary>The example's scene for the account "demo", started and run until its requests are done.</summary>
public class Game : GameScene
{
    public readonly string StartLog;

    // ServerManager reads the settings in Start, on the first frame.
    public Game(string mainHost, string fallBackHost, string cacheFolder) : base("demo")
    {
        AdsMediation.MainHost = mainHost;
        AdsMediation.FallBackHost = fallBackHost;
        Application.persistentDataPath = cacheFolder;
        ServerManager.isECPMAccessed = false;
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
