/*
 * Runs one pack's level flow inside a single panel. On Start it parses the pack's plist into a
 * list of LevelXmlData and shows a LevelPanel for choosing a level. StartGame swaps that list for
 * a GamePanel instance and shows the top menu with pause, recover and hints buttons. Pause,
 * warning, no-life, finish and failed panels are created as children, and Status records the phase
 * the panel is in. Hints run GamePanel.StartSelectPath on a background thread while a coroutine
 * polls that thread each frame and plays the found path once it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Xml.Linq;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Threading;

public class LevelSelectPanel : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened panel.
    /// </summary>
    public static LevelSelectPanel instance;
    //Pack1为0，Pack2为1
    public int Package;
    /// <summary>
    /// Set to Select by InitLevelSelectPanel and ShowLevelSelectPanel, to Game by StartGame and
    /// ResumeGame, to Pause by OnPauseBtnClick and OnCloseWarningPanelClick, and to Warnning by the
    /// two warning panels; OnBackBtnClick branches on it.
    /// </summary>
    public LevelSelectStatus Status;
    GameObject BackButton;
    GameObject TopMenu;
    public bool BunnyMoving = false;
    Button RecoverButton;
    GamePanel GP;
    /// <summary>
    /// Non-null from the moment a hint search starts until its coroutine finishes playing the
    /// result or StopHintThread drops it; OnHintsBtnClick uses null to mean no search is running.
    /// </summary>
    Thread HintThread;

    GameObject shopPanelObj;
    GameObject PausePanelObj;
    GameObject LevelPanelObj;
    /// <summary>
    /// Static cache of background-music connections keyed by the pack's PackageBGD name, so each
    /// connection is created once and reused by later panel instances.
    /// </summary>
    public static Dictionary<string, SoundConnection> SCDic = new Dictionary<string, SoundConnection>();
    public bool IsPlayed = false;
    GameObject WarningPanelObj;
    GameObject GamePanelObj;
    /// <summary>
    /// Level currently in play, recorded by StartGame and passed to the pause panel.
    /// </summary>
    int current_package;
    int current_level_no;
    /// <summary>
    /// Filled in plist order, so index level_no - 1 holds the data for 1-based level level_no.
    /// </summary>
    List<LevelXmlData> levelXmlDataList = new List<LevelXmlData>();
    /// <summary>
    /// Kept so the no-life panel can reactivate the failed panel on close or destroy it before a
    /// restart.
    /// </summary>
    GameObject failedPanelObj=null;
    /// <summary>
    /// Half-transparent black tint put on the Recover image while that button is disabled.
    /// </summary>
    Color DisableRecoverColor = new Color(0f, 0f, 0f, 0.5f);
    // Use this for initialization
    void Awake()
    {
        instance = this;
        // Start and most other methods use these two children, so the prefab must contain objects
        // with exactly these names.
        BackButton = transform.Find("BackButton").gameObject;
        TopMenu = transform.Find("TopMenu").gameObject;
    }

    void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable; that side checks GameControler.Instance for
        // null before detaching.
        GameControler.Instance.HintsChanage += Instance_HintsChanage;
    }

    private void Instance_HintsChanage()
    {
        Text txt = TopMenu.transform.Find("HintsButton/Text").GetComponent<Text>();
        // Zero or a negative count shows "+" instead of a number.
        if (GameControler.Instance.Hints > 0)
        {
            txt.text = GameControler.Instance.Hints.ToString();
        }
        else
        {
            txt.text = "+";
        }
    }

    void OnDisable()
    {
        if (GameControler.Instance != null)
        {
            GameControler.Instance.HintsChanage -= Instance_HintsChanage;
        }

    }

    void Start()
    {
        // The level list is built before the top menu; the menu stays hidden until StartGame shows
        // it. The final call fills the hint label once, because the event only fires on later
        // changes.
        InitLevelSelectPanel();
        BackButton.GetComponent<Button>().onClick.AddListener(()=> {
            OnBackBtnClick();
        });
        InitTopMenu();
        TopMenu.SetActive(false);
        // Paired with DestroyBannerAd in OnDestroy.
        GameControler.Instance.ShowBanner();
        Instance_HintsChanage();

    }

    void OnDestroy()
    {
        if (GameControler.Instance != null)
        {
            GameControler.Instance.DestroyBannerAd();
        }
    }

    void SetHintButtonEnable(bool enable)
    {
        TopMenu.transform.Find("HintsButton").gameObject.SetActive(enable);
    }

    void InitTopMenu()
    {
        Button pause_button = TopMenu.transform.Find("PauseButton").GetComponent<Button>();
        // Each top-menu button follows the same pattern: play the click sound, disable the button,
        // scale it up 10% over 0.1 s and back over 0.1 s, then act. For a scale of 1 that is 1 to
        // 1.1 to 1, and the disable blocks repeated clicks during those 0.2 s.
        pause_button.onClick.AddListener(() =>
        {
            SoundManager.PlaySFX("hud_Button_Small_01");
            pause_button.enabled = false;
            float scale = pause_button.transform.localScale.x;
            pause_button.transform.DOScale((scale * 1.1f), 0.1f).OnComplete(() =>
            {
                pause_button.transform.DOScale(scale, 0.1f).OnComplete(() =>
                {
                    // The button is re-enabled after the pause work, by which time OnPauseBtnClick
                    // has hidden the top menu.
                    OnPauseBtnClick();
                    pause_button.enabled = true;
                });
            });
        });

        RecoverButton = TopMenu.transform.Find("RecoverButton").GetComponent<Button>();
        RecoverButton.onClick.AddListener(() =>
        {
            RecoverButton.enabled = false;
            SoundManager.PlaySFX("hud_Button_Small_01");
            float scale = RecoverButton.transform.localScale.x;
            RecoverButton.transform.DOScale((scale * 1.1f), 0.1f).OnComplete(() =>
            {
                RecoverButton.transform.DOScale(scale, 0.1f).OnComplete(() =>
                {
                    RecoverButton.enabled = true;
                    OnRecoverBtnClick();
                });
            });
        });
        // Recover starts disabled and dimmed; OnPathCountChange enables it once a count above zero
        // arrives.
        RecoverButton.enabled =false;
        RecoverButton.GetComponent<Image>().color = DisableRecoverColor;

        Button hints_button = TopMenu.transform.Find("HintsButton").GetComponent<Button>();
        hints_button.onClick.AddListener(()=> {
            SoundManager.PlaySFX("hud_Button_Small_01");
            hints_button.enabled = false;
            float scale = hints_button.transform.localScale.x;
            hints_button.transform.DOScale((scale * 1.1f), 0.1f).OnComplete(() =>
            {
                hints_button.transform.DOScale(scale, 0.1f).OnComplete(() =>
                {
                    // The button is not re-enabled here; OnHintsBtnClick or the hint coroutine
                    // does that depending on the branch taken.
                    OnHintsBtnClick(hints_button);
                });
            });

        });
    }

    void OnHintsBtnClick(Button hints_button)
    {
        // With no hints left, or with no game panel, the click only re-enables the button.
        if (GameControler.Instance.Hints > 0)
        {
            // The game panel receives "Recover" before any new search starts.
            OnRecoverBtnClick();
            if(GamePanelObj!=null)
            {
                if (HintThread == null)
                {
                    // SelectPathInit runs on the main thread before the worker starts, and IsStop
                    // is cleared so the search is not flagged to stop. As a background thread, it
                    // does not keep the process alive on exit.
                    GP = GamePanelObj.GetComponent<GamePanel>();
                    GP.IsStop = false;                   
                    GP.SelectPathInit();
                    HintThread = new Thread(SelectPath);
                    HintThread.IsBackground = true;
                    // The ray animation plays from its first frame for as long as the search and
                    // its move last; "Empty" is played to end it.
                    hints_button.animator.Play("in_game_menu_hints_ray",0,0f);
                    HintThread.Start();   
                    // The coroutine receives this exact thread object so it can later tell whether
                    // the search was cancelled or replaced.
                    StartCoroutine(CheckHintThreadIsAlive(HintThread,hints_button));
                       
                }else
                {       
                    hints_button.enabled=true;
                    // When a search is already recorded, the click sets the same IsStop flag that
                    // is cleared on start.
                    GP.IsStop = true;
                    hints_button.animator.Play("Empty", 0, 0f);
                }
            }else
            {
                hints_button.enabled=true;
            }
        }else
        {
            hints_button.enabled=true;
        }
    }

    /// <summary>
    /// Undoes a shop visit: shows the top menu again, detaches from the shop's close event, and
    /// resumes the animations.
    /// </summary>
    void LevelSelectPanel_ShopPanelClose()
    {
        TopMenu.SetActive(true);
        shopPanelObj.GetComponent<ShopPanel>().ShopPanelClose -= LevelSelectPanel_ShopPanelClose;
        shopPanelObj = null;
        ResumeAllAnimator();
    }

    /// <summary>
    /// Requests the solver to stop and drops the thread reference without waiting for it. The
    /// coroutine still holds the old thread and, once it ends, leaves without playing its result.
    /// </summary>
    void StopHintThread()
    {
        // Does nothing when there is no game panel or no running search.
        if (GamePanelObj != null && HintThread !=null)
        {
            Button hints_button = TopMenu.transform.Find("HintsButton").GetComponent<Button>();
            GP = GamePanelObj.GetComponent<GamePanel>();
            GP.IsStop = true;
            hints_button.animator.Play("Empty", 0, 0f);
            HintThread = null;
            hints_button.enabled=true;
        }
    }

    IEnumerator CheckHintThreadIsAlive(Thread t,Button hints_button)
    {
        // Polls once per frame rather than blocking the main thread on the worker.
        while(t.IsAlive)
        {
            yield return null;
        }
        // When HintThread no longer refers to t, the search was stopped or replaced, so its result
        // is dropped and the button state is left to whoever changed it.
        if (HintThread != t)
        {
            yield break;
        }
        // Waits for the bunny's hint move before re-enabling the button and clearing HintThread,
        // so no new search can start during the move.
        yield return GP.BunnyMoveByHint();
        hints_button.enabled=true;
        hints_button.animator.Play("Empty", 0, 0f);
        HintThread=null;
    }
    
    /// <summary>
    /// Runs on the worker thread started by OnHintsBtnClick.
    /// </summary>
    void SelectPath()
    {
        GP.StartSelectPath();
    }

    /// <summary>
    /// No-op while no level is in play.
    /// </summary>
    void OnRecoverBtnClick()
    {
        if(GamePanelObj!=null)
        {
            GamePanelObj.SendMessage("Recover");
        }
    }

    /// <summary>
    /// Changes the Recover button only on a transition. With count 3 while disabled it becomes
    /// enabled and white; with count 0 while enabled it becomes disabled and dimmed. Repeated
    /// values change nothing, and a negative count leaves it as is.
    /// </summary>
    public void OnPathCountChange(int count)
    {
        if(count==0 && RecoverButton.enabled)
        {
            RecoverButton.enabled=false;
            RecoverButton.GetComponent<Image>().color = DisableRecoverColor;
            return;
        }else if(count>0 && !RecoverButton.enabled)
        {
            RecoverButton.enabled=true;
            RecoverButton.GetComponent<Image>().color = Color.white;
        }
    }



    void OnPauseBtnClick()
    {
        // The hint search is stopped first, so it does not go on running under the pause panel.
        StopHintThread();
        StopAllAnimator();
        TopMenu.SetActive(false);
        Status = LevelSelectStatus.LevelSelectStatus_Pause;
        GameObject prefeb = Resources.Load<GameObject>("Prefebs/PausePanel");
        PausePanelObj = GameObject.Instantiate(prefeb, transform);
        // The pause panel receives this panel and the current level, and calls back into methods
        // such as ResumeGame and ShowLevelSelectPanel.
        PausePanelObj.GetComponent<PausePanel>().InitPausePanel(this,current_package,current_level_no);
    }

    /// <summary>
    /// Freezes the "Back" backdrop and the game panel: Animator speed 0, DOTween animations paused,
    /// and IsPause set on RandomCreateAnim, Bunny and SelPath. ResumeAllAnimator mirrors each step.
    /// </summary>
    void StopAllAnimator()
    {
        Transform pack_panel = transform.Find("Back");
        if (pack_panel != null)
        {
            Animator[] animators = pack_panel.GetComponentsInChildren<Animator>();
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i].speed = 0f;
            }

            DOTweenAnimation[] dotweenAnimators = pack_panel.GetComponentsInChildren<DOTweenAnimation>();
            for (int i = 0; i < dotweenAnimators.Length; i++)
            {
                dotweenAnimators[i].DOPause();
            }

            RandomCreateAnim[] rcas = pack_panel.GetComponentsInChildren<RandomCreateAnim>();
            for (int i = 0; i < rcas.Length; i++)
            {
                rcas[i].IsPause = true;
            }         
        }

        // "GamePanel(Clone)" is the name Unity gives an instance of the GamePanel prefab, which is
        // how StartGame creates GamePanelObj.
        Transform game_panel = transform.Find("GamePanel(Clone)");
        if (game_panel != null)
        {
            Animator[] animators = game_panel.GetComponentsInChildren<Animator>();
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i].speed = 0f;
            }

            DOTweenAnimation[] dotweenAnimators = game_panel.GetComponentsInChildren<DOTweenAnimation>();
            for (int i = 0; i < dotweenAnimators.Length; i++)
            {
                dotweenAnimators[i].DOPause();
            }

            Bunny[] bs = game_panel.GetComponentsInChildren<Bunny>();
            for (int i = 0; i < bs.Length; i++)
            {
                bs[i].IsPause = true;
            }

            SelPath[] spes = game_panel.GetComponentsInChildren<SelPath>();
            for (int i = 0; i < spes.Length; i++)
            {
                spes[i].IsPause = true;
            }
        }
    }

    /// <summary>
    /// Restores speed to exactly 1, whatever the speed was before StopAllAnimator ran.
    /// </summary>
    void ResumeAllAnimator()
    {
        Transform pack_panel = transform.Find("Back");
        if (pack_panel != null)
        {
            Animator[] animators = pack_panel.GetComponentsInChildren<Animator>();
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i].speed = 1f;
            }

            DOTweenAnimation[] dotweenAnimators = pack_panel.GetComponentsInChildren<DOTweenAnimation>();
            for (int i = 0; i < dotweenAnimators.Length; i++)
            {
                dotweenAnimators[i].DOPlay();
            }

            RandomCreateAnim[] rcas = pack_panel.GetComponentsInChildren<RandomCreateAnim>();
            for (int i = 0; i < rcas.Length; i++)
            {
                rcas[i].IsPause = false;
            }
        }

        Transform game_panel = transform.Find("GamePanel(Clone)");
        if (game_panel != null)
        {
            Animator[] animators = game_panel.GetComponentsInChildren<Animator>();
            for (int i = 0; i < animators.Length; i++)
            {
                animators[i].speed = 1f;
            }

            DOTweenAnimation[] dotweenAnimators = game_panel.GetComponentsInChildren<DOTweenAnimation>();
            for (int i = 0; i < dotweenAnimators.Length; i++)
            {
                dotweenAnimators[i].DOPlay();
            }

            Bunny[] bs = game_panel.GetComponentsInChildren<Bunny>();
            for (int i = 0; i < bs.Length; i++)
            {
                bs[i].IsPause = false;
            }

            SelPath[] spes = game_panel.GetComponentsInChildren<SelPath>();
            for (int i = 0; i < spes.Length; i++)
            {
                spes[i].IsPause = false;
            }
        }
    }
    
    void Update()
    {
        
    }

    /// <summary>
    /// Loads the text asset Packs/packN/packN with N = package + 1, so package 0 reads
    /// Packs/pack1/pack1. Each dict inside plist/dict/array is one level, added in file order.
    /// Inside a dict, a key element sets the pending key and the following string element is stored
    /// under it. The list is appended to and never cleared.
    /// </summary>
    void InitPackPlist(int package)
    {
        XDocument info_doc = XDocument.Parse(Resources.Load<TextAsset>("Packs/pack"+(package+1)+"/pack"+(package+1)+"").text);
        IEnumerable<XElement> items = info_doc.Element("plist").Element("dict").Elements("array");
        foreach (XElement item in items)
        {
            IEnumerable<XElement> dicts = item.Elements("dict");
            foreach (XElement d in dicts)
            {
                string key = "";
                LevelXmlData xmlData=new LevelXmlData();
                foreach (XElement el in d.Elements())
                {
                    switch (el.Name.LocalName)
                    {
                        case "key":
                            // The key is only remembered; the string element after it consumes it.
                            key = el.Value;
                            continue;
                        case "string":
                            switch(key)
                            {
                                case "fileName":
                                    // Replace drops every ".tmx" in the value, not only a trailing
                                    // extension.
                                    xmlData.fileName = el.Value.Replace(".tmx","");break;
                                case "cinematic":
                                    xmlData.cinematic = el.Value;break;
                                case "tutorialHelper":
                                    xmlData.tutorialHelper = el.Value;break;
                                case "chapterArt":
                                    xmlData.chapterArt = el.Value.Replace(".png","");break;
                                case "solutionHelper":
                                    xmlData.solutionHelper = el.Value.Replace(".tmx", ""); break;
                                case "outroCinematic":
                                    xmlData.outroCinematic=el.Value;break;
                                default:
                                    Debug.LogError("Invalid Key " + key);
                                    break;
                            }
                            // The key is reset, so a string with no key before it logs "Invalid
                            // Key" with an empty key.
                            key = "";
                            continue;
                        default:
                            Debug.LogError("invalid type " + el.Name.LocalName);
                            continue;
                    }

                }
                // Each dict is added even when none of its keys matched, which keeps the list
                // index aligned with the level number.
                levelXmlDataList.Add(xmlData);
            }

        }
    }

    void InitLevelSelectPanel()
    {
        // Package must be set before Start runs, because it picks the plist and is passed to the
        // LevelPanel.
        InitPackPlist(Package);

        GameObject prefeb = Resources.Load<GameObject>("Prefebs/LevelPanel");
        LevelPanelObj = GameObject.Instantiate(prefeb, transform);
        LevelPanelObj.GetComponent<LevelPanel>().InitLevelPanel(Package,levelXmlDataList);
        Status = LevelSelectStatus.LevelSelectStatus_Select;
    }

    void OnBackBtnClick()
    {
        // In selection, Back leaves the pack: PackagePanel is refreshed, the button pulses, then
        // the whole panel shrinks to 0 over 0.3 s and is destroyed. In any other state it returns
        // to the level list.
        if (Status == LevelSelectStatus.LevelSelectStatus_Select)
        {
            SoundManager.PlaySFX("hud_Button_Small_01");
            // The sibling PackagePanel is refreshed before the animation, while this panel still
            // exists.
            transform.parent.Find("PackagePanel").SendMessage("Refresh");
            RectTransform trans = BackButton.GetComponent<RectTransform>();
            float lScale= trans.localScale.x;
            trans.DOScale((lScale * 1.1f), 0.1f).OnComplete(()=> {
                trans.DOScale(lScale, 0.1f).OnComplete(()=> {
                    transform.DOScale(0f, 0.3f).OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
                });
            });


        }else
        {
            ShowLevelSelectPanel();
        }
    }

    void DestroyGamePanel()
    {
        if ( GamePanelObj!= null)
        {
            Destroy(GamePanelObj);
            GamePanelObj = null;
        }
    }

    /// <summary>
    /// Returns from any in-game state to the level list. It removes a pause panel and resumes what
    /// the pause froze, destroys the game panel, then refreshes every LevelPage and the Life
    /// display.
    /// </summary>
    public void ShowLevelSelectPanel()
    {
        SoundManager.PlayConnection("Package");
        if (PausePanelObj != null)
        {
            Destroy(PausePanelObj);
            PausePanelObj = null;
            ResumeAllAnimator();
        }
        BackButton.SetActive(true);
        TopMenu.SetActive(false);
        DestroyGamePanel();
        LevelPanelObj.SetActive(true);
        LevelPage[] ps = LevelPanelObj.GetComponentsInChildren<LevelPage>();
        foreach(var p in ps)
        {
            p.RefreshAllLevelObj();
        }
        Status = LevelSelectStatus.LevelSelectStatus_Select;
        LevelPanelObj.transform.Find("Life").GetComponent<Life>().Refresh();
    }

    public void ShowWarnningPanel()
    {
        // The pause panel is hidden rather than destroyed, so OnCloseWarningPanelClick can show it
        // again.
        PausePanelObj.SetActive(false);
        GameObject prefeb = Resources.Load<GameObject>("Prefebs/WarningPanel");
        WarningPanelObj = GameObject.Instantiate(prefeb,transform);
        Button CloseButton = WarningPanelObj.transform.Find("Root/CloseButton").GetComponent<Button>();
        // Listeners are cleared before binding, so only this handler runs on the prefab's buttons.
        CloseButton.onClick.RemoveAllListeners();
        CloseButton.onClick.AddListener(() =>
        {
            OnCloseWarningPanelClick();
        });
        Button ExitButton = WarningPanelObj.transform.Find("Root/Button").GetComponent<Button>();
        ExitButton.onClick.RemoveAllListeners();
        ExitButton.onClick.AddListener(() =>
        {
            OnExitLostLifeClick();
        });
        Status = LevelSelectStatus.LevelSelectStatus_Warnning;
    }

    /// <summary>
    /// Same layout as ShowWarnningPanel, except that the confirm button restarts the given level
    /// instead of exiting.
    /// </summary>
    public void ShowRestartWarnningPanel(int package,int level_no)
    {
        PausePanelObj.SetActive(false);
        GameObject prefeb = Resources.Load<GameObject>("Prefebs/RestartWarningPanel");
        WarningPanelObj = GameObject.Instantiate(prefeb, transform);
        Button CloseButton = WarningPanelObj.transform.Find("Root/CloseButton").GetComponent<Button>();
        CloseButton.onClick.RemoveAllListeners();
        CloseButton.onClick.AddListener(() =>
        {
            OnCloseWarningPanelClick();
        });
        Button RetartButton = WarningPanelObj.transform.Find("Root/Button").GetComponent<Button>();
        RetartButton.onClick.RemoveAllListeners();
        RetartButton.onClick.AddListener(() =>
        {
            OnRestartLostLifeClick(package,level_no);
        });
        Status = LevelSelectStatus.LevelSelectStatus_Warnning;

    }

    public void OnRestartLostLifeClick(int package,int level_no)
    {
        SoundManager.PlaySFX("hud_Button_Small_01");
        // Confirming costs one life before the level restarts.
        GameControler.Instance.LifeCount--;
        if (WarningPanelObj != null)
        {
            Destroy(WarningPanelObj);
            WarningPanelObj = null;
        }
        if (PausePanelObj != null)
        {
            Destroy(PausePanelObj);
            PausePanelObj = null;
            ResumeAllAnimator();
        }
        // StartNextLevel is called with the same level, so it acts as a restart.
        StartNextLevel(package, level_no);
    }

    public void OnExitLostLifeClick()
    {
        SoundManager.PlaySFX("hud_Button_Small_01");
        // Exiting a started level also costs one life.
        GameControler.Instance.LifeCount--;
        if (WarningPanelObj != null)
        {
            Destroy(WarningPanelObj);
            WarningPanelObj = null;
        }
        if (PausePanelObj != null)
        {
            Destroy(PausePanelObj);
            PausePanelObj = null;
            ResumeAllAnimator();
        }
        ShowLevelSelectPanel();
    }

    public void OnCloseWarningPanelClick()
    {
        SoundManager.PlaySFX("hud_Button_Small_01");
        if (WarningPanelObj != null)
        {
            Destroy(WarningPanelObj);
            WarningPanelObj = null;
        }
        // PausePanelObj is used without a null check; both warning panels open only over a pause
        // panel and hide it.
        PausePanelObj.SetActive(true);
        Status = LevelSelectStatus.LevelSelectStatus_Pause;
    }

    public void StartGame(LevelXmlData levelXmlData, int package, int level_no)
    {
        // The music connection is built once per background name and then reused from the static
        // cache.
        if (!SCDic.ContainsKey(GameControler.PackageBGD[package]))
        {
            SoundConnection sc = SoundManager.CreateSoundConnection(GameControler.PackageBGD[package], SoundManager.PlayMethod.ContinuousPlayThrough
                    , Resources.Load<AudioClip>("Sound/" + GameControler.PackageBGD[package]));           
            SCDic.Add(GameControler.PackageBGD[package], sc);
        }
        SoundManager.PlayConnection(SCDic[GameControler.PackageBGD[package]]);
        IsPlayed = false;

        current_package = package;
        current_level_no = level_no;
        BackButton.SetActive(false);
        TopMenu.SetActive(true);
        // The hint button is hidden for pack 0 levels 1 to 14: level 14 hides it, level 15 shows
        // it, and every level of other packs shows it.
        if (package == 0 && level_no < 15)
        {
               SetHintButtonEnable(false);
        }else
        {
               SetHintButtonEnable(true);
        }
        // Any previous game panel is destroyed first, so at most one GamePanel exists after this
        // call.
        DestroyGamePanel();

        // A null or empty cinematic skips the movie.
        if(levelXmlData.cinematic!=null && levelXmlData.cinematic!=string.Empty)
        {
            Handheld.PlayFullScreenMovie(levelXmlData.cinematic, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        }

        GameObject gamePanelPrefeb = (GameObject)Resources.Load("Prefebs/Map/GamePanel");
        LevelPanelObj.SetActive(false);
        GamePanelObj = GameObject.Instantiate(gamePanelPrefeb, transform);
        GamePanelObj.GetComponent<GamePanel>().InitMapXmlData(levelXmlData,package,level_no);
        Status = LevelSelectStatus.LevelSelectStatus_Game;
    }

    /// <summary>
    /// Shown when a restart needs a life. Buying requires LifeCount at most 1 and at least 100
    /// coins; with 150 coins and 1 life it sets lives to 5, leaves 50 coins and restarts the level.
    /// Otherwise the click only pulses the button.
    /// </summary>
    public void ShowNoLifeRestartPanel(int package,int level_no)
    {
        // The pause panel is hidden while this panel is open and shown again on close.
        if (PausePanelObj != null)
        {
            PausePanelObj.SetActive(false);
        }
        GameObject prefeb = Resources.Load<GameObject>("Prefebs/NoLifeRestartPanel");
        GameObject noLifePanelObj = GameObject.Instantiate(prefeb, transform);
        Button closeButton = noLifePanelObj.transform.Find("Root/CloseButton").GetComponent<Button>();
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.PlaySFX("hud_Button_Small_01");
            Destroy(noLifePanelObj);
            if(PausePanelObj!=null)
            {
                PausePanelObj.SetActive(true);
            }
        });
        Button buyLifeBtn = noLifePanelObj.transform.Find("Root/Button").GetComponent<Button>();
        buyLifeBtn.onClick.RemoveAllListeners();
        buyLifeBtn.onClick.AddListener(() =>
        {
            SoundManager.PlaySFX("hud_Button_Small_01");
            buyLifeBtn.enabled = false;
            RectTransform trans = buyLifeBtn.GetComponent<RectTransform>();
            float lScale = trans.localScale.x;
            trans.DOScale((lScale * 1.1f), 0.1f).OnComplete(() =>
            {
                trans.DOScale(lScale, 0.1f).OnComplete(() =>
                {
                    buyLifeBtn.enabled = true;
                    if (GameControler.Instance.LifeCount <= 1 && GameControler.Instance.Coins >= 100)
                    {
                        GameControler.Instance.LifeCount = 5;
                        GameControler.Instance.Coins -= 100;
                        StartNextLevel(package, level_no);
                        Destroy(noLifePanelObj);
                    }
                });
            });
        });
    }

    /// <summary>
    /// Hides whichever view is underneath: the pause panel if one exists, else the level list and
    /// Back button. Close restores what was hidden and reactivates any recorded failed panel.
    /// Buying needs LifeCount at most 0 and at least 100 coins.
    /// </summary>
    public void ShowNoLifePanel(int package,int level_no)
    {

        if (PausePanelObj != null)
        {
            PausePanelObj.SetActive(false);
        } else
        {
            if(LevelPanelObj.activeSelf)
            {
                BackButton.SetActive(false);
                LevelPanelObj.SetActive(false);
            }

        }
        GameObject prefeb = Resources.Load<GameObject>("Prefebs/NoLifePanel");
        GameObject noLifePanelObj = GameObject.Instantiate(prefeb, transform);
        Button closeButton = noLifePanelObj.transform.Find("Root/CloseButton").GetComponent<Button>();
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            SoundManager.PlaySFX("hud_Button_Small_01");
            if (PausePanelObj != null)
            {
                PausePanelObj.SetActive(true);
                
            }else
            {
                if(!LevelPanelObj.activeSelf)
                {
                    BackButton.SetActive(true);
                    LevelPanelObj.SetActive(true);
                }
            }
            if (failedPanelObj != null)
            {
                failedPanelObj.SetActive(true);
            }
            Destroy(noLifePanelObj);
        });
        Button buyLifeBtn = noLifePanelObj.transform.Find("Root/Button").GetComponent<Button>();
        buyLifeBtn.onClick.RemoveAllListeners();
        buyLifeBtn.onClick.AddListener(()=> {
            SoundManager.PlaySFX("hud_Button_Small_01");
            buyLifeBtn.enabled = false;
            RectTransform trans = buyLifeBtn.GetComponent<RectTransform>();
            float lScale = trans.localScale.x;
            trans.DOScale((lScale * 1.1f), 0.1f).OnComplete(()=> {
                trans.DOScale(lScale, 0.1f).OnComplete(()=> {
                    buyLifeBtn.enabled = true;
                    if (GameControler.Instance.LifeCount <= 0 && GameControler.Instance.Coins >= 100)
                    {
                        GameControler.Instance.LifeCount = 5;
                        GameControler.Instance.Coins -= 100;
                        // The failed panel is destroyed before the restart, so it does not stay
                        // over the new game.
                        if(failedPanelObj!=null)
                        {
                            Destroy(failedPanelObj);
                            failedPanelObj = null;
                        }
                        StartNextLevel(package, level_no);
                        Destroy(noLifePanelObj);
                        
                    }
                });
            });
        });
    }

    /// <summary>
    /// level_no is 1-based. Pack 0 has levels 1 to 25 and other packs have 1 to 75; a higher number
    /// means the pack is finished.
    /// </summary>
    public void StartNextLevel(int package,int level_no)
    {
        if (PausePanelObj != null)
        {
            Destroy(PausePanelObj);
            PausePanelObj = null;
            // Animations frozen by the pause are resumed before the next level begins.
            ResumeAllAnimator();
        }
        if ((package == 0 && level_no <= 25) || (package>0 && level_no<= 75))
        {
            // For example, level_no 1 uses index 0.
            StartGame(levelXmlDataList[level_no - 1], package, level_no);
        }else
        {
            // Index level_no - 2 is the last level played; for pack 0 and level_no 26 that is
            // index 24, level 25. Its chapterArt decides between an outro panel and returning to
            // the pack list.
            if (levelXmlDataList[level_no - 2].chapterArt != null && levelXmlDataList[level_no - 2].chapterArt != string.Empty)
            {
                DestroyGamePanel();
                GameObject prefeb = (GameObject)Resources.Load("Prefebs/OutroPanel");
                // The prefab variable is reused to hold the new instance.
                prefeb = GameObject.Instantiate(prefeb, transform);
                prefeb.GetComponent<OutroPanel>().InitOutroPanel(levelXmlDataList[level_no - 2].chapterArt);
            }else
            {
                BackToNextPackage();
            }
        }
    }

    /// <summary>
    /// Restores the pack music, refreshes PackagePanel, sends "ToRight" to its Scroll View, and
    /// destroys this panel.
    /// </summary>
    public void BackToNextPackage()
    {
        SoundManager.PlayConnection("Package");
        transform.parent.Find("PackagePanel").SendMessage("Refresh");
        transform.parent.Find("PackagePanel/Scroll View").SendMessage("ToRight");
        Destroy(gameObject);
    }

    /// <summary>
    /// Called to leave the pause: shows the top menu again and resumes the animations the pause
    /// froze.
    /// </summary>
    public void ResumeGame()
    {
        TopMenu.SetActive(true);
        if (PausePanelObj != null)
        {
            Destroy(PausePanelObj);
            PausePanelObj = null;
            ResumeAllAnimator();
        }
        Status = LevelSelectStatus.LevelSelectStatus_Game;
        PausePanelObj = null;
    }

    public void ShowFinishPanel(int star,int package, int level_no)
    {
        // The sound name is built from the star count; 3 stars plays "hud_LevelComplete_3Star_01".
        SoundManager.PlaySFX("hud_LevelComplete_" + star + "Star_01");
        TopMenu.SetActive(false);
        GameObject prefeb = Resources.Load<GameObject>("Prefebs/FinishPanel");
        // The finish panel is not stored in a field; nothing here destroys it.
        FinishPanel panel = GameObject.Instantiate(prefeb, transform).GetComponent<FinishPanel>();
        panel.InitFinishPanel(star, package, level_no);
    }

    public void ShowFailedPanel(int package, int level_no)
    {
        SoundManager.PlaySFX("hud_LevelFail_01");
        TopMenu.SetActive(false);
        GameObject prefeb = Resources.Load<GameObject>("Prefebs/FailedPanel");
        // Stored so ShowNoLifePanel can bring it back on close or destroy it before a restart.
        failedPanelObj = GameObject.Instantiate(prefeb, transform);
        failedPanelObj.GetComponent<FailedPanel>().InitFailedPanel(package, level_no);
    }

}
