/*
 * Drives the package selection screen. A home button loads Home in the background and activates it
 * once its press animation ends, and a coin button has an empty handler. Labels show the star
 * total over all nine packages and the coin count. Refresh updates those labels and every Package
 * tile under the scroll content.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PackagePanel : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        Button home_btn = transform.Find("HomeButton").GetComponent<Button>();
        home_btn.onClick.AddListener(() =>
        {
            SoundManager.PlaySFX("hud_Button_Small_01", false, 0, float.MaxValue, float.MaxValue, new Vector3());
            home_btn.enabled = false;
            // Loading starts at once, but activation waits until the 0.2 s scale up and back
            // finishes.
            AsyncOperation operation = SceneManager.LoadSceneAsync("Home");
            operation.allowSceneActivation = false;
            home_btn.transform.DOScale(1.1f, 0.1f).OnComplete(() =>
            {
                home_btn.transform.DOScale(1.0f, 0.1f).OnComplete(() =>
                {
                    operation.allowSceneActivation = true;
                    home_btn.enabled = true;
                });
            });
        });
        Button coinBtn = transform.Find("Coins/CoinImage").GetComponent<Button>();
        coinBtn.onClick.AddListener(() =>
        {
        });
        RefreshCoinAndStar();
    }

    private void RefreshCoinAndStar()
    {
        int starCnt = 0;
        // Nine packages are summed, matching the count of names in PackageName.Name.
        for (int i = 0; i < 9; i++)
        {
            starCnt += GameControler.Instance.GetStarCnt(i);
        }
        transform.Find("Star/Text").GetComponent<Text>().text = starCnt.ToString();
        transform.Find("Coins/Text").GetComponent<Text>().text = GameControler.Instance.Coins.ToString();
    }

    public void Refresh()
    {
        RefreshCoinAndStar();
        Package[] packages = transform.Find("Scroll View/Viewport/Content").GetComponentsInChildren<Package>();
        foreach (var package in packages)
        {
            package.Refresh();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
