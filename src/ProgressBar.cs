/*
 * Shows progress by resizing the Back/Cover rect to a fraction of the width it had at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {

    //定义私有变量
    private RectTransform cover_;
    /// <summary>
    /// The cover width captured at Start counts as full progress.
    /// </summary>
    private float total_len_;

    //定义公共变量
    public float Progress;

    void Start () {                                  //初始化函数，继承至MonoBehaviour类
        cover_ = transform.Find("Back/Cover").GetComponent<RectTransform>();//将转换给name="Back/Cover"对象中的矩形框赋值给cover
        total_len_ = cover_.sizeDelta.x;          //sizeDelta是在Recttransform矩形转换组件中获得的矩形框的宽度
        SetProgress(0);
    }

    void Update () {                                 //在渲染帧时每帧不定时调用
		
	}

    public void SetProgress(float progress) {         //设置进度方法
        this.Progress = progress;
        // Total 400 and progress 0.5 give width 200; values outside 0 to 1 are not clamped.
        cover_.sizeDelta = new Vector2(total_len_ * progress, cover_.sizeDelta.y);//按进度设置覆盖条的宽度
    }
}
