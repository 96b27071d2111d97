/*
 * Extends a UI Button so that its pointer, move and drag events are also passed on by method name,
 * through SendMessage, to the object set as EventReciver; nothing is forwarded while that field is
 * unset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectButton : Button, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public GameObject EventReciver;

	public SelectBtnPos Pos;

	public override void OnMove (AxisEventData eventData)
	{
		base.OnMove (eventData);
		if (EventReciver) {
			EventReciver.SendMessage ("OnMove", eventData);
		}
	}

	public override void OnPointerDown (PointerEventData eventData)
	{
		// The base call keeps the Button's own pressed state and click handling; the drag handlers
		// have no base to call.
		base.OnPointerDown (eventData);

		if (EventReciver) {
			// SendMessage with its default options logs an error if no component on the receiver
			// has a matching method.
			EventReciver.SendMessage ("OnPointerDown", eventData);
		}
	}

	public override void OnPointerEnter (PointerEventData eventData)
	{
		base.OnPointerEnter (eventData);
		if (EventReciver) {
			EventReciver.SendMessage ("OnPointerEnter", eventData);
		}
	}

	public override void OnPointerExit (PointerEventData eventData)
	{
		base.OnPointerExit (eventData);
		if (EventReciver) {
			EventReciver.SendMessage ("OnPointerExit", eventData);
		}
	}

	public override void OnPointerUp (PointerEventData eventData)
	{
		base.OnPointerUp (eventData);
		if (EventReciver) {
			EventReciver.SendMessage ("OnPointerUp", eventData);
		}
	}


	public void OnBeginDrag (PointerEventData eventData)
	{
		if (EventReciver) {
			EventReciver.SendMessage ("OnBeginDrag", eventData);
		}
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (EventReciver) {
			EventReciver.SendMessage ("OnDrag", eventData);
		}
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		if (EventReciver) {
			EventReciver.SendMessage ("OnEndDrag", eventData);
		}
	}
}
