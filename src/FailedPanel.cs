/*
 * Runs the level-failed screen: InitFailedPanel stores the package and level, and Start wires the
 * level-select and restart buttons, fills five life icons from GameControler.Instance.LifeCount
 * and shows the ad button when an ad is loaded. Each button plays a click sound, is disabled,
 * grows to 1.1 scale and back over 0.1 s each, then hands control to the LevelSelectPanel on the
 * parent.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FailedPanel : MonoBehaviour {
    private int package_;
    private int level_no_;
    // Use this for initialization
    void Start() {
        var levelBtn = this.transform.Find("LevelButton").GetComponent<Button>();
        levelBtn.onClick.AddListener(delegate {
            SoundManager.PlaySFX("hud_Button_Small_01");
            levelBtn.enabled = false;
            var scale = 1f;
            levelBtn.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(delegate {
                levelBtn.transform.DOScale(scale, 0.1f).OnComplete(delegate {
                    this.transform.parent.GetComponent<LevelSelectPanel>().ShowLevelSelectPanel();
                    Destroy(this.gameObject);
                // Destroy takes effect at the end of the frame, so this line still runs after it.
                levelBtn.enabled = true;
                });
            });
        });
        var restartBtn = this.transform.Find("RestartButton").GetComponent<Button>();
        restartBtn.onClick.AddListener(delegate {
            SoundManager.PlaySFX("hud_Button_Small_01");
            restartBtn.enabled = false;
            var scale = 1f;
            restartBtn.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(delegate {
                restartBtn.transform.DOScale(scale, 0.1f).OnComplete(delegate {
                    // With no lives left the panel is only hidden, not destroyed, and the no-life
                    // panel gets the same package and level; otherwise the same level restarts.
                    if(GameControler.Instance.LifeCount <= 0)
                    {
                        this.transform.parent.GetComponent<LevelSelectPanel>().ShowNoLifePanel(this.package_, this.level_no_);
                        this.gameObject.SetActive(false);
                    }
                    else
                    {
                        this.transform.parent.GetComponent<LevelSelectPanel>().StartNextLevel(this.package_, this.level_no_);
                        Destroy(this.gameObject);
                    }
                
                    restartBtn.enabled = true;
                    });
            });
        });
        var lifeCount = GameControler.Instance.LifeCount;
        // Icons up to LifeCount use sprite 0, the next one sprite 1 and the rest sprite 2; with
        // LifeCount 2, Image1 and Image2 get 0, Image3 gets 1, Image4 and Image5 get 2.
        for(int i=1;i<=5;i++)
        {
            if (lifeCount>=i)
            {
                this.transform.Find("Life/Image"+i.ToString()).GetComponent<FailedLife>().RefreshImage(0);
            }
            else if(lifeCount+1 == i)
            {
                this.transform.Find("Life/Image" + i.ToString()).GetComponent<FailedLife>().RefreshImage(1);
            }
            else
            {
                this.transform.Find("Life/Image" + i.ToString()).GetComponent<FailedLife>().RefreshImage(2);
            }
        }
        if (GameControler.Instance.IsWatchAdIsLoaded())
        {
            this.transform.Find("WatchAdsButton").gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update() {

    }
    /// <summary>
    /// package_ and level_no_ stay 0 until this is called, and the restart path reads them.
    /// </summary>
    public void InitFailedPanel(int package, int level_no)
    {
        package_ = package;
        level_no_ = level_no;
    }
}
