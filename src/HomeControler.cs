/*
 * Drives the home screen. Start caches and hides the settings panel, wires the start button to
 * load the Package scene and hides the shop button. Opening settings or a shop panel loaded from
 * Resources pops it in with a scale tween and calls StopBackAnimation, which hides the farmer and
 * Collect area, freezes three animators and pauses the cloud tweens. Closing settings, or the
 * shop's ShopPanelClose event, calls ResumeBackAnimation to undo each of these changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HomeControler : MonoBehaviour
{
    /// <summary>
    /// Set in Start; OnSettingBtnClick and OnHomeBtnClick use them, so Start must run first.
    /// </summary>
    private Transform setting_panel_;                     //转换声明私有变量
    private Transform setting_content_;
    /// <summary>
    /// Holds the live shop instance from OnShopBtnClick until its close event fires, and null
    /// otherwise.
    /// </summary>
    private GameObject shopPanelObj = null;

    // Use this for initialization
    void Start ()                              //初始化函数，继承至MonoBehaviour类
    {

        setting_panel_ = transform.Find("SettingPanel");       //将对象相关的设置赋值给setting_panel_变量
        setting_content_ = setting_panel_.Find("Content");
        setting_panel_.gameObject.SetActive(false);            //设置对象为非激活

        // 挂接 开始按钮
        Button start_button = transform.Find("Main/Collect/StartBtn").GetComponent<Button>();
        start_button.onClick.AddListener(()=> {           //事件监听器函数
            {
                start_button.enabled = false;                         //设置按钮为不可激活
                SoundManager.PlaySFX("hud_Button_Large_01");          //播放音效
                UnityEngine.SceneManagement.SceneManager.LoadScene("Package");//加载场景
                // LoadScene takes effect on a later frame, so this line still runs before the home
                // scene is unloaded.
                start_button.enabled = true;                          //设置按钮为可激活
            }
        });

        // 挂接 买钻石按钮
        Button shop_button = transform.Find("Main/ShopBtn").GetComponent<Button>();
        // The shop button is hidden at startup, though OnShopBtnClick stays public.
        shop_button.gameObject.SetActive(false);               //设置对象为非激活
    }

    // Update is called once per frame
    void Update ()                                  //在渲染帧时每帧不定时调用
    {

    }

    //点击商店按钮
    public void OnShopBtnClick()
    {
        SoundManager.PlaySFX("hud_Button_Small_01");
        //实例化对象
        GameObject obj = Resources.Load<GameObject>("Prefebs/ShopPanel");
        // Parented under this object, so it draws within the home screen's hierarchy.
        shopPanelObj = Instantiate(obj, this.transform);
        // With From, the tween runs from scale 0 up to the prefab's own scale, giving a pop-in.
        shopPanelObj.transform.DOScale(0, 0.3f).From();
        //添加监听器
        shopPanelObj.GetComponent<ShopPanel>().ShopPanelClose += HomeControler_ShopPanelClose;

        StopBackAnimation();
    }

    /// <summary>
    /// Unsubscribes while shopPanelObj is still set, then drops the reference; the event must fire
    /// before shopPanelObj is cleared or replaced.
    /// </summary>
    private void HomeControler_ShopPanelClose() {
        //移除监听器
        shopPanelObj.GetComponent<ShopPanel>().ShopPanelClose -= HomeControler_ShopPanelClose;
        shopPanelObj = null;

        ResumeBackAnimation();
    }

    /// <summary>
    /// 点击设置按钮
    /// </summary>
    public void OnSettingBtnClick()
    {
        SoundManager.PlaySFX("hud_Button_Small_01");           //播放音效按钮控件的按住抬起的声音
        setting_panel_.gameObject.SetActive(true);            //显示设置面板
        // OnHomeBtnClick leaves the content at scale 0, so it is reset to 1 here for From to tween
        // from 0 back up to 1.
        setting_content_.localScale = Vector3.one;
        setting_content_.DOScale(0, 0.3f).From();

        StopBackAnimation();
    }

    /// <summary>
    /// 点击主页按钮
    /// </summary>
    public void OnHomeBtnClick()
    {
        SoundManager.PlaySFX("hud_Button_Small_01");
        
        // The panel is deactivated only when the shrink finishes, so the closing animation stays
        // visible.
        setting_content_.DOScale(0, 0.3f).OnComplete(()=>{
            setting_panel_.gameObject.SetActive(false);
        });

        // The background restarts at once, while the settings content is still shrinking.
        ResumeBackAnimation();
    }

    /// <summary>
    /// Each path must exist under Main, because Find returns null otherwise and the next call
    /// throws.
    /// </summary>
    private void StopBackAnimation() {
        transform.Find("Main/Farmer").gameObject.SetActive(false);
        transform.Find("Main/Rooster").GetComponent<Animator>().speed = 0;
        transform.Find("Main/ChickenBaby").GetComponent<Animator>().speed = 0;
        transform.Find("Main/ChickWhite").GetComponent<Animator>().speed = 0;
        transform.Find("Main/Collect").gameObject.SetActive(false);
        // By default this collects tweens on Clouds itself and its active children only.
        DOTweenAnimation[] cloudsAnim = transform.Find("Main/Clouds").GetComponentsInChildren<DOTweenAnimation>();
        foreach (DOTweenAnimation item in cloudsAnim)
        {
            item.DOPause();
        }
    }


    /// <summary>
    /// Mirrors StopBackAnimation step for step; speed 1 returns the animators to normal playback.
    /// </summary>
    private void ResumeBackAnimation() {
        transform.Find("Main/Farmer").gameObject.SetActive(true);
        transform.Find("Main/Rooster").GetComponent<Animator>().speed = 1f;
        transform.Find("Main/ChickenBaby").GetComponent<Animator>().speed = 1f;
        transform.Find("Main/ChickWhite").GetComponent<Animator>().speed = 1f;
        transform.Find("Main/Collect").gameObject.SetActive(true);
        DOTweenAnimation[] cloudsAnim = transform.Find("Main/Clouds").GetComponentsInChildren<DOTweenAnimation>();
        foreach (DOTweenAnimation item in cloudsAnim)
        {
            item.DOPlay();
        }
    }
}
