/*
 * Pause menu for a level in play. InitPausePanel must run before any button is pressed, since it
 * stores the LevelSelectPanel, package and level number the handlers use. Each button disables
 * itself, scales to 1.1 and back over 0.2 s, then acts through the LevelSelectPanel on this
 * object's parent and enables itself again. Whether the level was already played decides between
 * warning panels and direct actions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;


public class PausePanel : MonoBehaviour
{
    // Use this for initialization
    private int package_;
    private int level_no_;
    private LevelSelectPanel levelSelPanel;
    void Start()
    {
        Button levelBtn = transform.Find("LevelButton").GetComponent<Button>();
        levelBtn.onClick.AddListener(() =>
        {
            SoundManager.PlaySFX("hud_Button_Small_01", false, 0, float.MaxValue, float.MaxValue, new Vector3());
            levelBtn.enabled = false;
            float scale = 1f;
            levelBtn.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(() =>
            {
                levelBtn.transform.DOScale(scale, 0.1f).OnComplete(() =>
                {
                    // IsPlayed comes from the panel stored by InitPausePanel, while the action
                    // goes to the parent's LevelSelectPanel.
                    if (levelSelPanel.IsPlayed)
                    {
                        transform.parent.GetComponent<LevelSelectPanel>().ShowWarnningPanel();
                    }
                    else
                    {
                        transform.parent.GetComponent<LevelSelectPanel>().ShowLevelSelectPanel();
                    }
                    levelBtn.enabled = true;
                });
            });
        });
        Button restartBtn = transform.Find("RestartButton").GetComponent<Button>();
        restartBtn.onClick.AddListener(() =>
        {
            SoundManager.PlaySFX("hud_Button_Small_01", false, 0, float.MaxValue, float.MaxValue, new Vector3());
            restartBtn.enabled = false;
            float scale = 1f;
            restartBtn.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(() =>
            {
                restartBtn.transform.DOScale(scale, 0.1f).OnComplete(() =>
                {
                    if (levelSelPanel.IsPlayed)
                    {
                        // With one life or fewer, a restart goes to the no-life panel; otherwise
                        // it goes to a restart warning.
                        if (GameControler.Instance.LifeCount <= 1)
                        {
                            transform.parent.GetComponent<LevelSelectPanel>().ShowNoLifeRestartPanel(package_, level_no_);
                        }
                        else
                        {
                            transform.parent.GetComponent<LevelSelectPanel>().ShowRestartWarnningPanel(package_, level_no_);
                        }
                    }
                    else
                    {
                        // A level not yet played restarts directly, without any warning.
                        transform.parent.GetComponent<LevelSelectPanel>().StartNextLevel(package_, level_no_);
                    }
                    restartBtn.enabled = true;
                });
            });

        });
        // Whatever its name, this button only resumes the current game through ResumeGame.
        Button nextLvBtn = transform.Find("NextLevelButton").GetComponent<Button>();
        nextLvBtn.onClick.AddListener(() =>
        {
            SoundManager.PlaySFX("hud_Button_Small_01", false, 0, float.MaxValue, float.MaxValue, new Vector3());
            nextLvBtn.enabled = false;
            float scale = 1f;
            nextLvBtn.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(() =>
            {
                nextLvBtn.transform.DOScale(scale, 0.1f).OnComplete(() =>
                {
                    transform.parent.GetComponent<LevelSelectPanel>().ResumeGame();
                    nextLvBtn.enabled = true;
                });
            });
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitPausePanel(LevelSelectPanel lvSelPanel, int package, int level_no)
    {
        levelSelPanel = lvSelPanel;
        package_ = package;
        level_no_ = level_no;
        // E.g. package 0 and level 3 give the first package name followed by 第3关.
        transform.Find("LevelText").GetComponent<Text>().text = PackageName.Name[package] + "第" + level_no.ToString() + "关";
    }
}
