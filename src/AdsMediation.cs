namespace AdMediation
{
    /// <summary>
    /// Builds the ads API's links for an account: its ad IDs and its networks' rankings, each on the
    /// main host and on the fallback host.
    /// </summary>
    public class AdsMediation
    {
        // Base-URL settings; both default to this machine.
        public static string MainHost = "http://127.0.0.1:8701";
        public static string FallBackHost = "http://127.0.0.1:8702";

        public string GetAdsAPILink(string accountKey, bool isTestMode)
        {
            return Link(MainHost, "AdsIds", accountKey, isTestMode);
        }

        public string GetFallBackAPILink(string accountKey, bool isTestMode)
        {
            return Link(FallBackHost, "AdsIds", accountKey, isTestMode);
        }

        public string GetNetworksAPI(string accountKey, bool isTestMode)
        {
            return Link(MainHost, "Networks", accountKey, isTestMode);
        }

        public string GetFallBackNetworksAPI(string accountKey, bool isTestMode)
        {
            return Link(FallBackHost, "Networks", accountKey, isTestMode);
        }

        static string Link(string host, string api, string accountKey, bool isTestMode)
        {
            return host + (isTestMode ? "/test/" : "/live/") + api + "/" + accountKey + ".json";
        }
    }
}
