/*
 * Updates the shared background when a page of the package scroll view is centered. It shows the
 * lock image for packages past the next unlocked one and crossfades the background sprite to the
 * page's Package.BackGround.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ScrollViewChildOnCenter : UUICenterOnChild
{
    private GameObject backGroundObj = null;
    private Transform currentSel = null;
    public override void OnSelectPage(Transform selectTrans)
    {
        base.OnSelectPage(selectTrans);
        // Centering the same page again does nothing beyond the base call.
        if (currentSel == selectTrans)
        {
            return;
        }
        currentSel = selectTrans;
        if (backGroundObj == null)
        {
            // Looked up once by path and kept for later selections.
            backGroundObj = GameObject.Find("Canvas/PackagePanel/BgImage");
        }
        Package pkg = selectTrans.GetComponent<Package>();
        if (pkg.PackageIndex > GameControler.Instance.FinishPackage + 1)
        {
            backGroundObj.transform.Find("Image").gameObject.SetActive(true);
        }
        else
        {
            backGroundObj.transform.Find("Image").gameObject.SetActive(false);
        }
        Image backImage = backGroundObj.GetComponent<Image>();
        // No fade runs when the page's sprite is already shown.
        if (backImage.sprite != pkg.BackGround)
        {
            // Fades to half alpha, swaps in the sprite of the page selected by then, then fades
            // back to full, taking 0.2 s overall.
            backImage.DOFade(0.5f, 0.1f).OnComplete(() =>
            {
                ChangeBgSprite(currentSel.GetComponent<Package>().BackGround, backImage);
            }).SetEase(Ease.Linear);
        }
    }

    private void ChangeBgSprite(Sprite sp, Image img)
    {
        img.sprite = sp;
        img.DOFade(1f, 0.1f).SetEase(Ease.Linear);
    }
}
