/*
 * Shows one package tile on the package screen. Refresh compares PackageIndex, counted from 1,
 * with GameControler.FinishPackage: tiles past the next unfinished package show a lock. Open tiles
 * get a click handler and a star count, or a gold ribbon once every star is won. A click scales
 * the tile up and back over 0.2 s, then opens that package's level select prefab under Canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Package : MonoBehaviour
{
    public int PackageIndex;
    public Sprite BackGround;
    private Button button;
    // Use this for initialization
    void Start()
    {
        Refresh();
    }
    public void Refresh()
    {

        // E.g. with FinishPackage 2, packages 1 to 3 are open and 4 onward show the lock.
        if (GameControler.Instance.FinishPackage + 1 < PackageIndex)//解锁
        {
            transform.Find("Root/BgImage/Lock").gameObject.SetActive(true);
            transform.Find("Root/BgImage/Star").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("Root/BgImage/Lock").gameObject.SetActive(false);
            transform.Find("Root/BgImage/Star").gameObject.SetActive(true);
            button = transform.Find("Root/BgImage").GetComponent<Button>();
            // Refresh can run many times, so old listeners are removed before adding one.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                SoundManager.PlaySFX("hud_Button_Large_01", false, 0, float.MaxValue, float.MaxValue, new Vector3());
                // Kept disabled to block repeat clicks until the new panel has finished scaling
                // in.
                button.enabled = false;
                OnSelectPackageBtnClick();
            });
            RefreshStar();
        }
    }

    private void RefreshStar()
    {
        int count = GameControler.Instance.GetStarCnt(PackageIndex - 1);
        // Each level gives at most three stars; levelCnt and GetStarCnt index packages from 0,
        // hence PackageIndex - 1.
        int total = GameControler.Instance.levelCnt[PackageIndex - 1] * 3;
        if (count != total)
        {
            transform.Find("Root/BgImage/Star/Text").GetComponent<Text>().text = count.ToString() + "/" + total.ToString();
        }
        else
        {
            transform.Find("Root/BgImage/Star").gameObject.SetActive(false);
            transform.Find("Root/BgImage/GoldRibbonImage").gameObject.SetActive(true);
        }
    }

    private void OnSelectPackageBtnClick()
    {
        RectTransform trans = transform.Find("Root").GetComponent<RectTransform>();
        float localScale = trans.localScale.x;
        trans.DOScale(localScale * 1.1f, 0.1f).OnComplete(() =>
        {
            trans.DOScale(localScale, 0.1f).OnComplete(() =>
            {
                // Prefab names are numbered from 0, matching PackageIndex - 1.
                GameObject panel = Instantiate(Resources.Load<GameObject>("Prefebs/LevelSelectPanel" + (PackageIndex - 1)),
                              GameObject.Find("Canvas").transform);
                panel.GetComponent<RectTransform>().DOScale(0, 0.3f).From().OnComplete(() =>
                {
                    button.enabled = true;
                });
            });

        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnBtnClick()
    {

    }
}
