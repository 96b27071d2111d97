/*
 * Sets up a shop panel: the close button announces the close and then shrinks the panel away, and
 * the two buy buttons give a short pulse on each click.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel : MonoBehaviour
{
    public delegate void ShopPanelCloseHandler();
    public event ShopPanelCloseHandler ShopPanelClose;
    // Use this for initialization
    void Start()
    {
        Button closeBtn = transform.Find("Root/CloseButton").GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {

            SoundManager.PlaySFX("hud_Button_Small_01");
            // Subscribers are told before the 0.3 second shrink starts; the panel object is
            // destroyed only when the tween completes.
            if (ShopPanelClose != null) ShopPanelClose();
            transform.gameObject.transform.DOScale(0, 0.3f).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        });
        Button buyCoinBtn = transform.Find("Root/BuyCoinButton").GetComponent<Button>();
        buyCoinBtn.onClick.AddListener(() =>
        {   
            // With the Button disabled, further clicks are ignored until the pulse ends, so a
            // second click cannot capture an already enlarged scale as its base.
            buyCoinBtn.enabled = false;
            SoundManager.PlaySFX("hud_Button_Small_01");
            // Only the x scale is read, and DOScale applies it to all axes: the button grows to
            // 1.1 times that and returns to it, 0.1 seconds each way.
            var scale = buyCoinBtn.transform.localScale.x;
            buyCoinBtn.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(() =>
            {
                buyCoinBtn.transform.DOScale(scale, 0.1f)
                .OnComplete(() =>
                {
                    buyCoinBtn.enabled = true;
                });
            });
        });
        Button buyHintsBtn = transform.Find("Root/BuyHintsButton").GetComponent<Button>();
        buyHintsBtn.onClick.AddListener(() =>
        {
            buyHintsBtn.enabled = false;
            SoundManager.PlaySFX("hud_Button_Small_01");
            var scale = buyHintsBtn.transform.localScale.x;
            buyHintsBtn.transform.DOScale(scale * 1.1f, 0.1f).OnComplete(() =>
            {
                buyHintsBtn.transform.DOScale(scale, 0.1f)
                .OnComplete(() =>
                {
                    buyHintsBtn.enabled = true;
                });
            });
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
