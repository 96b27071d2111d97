/*
 * Builds the scrollable list of level pages for one package. It picks that package's LevelPageJson
 * from the inspector list and clones the LevelPage template once for each extra page. Each page is
 * initialized with its label and first level number, then the scroll content is widened to hold
 * all pages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelPanel : MonoBehaviour {

    public List<LevelPageJson> LevelPageData;
    private List<LevelXmlData> levelXmlDataList;

    void Start () {
		
	}
	
	void Update () {
		
	}

    /// <summary>
    /// Builds one page per 25 levels of the package, a last partial page included, and sizes the
    /// scroll content to fit them.
    /// </summary>
    public void InitLevelPanel(int package, List<LevelXmlData> level_xml_data)
    {
        levelXmlDataList = level_xml_data;
        LevelPageJson packageJson = LevelPageData[package];//LevelPageData是一个List<LevelPageJson>列表。

        //计算页数
        int pageNum = (packageJson.totalLv + 24) / 25;
        List<GameObject> pageList = new List<GameObject>();//列表对象

        //加载页数
        GameObject templatePage = transform.Find("Scroll View/Viewport/Content/LevelPage").gameObject;
        pageList.Add(templatePage);
        // Starts at 1 because the template serves as page 0; with totalLv 60, pageNum is (60 + 24)
        // / 25 = 3.
        for (int i=1;i< pageNum;i++){ //1，2，3，4，5
            GameObject go = Instantiate(templatePage, templatePage.transform.parent);
            pageList.Add(go);
        }

        //显示每页背景
        int no = 0;
        foreach(var item in pageList){
            // Page 2 starts at level 51; hard needs at least pageNum entries.
            item.GetComponent<LevelPage>().InitLevelPage(packageJson.hard[no], no * 25 + 1, packageJson, package, levelXmlDataList);
            no++;
        }


        //设置content的长度
        RectTransform content = transform.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
        // Width is one page's width times the page count, with the height unchanged.
        content.sizeDelta = new Vector2(templatePage.GetComponent<RectTransform>().sizeDelta.x * pageNum, content.sizeDelta.y);
    }


}
