using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Moves the farmer back and forth forever while the object is active; the run starts again
/// each time the object is re-activated.
/// </summary>
public class HomeFramer : MonoBehaviour
{
    void OnEnable()                          //初始化函数，继承至MonoBehaviour类
    {
        StartCoroutine(FarmerRun());            //主函数中调用协程
    }

    void Update()                                //在渲染帧时每帧不定时调用
    {

    }

    //农夫从一侧跑动到另一侧的效果
    IEnumerator FarmerRun()
    {
        RectTransform rect = GetComponent<RectTransform>();    //获得对象的矩形框
        while(true)                              //当为true时执行循环，为false时结束循环
        {
            // One cycle lasts 30 s: wait 5, run right for 10, wait 5 more, flip, run left for 10.
            yield return new WaitForSeconds(5);  //只返回等待5秒之后
            rect.localScale = new Vector3(1, 1, 1);
            rect.DOLocalMove(new Vector3(500, 0, 0), 10).SetEase(Ease.Linear);
            yield return new WaitForSeconds(15);//只返回等待15秒之后
            // A negative x scale mirrors the sprite so it faces the direction of travel.
            rect.localScale = new Vector3(-1, 1, 1);
            rect.DOLocalMove(new Vector3(-500, 0, 0), 10).SetEase(Ease.Linear);
            yield return new WaitForSeconds(10);
        }
    }
}
