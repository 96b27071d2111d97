/*
 * Keeps the game's saved player state (coins, hints, ad removal, progress, per-level stars and a
 * life counter that refills over time) in ZPlayerPrefs and PlayerPrefs, and runs the AdMob banner,
 * interstitial and rewarded video ads. Most values are cached in a field after the first read, and
 * setters write back only when the value changes. Awake calls Init, which runs once per process:
 * it sets up the prefs store and first-run defaults, sets DOTween capacity, applies volume and
 * loads tile properties from an XML resource. Ad SDK events only enqueue actions, and Update runs
 * them, so reward state and the gift panel are changed inside Update. Instance returns null once
 * OnDestroy or OnDisable has run.
 */
using DG.Tweening;
using GoogleMobileAds.Api;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

public class GameControler : Singleton<GameControler>
{
    public delegate void CoinChangeHandler();

    public delegate void HintsChangeHandler();

    public const string KEY_INIT = "init";

    public const string KEY_SOUND = "sound";

    public const string KEY_MUSIC = "music";

    public const string KEY_COINS = "coins";

    public const string KEY_HINTS = "hints";

    public const string KEY_REMOVEADS = "removeads";

    public const string KEY_FINISH_PACKAGE = "finish_package";

    public const string KEY_FINISH_LEVEL = "finish_level";

    public const string KEY_LV_STAR = "key_level_star";

    public const string KEY_LIFE = "key_life";

    public const string KEY_LIFE_REFRESH_TIME = "key_refresh_time";

    /// <summary>
    /// Background names, read by package index; entries 0 and 1 are the same.
    /// </summary>
    public static string[] PackageBGD = new string[]{"bgd_barn_01", "bgd_barn_01", "bgd_greenhouse_01", "bgd_back_porch_01", "bgd_farm_battle_01", "bgd_white_pines_01", "bgd_agave_plateau_01", "bgd_azalea_gardens_01", "bgd_beach_01"};
    /// <summary>
    /// Number of levels in each package, indexed the same way as PackageBGD; GetStarCnt loops up to
    /// this count, so a package index outside 0..8 throws.
    /// </summary>
    [HideInInspector]
    public int[] levelCnt = new int[]{25, 75, 75, 75, 75, 75, 75, 75, 75};

    /// <summary>
    /// int.MinValue marks "not read yet"; each getter below loads from prefs on first access and
    /// then serves the cached field.
    /// </summary>
    private int coins = int.MinValue;

    private int hints = int.MinValue;

    private int finishLevel = int.MinValue;

    private int finishPackage = int.MinValue;

    /// <summary>
    /// Time in whole seconds since DateTime.MinValue (Ticks / TicksPerSecond) when the current life
    /// countdown started; 0 means no countdown, which is the state at 5 lives.
    /// </summary>
    private long lifeRefreshTime = long.MinValue;

    private int lifeCount = int.MinValue;

    /// <summary>
    /// Static, so the body of Init runs once per process even if several instances reach Awake.
    /// </summary>
    public static bool IsInit;

    /// <summary>
    /// Cache of star values keyed by package * 100 + level, shared by all instances and filled
    /// lazily by GetLevelStar.
    /// </summary>
    private static Dictionary<int, int> starMap = new Dictionary<int, int>();

    private string admobAppID = "YOUR_ADMOB_APP_ID";

    private string admobBannerId = "YOUR_ADMOB_BANNER_ID";

    private string admobRewardVideoId = "YOUR_ADMOB_REWARDED_VIDEO_ID";

    private string admobInterstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";

    [HideInInspector]
    public GameObject giftPanelObj;

    /// <summary>
    /// Set by the rewarded callback and cleared when the close callback shows the gift panel.
    /// </summary>
    private bool hasReward;

    /// <summary>
    /// Holds work posted by ad SDK events until the next Update runs it.
    /// </summary>
    private ConcurrentQueue<Action> callbackQueue = new ConcurrentQueue<Action>();

    /// <summary>
    /// Tile properties keyed by the XML tile id, filled once by LoadTileXmlData.
    /// </summary>
    public Dictionary<int, TileXmlData> TileXmlDic = new Dictionary<int, TileXmlData>();

    private BannerView bannerView;

    private InterstitialAd interstitial;

    private RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// Becomes true on OnDestroy or OnDisable, and nothing here sets it back, so Instance stays
    /// null for the rest of the process.
    /// </summary>
    private static bool stop_;

    public event CoinChangeHandler CoinChange;

    /// <summary>
    /// Setting the value it already holds writes nothing and raises no CoinChange event.
    /// </summary>
    public int Coins
    {
        get
        {
            if (this.coins == int.MinValue)
            {
                this.coins = ZPlayerPrefs.GetInt(KEY_COINS);
            }
            return this.coins;
        }
        set
        {
            if (value != this.coins)
            {
                this.coins = value;
                ZPlayerPrefs.SetInt(KEY_COINS, value);
                if (this.CoinChange != null)
                {
                    this.CoinChange();
                }
            }
        }
    }

    public event HintsChangeHandler HintsChanage;

    /// <summary>
    /// Lazily read like Coins; HintsChanage fires only when the value actually changes.
    /// </summary>
    public int Hints
    {
        get
        {
            if (this.hints == int.MinValue)
            {
                this.hints = ZPlayerPrefs.GetInt(KEY_HINTS);
            }
            return this.hints;
        }
        set
        {
            if (this.hints != value)
            {
                this.hints = value;
                ZPlayerPrefs.SetFloat(KEY_HINTS, value);
                if (this.HintsChanage != null)
                {
                    this.HintsChanage();
                }
            }
        }
    }

    /// <summary>
    /// Not cached, so every read goes to prefs; setting 1 also destroys any banner on screen.
    /// </summary>
    public int RemoveAds
    {
        get
        {
            return ZPlayerPrefs.GetInt(KEY_REMOVEADS);
        }
        set
        {
            ZPlayerPrefs.SetInt(KEY_REMOVEADS, value);
            if (value == 1)
            {
                DestroyBannerAd();
            }
        }
    }

    public int FinishLevel
    {
        get
        {
            if (this.finishLevel == int.MinValue)
            {
                this.finishLevel = ZPlayerPrefs.GetInt(KEY_FINISH_LEVEL);
            }
            return this.finishLevel;
        }
        set
        {
            if (this.finishLevel != value)
            {
                this.finishLevel = value;
                ZPlayerPrefs.SetInt(KEY_FINISH_LEVEL, value);
            }
        }
    }

    public int FinishPackage
    {
        get
        {
            if (this.finishPackage == int.MinValue)
            {
                this.finishPackage = ZPlayerPrefs.GetInt(KEY_FINISH_PACKAGE);
            }
            return this.finishPackage;
        }
        set
        {
            if (value != this.finishPackage)
            {
                this.finishPackage = value;
                ZPlayerPrefs.SetInt(KEY_FINISH_PACKAGE, value);
            }
        }
    }

    private void Awake()
    {
        if (!GameControler.IsInit)
        {
            Init();
        }
    }

    /// <summary>
    /// InitPlayerPrefs must run before RefreshSound, because on first launch it writes the music
    /// and sound keys that RefreshSound reads.
    /// </summary>
    public void Init()
    {
        if (!GameControler.IsInit)
        {
            GameControler.IsInit = true;
            InitPlayerPrefs();
            // Reserves room for 500 tweeners and 50 sequences.
            DOTween.SetTweensCapacity(500, 50);
            RefreshSound();
            LoadTileXmlData();
        }
    }

    /// <summary>
    /// The stored 0 or 1 flags are passed straight to SoundManager as volumes.
    /// </summary>
    public void RefreshSound()
    {
        SoundManager.SetVolumeMusic(ZPlayerPrefs.GetInt(KEY_MUSIC));
        SoundManager.SetVolumeSFX(ZPlayerPrefs.GetInt(KEY_SOUND));
    }

    /// <summary>
    /// Example: package 2, level 15 gives key 215 and pref name "key_level_star215"; levels must
    /// stay below 100 for keys to be unique. The first miss reads PlayerPrefs and caches the
    /// result, so the defaultValue of that first call (normally -1, meaning no record) is what
    /// later calls get.
    /// </summary>
    public static int GetLevelStar(int package, int level, int defaultValue = -1)
    {
        int key = package * 100 + level;
        if (GameControler.starMap.ContainsKey(key))
        {
            return GameControler.starMap[key];
        }
        int star = PlayerPrefs.GetInt(GameControler.KEY_LV_STAR + key.ToString(), defaultValue);
        GameControler.starMap.Add(key, star);
        return star;
    }

    /// <summary>
    /// Writes to the cache and PlayerPrefs only when the key is uncached or the star value differs.
    /// </summary>
    public static void SetLevelStar(int package, int level, int star = -1)
    {
        int key = package * 100 + level;
        if (!(GameControler.starMap.ContainsKey(key) && star == GameControler.starMap[key]))
        {
            GameControler.starMap[key] = star;
            PlayerPrefs.SetInt(GameControler.KEY_LV_STAR + key.ToString(), star);
        }
    }

    /// <summary>
    /// A zero KEY_INIT marks first launch; the defaults give 200 coins, 3 hints, level 1 of package
    /// 0 with a 0-star record, and 5 lives. Coins, FinishLevel, FinishPackage and LifeCount are set
    /// through their properties so the cached fields match, and Save writes everything at once.
    /// </summary>
    private void InitPlayerPrefs()
    {
        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");
        if (ZPlayerPrefs.GetInt(KEY_INIT, 0, true) == 0)
        {
            ZPlayerPrefs.SetInt(KEY_INIT, 1);
            ZPlayerPrefs.SetInt(KEY_MUSIC, 1);
            ZPlayerPrefs.SetInt(KEY_SOUND, 1);
            Coins = 200;
            ZPlayerPrefs.SetInt(KEY_HINTS, 3);
            ZPlayerPrefs.SetInt(KEY_REMOVEADS, 0);
            FinishLevel = 1;
            FinishPackage = 0;
            SetLevelStar(0, 1, 0);
            LifeCount = 5;
            LifeRefreshTime = 0L;
            ZPlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Grants one life per full 900 seconds, up to 5. Example: 2 lives with the countdown started
    /// 2000 s ago give 3 (1100 s left over), then 4 (200 s left over), then the loop stops; the
    /// start moves forward 1800 s, so the next life comes 700 s later. Reaching 5 resets the
    /// countdown to 0.
    /// </summary>
    private void RefreshLifeCount()
    {
        // Whole seconds from local DateTime.Now, the same unit as LifeRefreshTime.
        long now = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        long refreshTime = LifeRefreshTime;
        if (lifeCount == int.MinValue)
        {
            lifeCount = ZPlayerPrefs.GetInt(KEY_LIFE);
        }
        int count = lifeCount;
        while (now - refreshTime >= 900 && count < 5)
        {
            count++;
            refreshTime += 900L;
            if (count >= 5)
            {
                break;
            }
        }
        if (count != lifeCount)
        {
            lifeCount = count;
            ZPlayerPrefs.SetInt(KEY_LIFE, count);
        }
        if (count == 5)
        {
            LifeRefreshTime = 0L;
        }
        else
        {
            LifeRefreshTime = refreshTime;
        }
    }

    /// <summary>
    /// Stored as a string; a missing or unparsable value leaves the field at 0 through TryParse.
    /// </summary>
    public long LifeRefreshTime
    {
        get
        {
            if (lifeRefreshTime == long.MinValue)
            {
                long.TryParse(ZPlayerPrefs.GetString(KEY_LIFE_REFRESH_TIME), out lifeRefreshTime);
            }
            return lifeRefreshTime;
        }
        set
        {
            if (value != lifeRefreshTime)
            {
                lifeRefreshTime = value;
                ZPlayerPrefs.SetString(KEY_LIFE_REFRESH_TIME, value.ToString());
            }
        }
    }

    /// <summary>
    /// Reading refreshes first, so lives earned while away are counted. Going below 5 starts the
    /// countdown only if none is running, so using a second life does not restart it; 5 or more
    /// clears it.
    /// </summary>
    public int LifeCount
    {
        get
        {
            RefreshLifeCount();
            return lifeCount;
        }
        set
        {
            if (value < 5)
            {
                if (LifeRefreshTime == 0L)
                {
                    LifeRefreshTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
                }
            }
            else
            {
                LifeRefreshTime = 0L;
            }
            if (lifeCount != value)
            {
                lifeCount = value;
                ZPlayerPrefs.SetInt(KEY_LIFE, value);
            }
        }
    }

    /// <summary>
    /// Hides the base Instance so that after teardown callers get null and must check for it.
    /// </summary>
    public new static GameControler Instance
    {
        get
        {
            if (!GameControler.stop_)
            {
                return Singleton<GameControler>.mInstance;
            }
            return null;
        }
        set
        {
            Singleton<GameControler>.mInstance = value;
        }
    }

    /// <summary>
    /// Adds up stars for levels 1 to levelCnt[package]; levels with no record read -1 and are
    /// skipped.
    /// </summary>
    public int GetStarCnt(int package)
    {
        int total = 0;
        int star = 0;
        for (int i = 0; i < levelCnt[package]; i++)
        {
            star = GetLevelStar(package, i + 1);
            if (star > 0)
            {
                total += star;
            }
        }
        return total;
    }

    /// <summary>
    /// Ads are set up in Start, after Init has already run from Awake.
    /// </summary>
    private void Start()
    {
        Debug.LogWarning("Init Admob");
        initAdmob();
    }

    /// <summary>
    /// Handlers are attached before the first load so that no reward or close event is missed.
    /// </summary>
    private void initAdmob()
    {
        MobileAds.Initialize(this.admobAppID);
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        this.rewardBasedVideo.OnAdRewarded += RewardBasedVideo_OnAdRewarded;
        this.rewardBasedVideo.OnAdClosed += RewardBasedVideo_OnAdClosed;
        this.RequestRewardBasedVideo();
    }

    /// <summary>
    /// Because both reward handlers use the same FIFO queue, a reward enqueued before the close is
    /// applied first, so the panel sees hasReward set. Then the next video is preloaded.
    /// </summary>
    private void RewardBasedVideo_OnAdClosed(object sender, EventArgs e)
    {
        this.callbackQueue.Enqueue(delegate
        {
            if (this.hasReward)
            {
                if (null != this.giftPanelObj)
                {
                    this.giftPanelObj.SetActive(true);
                }
                this.hasReward = false;
            }
            this.RequestRewardBasedVideo();
        });
    }

    private void Update()
    {
        // Drains every queued callback each frame. The queue is thread-safe, so enqueue and dequeue
        // can run on different threads.
        Action callback;
        while (this.callbackQueue.TryDequeue(out callback))
        {
            callback();
        }
    }

    private void RewardBasedVideo_OnAdRewarded(object sender, Reward e)
    {
        this.callbackQueue.Enqueue(delegate
        {
            this.hasReward = true;
        });
    }

    /// <summary>
    /// When no video is ready, this starts a new request and returns false; the caller must ask
    /// again later.
    /// </summary>
    public bool IsWatchAdIsLoaded()
    {
        if (!rewardBasedVideo.IsLoaded())
        {
            RequestRewardBasedVideo();
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Does nothing when no video is loaded.
    /// </summary>
    public void UserOptToWatchAd()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    private void RequestRewardBasedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, admobRewardVideoId);
    }

    private void Ad_nativeBannerEventHandler(string eventName, string msg)
    {
    }

    private void Ad_rewardedVideoEventHandler(string eventName, string msg)
    {
    }

    private void Ad_interstitialEventHandler(string eventName, string msg)
    {
    }

    private void Ad_bannerEventHandler(string eventName, string msg)
    {
    }

    /// <summary>
    /// Any existing banner is destroyed first, so each call builds and loads a new one at the
    /// bottom of the screen.
    /// </summary>
    public void ShowBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }
        if (bannerView == null)
        {
            // Create a 320x50 banner at the bottom of the screen.
            bannerView = new BannerView(admobBannerId, AdSize.Banner, AdPosition.Bottom);
            // Register for ad events.
            bannerView.OnAdFailedToLoad += BannerView_OnAdFailedToLoad;
            bannerView.OnAdLoaded += BannerView_OnAdLoaded;
            // Load a banner ad.
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
            Debug.LogWarning("Request banner");
        }
    }

    private void BannerView_OnAdLoaded(object sender, EventArgs e)
    {
    }

    private void BannerView_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
    }

    /// <summary>
    /// Shows only an ad that finished loading from an earlier LoadInterstitial; it does not request
    /// the next one.
    /// </summary>
    public void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            Debug.LogWarning("Show interstitial");
            interstitial.Show();
        }
    }

    /// <summary>
    /// Each call throws away the previous interstitial and starts loading a new one.
    /// </summary>
    public void LoadInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }
        // Initialize an InterstitialAd.
        interstitial = new InterstitialAd(admobInterstitialId);
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request. 
        interstitial.LoadAd(request);
    }

    public void DestroyBannerAd()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }
    }

    private void OnDestroy()
    {
        Debug.LogError("Destroy");
        stop_ = true;
    }

    private void OnDisable()
    {
        Debug.LogError("OnDisable");
        stop_ = true;
    }

    /// <summary>
    /// Expects tileset/tile elements with an integer id and a properties child of name/value
    /// property elements. A tile without properties, or a repeated tile id or property name,
    /// throws.
    /// </summary>
    private void LoadTileXmlData()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("Packs/tilesets/map_game_elements");
        XElement tileset = XDocument.Parse(textAsset.text).Element("tileset");
        foreach (XElement item in tileset.Elements("tile"))
        {
            TileXmlData tileXmlData = new TileXmlData();
            int key = int.Parse(item.Attribute("id").Value);
            XElement properties = item.Element("properties");
            foreach (XElement property in properties.Elements())
            {
                string name = property.Attribute("name").Value;
                string value = property.Attribute("value").Value;
                tileXmlData.Property.Add(name, value);
            }
            TileXmlDic.Add(key, tileXmlData);
        }
    }
}
