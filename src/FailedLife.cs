using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FailedLife : MonoBehaviour {
    public int LifeIndex;
    public List<Sprite> SpriteList;
    public void RefreshImage(int index) {
        // Out-of-range indexes are ignored, so the sprite stays unchanged.
        if(index<0 || index>=SpriteList.Count)
        {
            return;
        }
        GetComponent<Image>().sprite = SpriteList[index];
    }
    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {

    }
}
