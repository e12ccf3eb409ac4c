/*
 * Fetches the ad ids at start-up, with a main link and one fallback link, and pushes them into
 * AdsManager before initializing it. On success the JSON is copied into root_obj, saved as XML
 * under persistentDataPath, and the ECPM request is started. On failure root_obj is filled from
 * that saved XML instead. State moves in steps: LoadXML and CreateXML carry text between the file
 * and _data, SerializeObject and DeserializeObject carry it between _data and myData, and
 * SaveAdsIDs and LoadAdsIDs copy fields between myData and root_obj.
 */
using UnityEngine;
using System.Collections;  
using System.IO;  
using System.Text;  
using System.Xml.Serialization;
using System.Xml;
using SimpleJSON;
using AdMediation;

public class ServerManager : MonoBehaviour {

    /// <summary>
    /// The field is static, so every instance shares it, and it turns true only after a networks
    /// response without errors.
    /// </summary>
    [HideInInspector]
    public static bool isECPMAccessed = false;

    public string accountKey;
    private string URL;
    private string NetWorksAPI;
    [HideInInspector]
    public bool isTestMode;

    /// <summary>
    /// This object builds every request link from accountKey and isTestMode.
    /// </summary>
    AdsMediation adsMediation = new AdsMediation();

    [HideInInspector]
    public RootObject root_obj;

    [HideInInspector]
    public AdsEcpm ECPM;

    string _FileLocation;
    string _FileName;
    [SerializeField]  
    public Data myData;  
    string _data;

    Texture2D targetTexture;
	// Use this for initialization
	void Start ()
    {
        // The assignment overrides any serialized value, so links are always built with test mode
        // off.
        isTestMode = false;
        _FileLocation = Application.persistentDataPath;
        _FileName = "GameIds.xml";
        // The nested network members are structs, so a new Data already has writable fields, which
        // SaveAdsIDs depends on.
        myData = new Data();
        StartCoroutine(HitUrl());
	}

    IEnumerator HitUrl()
    {
        URL = adsMediation.GetAdsAPILink(accountKey,isTestMode);
        // The networks link is kept in a field because GetAdsEcpm reads it later.
        NetWorksAPI = adsMediation.GetNetworksAPI(accountKey, isTestMode);
        Debug.Log("URL = " + URL);
        Debug.Log("NetWorksAPI = " + NetWorksAPI);
        WWW www = new WWW(URL);
        yield return www;

        // There is exactly one retry, with the fallback link, and www is replaced so the next
        // check sees the fallback result.
        if (!string.IsNullOrEmpty(www.error))
        {
            URL = adsMediation.GetFallBackAPILink(accountKey, isTestMode);
            www = new WWW(URL);
            yield return www;
        }

        // If both requests fail, ids come from the saved XML. When no file exists, root_obj keeps
        // its current values, and those are what SetAdsIds pushes.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            AdsManager.Instance.SetEvent(www.error + ". So, Loading AdsIDs from local XML");
            LoadAdsIDs();
            SetAdsIds();
            AdsManager.Instance.InitializeValviVo();
            Debug.Log("Initialization Completed with Local Saved Ids");
        }
        else if (www != null)
        {
            print(www.text);
            // Every id is read from the "UserApp" object, and some keys differ from the field
            // names; for example "InterstitialsPlacementId" fills VungleInterstitialReplacement.
            JSONNode AdsIdsResponse = JSON.Parse(www.text);
            root_obj.AdmobAppId = (string)AdsIdsResponse["UserApp"]["AdmobAppId"];
            root_obj.AdmobBanner = (string)AdsIdsResponse["UserApp"]["AdmobBanner"];
            root_obj.AdmobInterstitials = (string)AdsIdsResponse["UserApp"]["AdmobInterstitials"];
            root_obj.UnityAddKey = (string)AdsIdsResponse["UserApp"]["UnityAddKey"];
            root_obj.VungleAPlKey = (string)AdsIdsResponse["UserApp"]["VungleAPlKey"];
            root_obj.VungleInterstitialReplacement = (string)AdsIdsResponse["UserApp"]["InterstitialsPlacementId"];
            root_obj.VungleRewardedReplacement = (string)AdsIdsResponse["UserApp"]["RewardedPlacementId"];
            root_obj.AdColonyAppId = (string)AdsIdsResponse["UserApp"]["AdColonyAPPId"];
            root_obj.AdColonyInterstitialZoneId = (string)AdsIdsResponse["UserApp"]["InterstitialsZoneId"];
            root_obj.AdColonyRewardedZoneId = (string)AdsIdsResponse["UserApp"]["RewardedZoneId"];
            root_obj.ApplovinSDkKey = (string)AdsIdsResponse["UserApp"]["ApplovinSDkKey"];
            root_obj.CBAppId = (string)AdsIdsResponse["UserApp"]["CBAppId"];
            root_obj.CBAppSignature = (string)AdsIdsResponse["UserApp"]["CBAppSignature"];
            root_obj.Base64Key = (string)AdsIdsResponse["UserApp"]["Base64Key"];
            root_obj.GameBundleId = (string)AdsIdsResponse["UserApp"]["GameBundleId"];
            AdsManager.Instance.SetEvent("Main URL Accessed, Saving Ids to Local XML");
            // Saving comes first so a later offline start can load these ids. GetAdsEcpm runs as a
            // coroutine, so its values may arrive after initialization.
            SaveAdsIDs();
            SetAdsIds();
            StartCoroutine("GetAdsEcpm");
            AdsManager.Instance.InitializeValviVo();
            Debug.Log("Initialization Completed with Server Ads Ids");
            
      
        }
    }

    /// <summary>
    /// Copies every root_obj field into the matching AdsManager field, and both branches of HitUrl
    /// use it.
    /// </summary>
    private void SetAdsIds ()
    {
        AdsManager.Instance.admobAppId = root_obj.AdmobAppId;
        AdsManager.Instance.admobBannerId = root_obj.AdmobBanner;
        AdsManager.Instance.admobInterstitialId = root_obj.AdmobInterstitials;
        AdsManager.Instance.UnityAdsId = root_obj.UnityAddKey;

        AdsManager.Instance.vungleAndroidAppID = root_obj.VungleAPlKey;
        AdsManager.Instance.vungleInterstitialPlacement = root_obj.VungleInterstitialReplacement;
        AdsManager.Instance.vungleRewardedPlacement = root_obj.VungleRewardedReplacement;

        AdsManager.Instance.adColonyAppID = root_obj.AdColonyAppId;
        AdsManager.Instance.adColonyinterstialZoneId = root_obj.AdColonyInterstitialZoneId;
        AdsManager.Instance.adColonyrewardedZoneId = root_obj.AdColonyRewardedZoneId;
        AdsManager.Instance.applovinSdkKey = root_obj.ApplovinSDkKey;

        AdsManager.Instance.chartboostAppID = root_obj.CBAppId;
        AdsManager.Instance.chartboostAppSignature = root_obj.CBAppSignature;

        AdsManager.Instance.base64Key = root_obj.Base64Key;

        
    }

    IEnumerator GetAdsEcpm()
    {
        WWW Www = new WWW(NetWorksAPI);

        yield return Www;

        if (!string.IsNullOrEmpty(Www.error))
        {
            // The fallback link is stored in URL, replacing the ids link used earlier.
            URL = adsMediation.GetFallBackNetworksAPI(accountKey, isTestMode);
            Www = new WWW(URL);
            yield return Www;
        }

        if(!string.IsNullOrEmpty(Www.error))
        {
            Debug.LogError(Www.error);
            AdsManager.Instance.SetEvent(Www.error + ", ECPM values are not fetched from server");
        }
        else if (Www != null)
        {
            AdsManager.Instance.SetEvent("ECPM values are fetched from server");
            print(Www.text);
            JSONNode ECPMAdsResponse = JSON.Parse(Www.text);
            // The flag is set before the ECPM fields are read.
            isECPMAccessed = true;
            print("Count :" + ECPMAdsResponse["UserApp"][0].ToString());
            // These use ToString rather than the string cast used in HitUrl, so the node's JSON
            // text form is what gets stored.
            ECPM.Banner = ECPMAdsResponse["NetworkName"]["Banner"].ToString();
            ECPM.Interstitials = ECPMAdsResponse["NetworkName"]["Interstitials"].ToString();
            ECPM.Rewarded = ECPMAdsResponse["NetworkName"]["Rewarded"].ToString();

            // The three strings go to AdsManager's mediated fields.
            AdsManager.Instance.mediatedBanner = ECPM.Banner;
            AdsManager.Instance.mediatedInterstitial = ECPM.Interstitials;
            AdsManager.Instance.mediatedrewardedVideo = ECPM.Rewarded;
            print("ECPM.Banner " + ECPM.Banner);


        }
    }

    private string UTF8ByteArrayToString(byte[] characters)
    {
        // new UTF8Encoding() with no arguments emits no byte-order mark when encoding.
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetString(characters);
    }

    private byte[] StringToUTF8ByteArray(string pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetBytes(pXmlString);
    }

    /// <summary>
    /// The serializer is fixed to typeof(Data), so pObject has to be a Data instance.
    /// </summary>
    private string SerializeObject(object pObject)
    {
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer xs = new XmlSerializer(typeof(Data));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        xs.Serialize(xmlTextWriter, pObject);
        // The written bytes are UTF-8 with a declaration, read back in DeserializeObject.
        return UTF8ByteArrayToString(memoryStream.ToArray());
    }  

    private object DeserializeObject(string pXmlizedString)
    {
        // This reverses SerializeObject: the text is turned back into UTF-8 bytes and read as a
        // Data.
        XmlSerializer xs = new XmlSerializer(typeof(Data));
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
        return xs.Deserialize(memoryStream);
    } 

    void CreateXML()  
    {
        StreamWriter writer;  
        // Any existing file is deleted and rewritten, so only the latest _data is kept.
        FileInfo t = new FileInfo(_FileLocation + "\\" + _FileName);  
        if (!t.Exists)  
        {  
            writer = t.CreateText();  
        }  
        else  
        {  
            t.Delete();  
            writer = t.CreateText();  
        }  
        writer.Write(_data);  
        writer.Close();  
    }  
  
    void LoadXML()  
    {  
       // A missing file leaves _data empty, which LoadAdsIDs treats as nothing saved.
       if (!File.Exists(_FileLocation + "\\" + _FileName))
       {
           _data = string.Empty;
           return;
       }
       StreamReader r = File.OpenText(_FileLocation + "\\" + _FileName);  
       _data = r.ReadToEnd();  
       r.Close();  
    }

    public void SaveAdsIDs() 
    {
        // Fields go into the nested structs through field access on myData, so each assignment
        // changes myData itself and not a copy.
        myData.GameBundleId = root_obj.GameBundleId;
        myData.admobNetwork.AdmobAppId = root_obj.AdmobAppId;
        myData.admobNetwork.AdmobBanner = root_obj.AdmobBanner;
        myData.admobNetwork.AdmobInterstitials = root_obj.AdmobInterstitials;
        myData.unityNetwork.UnityAddKey = root_obj.UnityAddKey;
        myData.vungleNetwork.VungleAPlKey = root_obj.VungleAPlKey;
        myData.vungleNetwork.VungleInterstitialReplacement = root_obj.VungleInterstitialReplacement;
        myData.vungleNetwork.VungleRewardedReplacement = root_obj.VungleRewardedReplacement;
        myData.adColonyNetwork.AdColonyAppId = root_obj.AdColonyAppId;
        myData.adColonyNetwork.AdColonyInterstitialZoneId = root_obj.AdColonyInterstitialZoneId;
        myData.adColonyNetwork.AdColonyRewardedZoneId = root_obj.AdColonyRewardedZoneId;
        myData.applovinNetwork.ApplovinSDkKey = root_obj.ApplovinSDkKey;
        myData.chartboostNetwork.CBAppId = root_obj.CBAppId;
        myData.chartboostNetwork.CBAppSignature = root_obj.CBAppSignature;
        myData.inAppData.Base64Key = root_obj.Base64Key;

        // The file is written only after serialization has filled _data.
        _data = SerializeObject(myData);  
        CreateXML();
        // AdsManager is checked for existence before the event is reported.
        if(AdsManager.Instance)
        AdsManager.Instance.SetEvent("Local_XML_Saved");
        Debug.Log("<color=yellow>Local_XML_Saved</color>");    
     
    }

    public void LoadAdsIDs()
    { 
        LoadXML();  
        // With no saved file, neither root_obj nor myData changes and no event is sent.
        if(_data != string.Empty)
        {
            // myData is replaced by the loaded instance, and its values are then copied into
            // root_obj.
            myData = (Data)DeserializeObject(_data);
            root_obj.GameBundleId = myData.GameBundleId;
            root_obj.AdmobAppId = myData.admobNetwork.AdmobAppId;
            root_obj.AdmobBanner = myData.admobNetwork.AdmobBanner;
            root_obj.AdmobInterstitials = myData.admobNetwork.AdmobInterstitials;
            root_obj.UnityAddKey = myData.unityNetwork.UnityAddKey;
            root_obj.VungleAPlKey = myData.vungleNetwork.VungleAPlKey;
            root_obj.VungleInterstitialReplacement = myData.vungleNetwork.VungleInterstitialReplacement;
            root_obj.VungleRewardedReplacement = myData.vungleNetwork.VungleRewardedReplacement;
            root_obj.AdColonyAppId = myData.adColonyNetwork.AdColonyAppId;
            root_obj.AdColonyInterstitialZoneId = myData.adColonyNetwork.AdColonyInterstitialZoneId;
            root_obj.AdColonyRewardedZoneId = myData.adColonyNetwork.AdColonyRewardedZoneId;
            root_obj.ApplovinSDkKey = myData.applovinNetwork.ApplovinSDkKey;
            root_obj.CBAppId = myData.chartboostNetwork.CBAppId;
            root_obj.CBAppSignature = myData.chartboostNetwork.CBAppSignature;
            root_obj.Base64Key = myData.inAppData.Base64Key;

            Debug.Log("<color=green>Ads Ids are loaded from local XML</color>");

            if(AdsManager.Instance)
            AdsManager.Instance.SetEvent("Local_XML_Loaded");
        }
    }


    /// <summary>
    /// Holds the same values as RootObject, grouped by network for the XML file. XmlSerializer
    /// takes element names from these field names, so renaming a field would stop older saved files
    /// from filling it.
    /// </summary>
    public class Data
    {
        public string GameBundleId;
        public AdmobNetwork admobNetwork;
        public UnityNetwork unityNetwork;
        public ChartboostNetwork chartboostNetwork;
        public ApplovinNetwork applovinNetwork;
        public VungleNetwork vungleNetwork;
        public AdColonyNetwork adColonyNetwork;
        public InAppsData inAppData;

        public struct AdmobNetwork
        {
            public string AdmobAppId;
            public string AdmobBanner;
            public string AdmobInterstitials;
        }

        public struct UnityNetwork
        {
            public string UnityAddKey;
        }

        public struct ChartboostNetwork
        {
            public string CBAppId;
            public string CBAppSignature;
        }

        public struct ApplovinNetwork
        {
            public string ApplovinSDkKey;
        }

        public struct VungleNetwork
        {
            public string VungleAPlKey;
            public string VungleInterstitialReplacement;
            public string VungleRewardedReplacement;
        }

        public struct AdColonyNetwork
        {
            public string AdColonyAppId;
            public string AdColonyInterstitialZoneId;
            public string AdColonyRewardedZoneId;
        }

        public struct InAppsData
        {
            public string Base64Key;
        }

    }
}
