// Stand-in for the UUICenterOnChild scroll helper (centres one page of a horizontal scroll view; outside the project).
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UUICenterOnChild : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private float pressX;

    public int CurrentPage { get; private set; }

    private void Start()
    {
        CenterOn(0);
    }

    public void CenterOn(int index)
    {
        Transform content = transform.Find("Viewport/Content");
        if (content == null || content.childCount == 0)
        {
            return;
        }
        CurrentPage = Math.Max(0, Math.Min(index, content.childCount - 1));
        Transform page = content.GetChild(CurrentPage);
        Vector3 position = content.localPosition;
        content.localPosition = new Vector3(-page.localPosition.x, position.y, position.z);
        OnSelectPage(page);
    }

    public virtual void OnSelectPage(Transform selectTrans)
    {
    }

    public void ToRight()
    {
        CenterOn(CurrentPage + 1);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        pressX = eventData.position.x;
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float dx = eventData.position.x - pressX;
        if (dx != 0f)
        {
            CenterOn(CurrentPage + (dx < 0f ? 1 : -1));
        }
    }
}
