/*
 * Runs the level-complete screen: InitFinishPanel stores the package and level, staggers the star
 * animations and sets the rating and level texts, while Start wires three buttons that each pulse
 * before handing control to the LevelSelectPanel on the parent. The coin count is written in Start
 * and kept current through the CoinChange event, subscribed in OnEnable and removed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FinishPanel : MonoBehaviour {
    private int package_;
    private int level_no_;
    // Use this for initialization
    void Start() {
        var levelBtn = this.transform.Find("LevelButton").GetComponent<Button>();
        var restartBtn = this.transform.Find("RestartButton").GetComponent<Button>();
        var nextLvBtn = this.transform.Find("NextLevelButton").GetComponent<Button>();
        levelBtn.onClick.AddListener(delegate {
            SoundManager.PlaySFX("hud_Button_Small_01");
            levelBtn.enabled = false;
            var scale = 1f;
            // The button stays disabled through the 0.1 s grow and 0.1 s shrink, so repeated
            // clicks during the pulse are ignored.
            levelBtn.transform.DOScale(scale*1.1f, 0.1f).OnComplete(delegate {
                levelBtn.transform.DOScale(scale, 0.1f).OnComplete(delegate {
                    this.transform.parent.GetComponent<LevelSelectPanel>().ShowLevelSelectPanel();
                    Destroy(this.gameObject);
                levelBtn.enabled = true;
                });
            });
        });
        restartBtn.onClick.AddListener(delegate {
            SoundManager.PlaySFX("hud_Button_Small_01");
            restartBtn.enabled = false;
            var scale = 1f;
            restartBtn.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(delegate {
                restartBtn.transform.DOScale(scale, 0.1f).OnComplete(delegate {
                    this.transform.parent.GetComponent<LevelSelectPanel>().StartNextLevel(this.package_,this.level_no_);
                    Destroy(this.gameObject);
                    restartBtn.enabled = true;
                    });
            });
            
            });
        nextLvBtn.onClick.AddListener(delegate {
            SoundManager.PlaySFX("hud_Button_Small_01");
            nextLvBtn.enabled = false;
            var scale = 1f;
            nextLvBtn.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(delegate {
                nextLvBtn.transform.DOScale(scale, 0.1f).OnComplete(delegate {
                    // Loads level_no_ + 1 in the same package, while restart passes level_no_
                    // unchanged.
                    this.transform.parent.GetComponent<LevelSelectPanel>().StartNextLevel(this.package_, this.level_no_ + 1);
                    Destroy(this.gameObject);
                    nextLvBtn.enabled = true;
                    });
            });

            });
        this.transform.Find("ScoreImage/Text").GetComponent<Text>().text = (GameControler.Instance.Coins).ToString(); 
        if(GameControler.Instance.IsWatchAdIsLoaded())
        {
            this.transform.Find("WatchAdsButton").gameObject.SetActive(true);
        }
    }

    private void OnEnable()
    {
        GameControler.Instance.CoinChange += Instance_CoinChange;
    }

    private void Instance_CoinChange()
    {
        this.transform.Find("ScoreImage/Text").GetComponent<Text>().text = (GameControler.Instance.Coins).ToString(); 
    }

    private void OnDisable()
    {
        // Skips unsubscribing when GameControler.Instance is already null, which avoids a
        // NullReferenceException.
        if(GameControler.Instance != null){GameControler.Instance.CoinChange -= Instance_CoinChange;}
    }

    // Update is called once per frame
    void Update() {

    }
    public void InitFinishPanel(int star,int package,int level_no)
    {
        package_ = package;
        level_no_ = level_no;
        // StartCoroutine needs this object to be active, so the panel must be active when this is
        // called.
        StartCoroutine(PlayStarAnim(star));
        var text = transform.Find("Text").GetComponent<Text>();
        // Only star values 1, 2 and 3 set a rating text; any other value leaves the text as it
        // was.
        switch (star)
        {
            case 1:
                text.text = "凑合";
                break;
            case 2:
                text.text = "不错";
                break;
            case 3:
                text.text = "非凡";
                break;
        }
        // PackageName.Name is indexed directly by package, and the level number sits between two
        // fixed characters.
        transform.Find("LevelText").GetComponent<Text>().text = PackageName.Name[package] + "第" + (level_no).ToString() + "关";
    }
    IEnumerator PlayStarAnim(int star)
    {
        var anim_left = transform.Find("star_yellow_left").gameObject.GetComponent<Animator>();
        anim_left.Play("star_yellow_left",0,0);
        // Each star waits a third of its clip's length before the next one starts, so the three
        // animations overlap; if a clip name is not found the wait is 0.
        float times = GetAnimLength(anim_left, "star_yellow_left")/3;
        yield return new WaitForSeconds(times);
        var anim_center = transform.Find("star_yellow_center").gameObject.GetComponent<Animator>();
        // Two or more stars play the yellow center clip, fewer play the clear one; with star 2 the
        // sequence is yellow left, yellow center, clear right.
        if (star >= 2)
        {
            anim_center.Play("star_yellow_center", 0,0);
            times = GetAnimLength(anim_center, "star_yellow_center") / 3;
            yield return new WaitForSeconds(times);
        }
        else
        {
            anim_center.Play("star_clear_center", 0,0);
            times = GetAnimLength(anim_center, "star_clear_center") / 3;
            yield return new WaitForSeconds(times);
        }
        var anim_right = transform.Find("star_yellow_right").gameObject.GetComponent<Animator>();
        if (star >= 3)
        {
            anim_right.Play("star_yellow_right",0,0);
            times = GetAnimLength(anim_right, "star_yellow_right") / 3;
            yield return new WaitForSeconds(times);
        }
        else
        {
            anim_right.Play("star_clear_right", 0,0);
            times = GetAnimLength(anim_right, "star_clear_right") / 3;
            yield return new WaitForSeconds(times);
        }
    }
    /// <summary>
    /// Searches every clip in the controller by exact name and returns the first match's length in
    /// seconds, or 0 when none matches.
    /// </summary>
    float GetAnimLength(Animator anim,string name)
    {
        foreach(var clip in anim.runtimeAnimatorController.animationClips)
        {
            if(clip.name == name)
            {
                return clip.length;
            }
        }
        return 0;
    }
}
