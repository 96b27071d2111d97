/*
 * Fills one page of the level grid for a package. InitLevelPage stores the package settings,
 * clones the Content/Level template 24 times to make 25 cells and calls RefreshAllLevelObj. That
 * method numbers each cell, then sets a star sprite, colours and a click handler for cells that
 * have a star record or are the current level. A click bounces the button, then the
 * LevelSelectPanel five parents up either shows the no-life panel or starts the level with its
 * LevelXmlData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Serializable so the list of these in LevelPanel can be filled in the inspector.
/// </summary>
[System.Serializable]
public class LevelPageJson
{
    /// <summary>
    /// One label per page; LevelPanel indexes it by page number.
    /// </summary>
    public List<string> hard;
    public Color color;
    /// <summary>
    /// Level count of the package, from which LevelPanel derives its page count.
    /// </summary>
    public int totalLv;
    public Color cur_color;
    public Color cur_font_color;
}

public class LevelPage : MonoBehaviour {

    /// <summary>
    /// Static, so all pages share one set of star sprites loaded on the first InitLevelPage call.
    /// </summary>
    private static Sprite[] starSprites;
    /// <summary>
    /// Entry i is the cell for level start_lv_ + i.
    /// </summary>
    private List<GameObject> levelList = new List<GameObject>();
    private LevelPageJson json_;
    private int package_;
    private List<LevelXmlData> level_xml_data_list_;
    private int start_lv_;


    void Start () {
		
	}
	
	void Update () {
		
	}

    public void RefreshAllLevelObj() {//刷新

        #region 1.显示关卡上部的数字
        int lv = start_lv_;
        int package = GameControler.Instance.FinishPackage;
        int level = GameControler.Instance.FinishLevel;

        Color font_color_end = new Color(0, 0, 0, 0.5f);

        foreach (GameObject item in levelList)
        {
            item.transform.Find("Text").GetComponent<Text>().text = lv.ToString(); 
            item.transform.Find("BgImage").GetComponent<Image>().color = json_.color;

            // -1 is the default when no star record exists for this package and level.
            int star_num = GameControler.GetLevelStar(package_, lv, -1);//获取关卡星数
            
            // For example, with package_ 0, FinishPackage 0 and FinishLevel 7, level 7 is wired
            // and highlighted even without a star record, while level 8 without one only has its
            // star hidden.
            if (star_num != -1 || (package_ == package && lv == level))
            {
                if (star_num == -1)
                    item.transform.Find("StarImage").gameObject.SetActive(false);
                else
                {
                    GameObject go = item.transform.Find("StarImage").gameObject;
                    go.SetActive(true);
                    // star_num indexes the 4-element sprite array, so records must lie in 0 to 3.
                    go.GetComponent<Image>().sprite = starSprites[star_num];
                }

                #region 2.给关卡标记上数字并给数字加上事件监听器
                //start background color
                UnityEngine.UI.Button level_button = item.GetComponent<UnityEngine.UI.Button>();//获得button的组建

                // The number is saved on the button because the click handler runs later, after
                // lv has moved on.
                level_button.GetComponent<LevelButton>().LevelNo = lv;//赋值
                level_button.onClick.RemoveAllListeners();//清空所有委托函数
                level_button.onClick.AddListener(() => {                       //增加委托函数

                    SoundManager.PlaySFX("hud_Button_Small_01");//播放声音SFX
                    level_button.enabled = false;//设置级别按钮不可激活

                    // Scale is read at click time; the button grows to 1.1 times that scale over
                    // 0.1 s, then returns in 0.1 s before anything opens.
                    float scale = level_button.transform.localScale.x;
                    level_button.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(() => {
                        level_button.transform.DOScale(scale, 0.1f).OnComplete(() => {
                            // Read back from LevelButton, since lv has already advanced past this
                            // cell by the time of the click.
                            int level_no = level_button.GetComponent<LevelButton>().LevelNo;
                            // The LevelSelectPanel must sit exactly five parents above this page.
                            Transform lsp_obj = transform.parent.parent.parent.parent.parent;
                            if (GameControler.Instance.LifeCount <= 0)//判断生命值
                                lsp_obj.GetComponent<LevelSelectPanel>().ShowNoLifePanel(package_, level_no);//“生命值为0”窗口的控制
                            else
                                lsp_obj.GetComponent<LevelSelectPanel>().StartGame(level_xml_data_list_[level_no - 1], package_, level_no);//进入游戏主程序
                            level_button.enabled = true;//设置按钮可激活
                        });
                    });

                });
                #endregion

                #region 3.显示当前level颜色
                // Only the cell matching both FinishPackage and FinishLevel gets the current-level
                // colours; every other wired cell is reset to the defaults.
                if (package_ == package && lv == level)
                {
                    item.transform.Find("Text").GetComponent<Text>().color = json_.cur_font_color;
                    item.transform.Find("Text").GetComponent<Shadow>().effectColor = Color.white;
                    item.transform.Find("BgImage").GetComponent<Image>().color = json_.cur_color;
                }
                else {
                    item.transform.Find("Text").GetComponent<Text>().color = Color.white;
                    item.transform.Find("Text").GetComponent<Shadow>().effectColor = font_color_end;
                    item.transform.Find("BgImage").GetComponent<Image>().color = json_.color;
                }
                //end background color
                #endregion

            }
            else
                item.transform.Find("StarImage").gameObject.SetActive(false);
            // lv advances for every cell, locked ones included, so the numbers stay contiguous.
            lv++;
        }

        #endregion
    }

    public void InitLevelPage(string hard, int startLv, LevelPageJson json, int package,List<LevelXmlData> levelXmlDataList)
    {//加载关卡数据
        this.json_ = json;
        this.start_lv_ = startLv;
        this.package_ = package;
        this.level_xml_data_list_ = levelXmlDataList;//初始化关卡数据信息

        Transform Panel = transform.Find("Content");//获得关卡的那个面板
        Color c = json.color;

        #region 1.加载关卡星级的的图片到staeSprites
        //加载成功只会进入一次
        if (starSprites == null)
        {
            // Four sprites, stars_0 to stars_3, matching star counts 0 to 3.
            starSprites = new Sprite[4];//加载星级的图片

            for (int i = 0; i < 4; i++)
            { //循环0，1，2，3
                starSprites[i] = Resources.Load<Sprite>("Textures/Packages/GridBlock/stars_" + i + "@2x");
            }
        }
        #endregion

        #region 2.显示关卡相关信息
        // With startLv 26, the label ends in "26-50".
        transform.Find("Text").GetComponent<Text>().text = hard + startLv + "-" + (startLv + 24);//1-25

        GameObject levelObj = Panel.Find("Level").gameObject;//找到level关卡的对象并赋值个levelObj
        // The template itself becomes the first cell, so with 24 clones one page holds 25 levels.
        levelList.Add(levelObj);

        for (int i = 0; i < 24; i++) {//想关卡加入一个关卡的对象
            GameObject tmpObj = Instantiate(levelObj, Panel) ;
            levelList.Add(tmpObj);
        }
        #endregion

        #region 3.刷新关卡
        RefreshAllLevelObj();
        #endregion
        
    }
}
