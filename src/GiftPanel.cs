/*
 * Runs a two-step reward popup. Tapping the gift plays its opening animation, and a coroutine
 * waits for that clip's length before hiding the gift and showing the coin. Tapping the coin adds
 * 10 coins on the shared GameControler instance, clears its giftPanelObj reference and destroys
 * the whole panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GiftPanel : MonoBehaviour {

	void Start () {                                                //初始化函数，继承至MonoBehaviour类
        Button giftBtn = transform.Find("Root/Gift").GetComponent<Button>();
        giftBtn.onClick.RemoveAllListeners();
        giftBtn.onClick.AddListener(() => {
            {
                // Turning the Button component off blocks repeat taps while the animation plays;
                // OnClickGift turns it back on after hiding the gift.
                giftBtn.enabled = false;                           //设置按钮为不可激活

                Animator animator = giftBtn.GetComponent<Animator>();
                float animTime = 0;
                // Uses the clip length so the coroutine waits exactly as long as the animation; if
                // no clip matches, animTime stays 0 and the coin shows at once.
                foreach (AnimationClip item in animator.runtimeAnimatorController.animationClips)
                {
                    if (item.name == "gift_interactive")
                    {
                        animTime = item.length;
                        break;
                    }
                }
                // Normalized time 0 on layer 0 restarts the clip from its first frame even if it
                // is already playing.
                animator.Play("gift_interactive", 0, 0);
                StartCoroutine(OnClickGift(animTime, giftBtn));       //开启协同程序
            }
        });

        Button coinBtn = transform.Find("Root/Coin/Button").GetComponent<Button>();
        coinBtn.onClick.RemoveAllListeners();
        coinBtn.onClick.AddListener(()=> {                         //事件监听器函数
            GameControler.Instance.Coins += 10;                    //增加金币
            // Clearing the reference first means the shared controller stops pointing at this
            // panel before it is destroyed.
            GameControler.Instance.giftPanelObj = null;            //设置预制件为空
            Destroy(gameObject);                                   //销毁预制件
        });
	}

    IEnumerator OnClickGift(float time,Button giftBtn)            //开启协同程序
    {
        // WaitForSeconds counts scaled time, so a zero time scale holds the gift on screen
        // indefinitely.
        yield return new WaitForSeconds(time);                    //等待动画播放完毕
        giftBtn.gameObject.SetActive(false);                      //设置对象为非激活
        giftBtn.enabled = true;                                   //设置对象为可激活
        transform.Find("Root/Coin").gameObject.SetActive(true);   //获得子对象并将其激活
    }

	void Update () {
		
	}
}
