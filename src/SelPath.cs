/*
 * Draws one path bar on a UI grid from a start cell to an end cell. InitPath must run first: it
 * records the cell sizes and the bar's original size, shifts the bar left by half its scaled width
 * and tints it by bunny type. Dir must be set before EndPos, because the EndPos setter calls
 * RefreshLength, which rotates and lengthens the bar for that direction. Once StartMove is set,
 * Update shortens the bar as the object moves.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelPath : MonoBehaviour
{
	[HideInInspector]
	public SelectBtnPos Pos;
	[HideInInspector]
	public float CellWidth;
	[HideInInspector]
	public float CellHeight;

	[HideInInspector]
	public DIR_TYPE Dir = DIR_TYPE.DIR_INVALID;

	/// <summary>
	/// Indexed by the int value of the bunny type in InitPath, so it needs an entry for every type
	/// passed there.
	/// </summary>
	public List<Color>  PathColor;// 颜色
	public bool IsPause;// 是否暂停

	private SelectBtnPos endPos;
	private float OriginalWidth;
	private float OriginalHeight;
	private Vector3 OriginalPos;

	// 结束按钮的位置
	[HideInInspector]
	public SelectBtnPos       EndPos
	{
		get
		{
			return endPos;
		}
		set
		{
			endPos = value;
			RefreshLength ();
		}
	}

	void Start ()
	{

	}

	public void InitPath (SelectBtnPos start_pos, float cell_width, float cell_height, BUNNY_TYPE bunny_type)
	{
		Pos = start_pos;

		CellWidth = cell_width;
		CellHeight = cell_height;
		OriginalWidth = GetComponent<RectTransform> ().sizeDelta.x;
		OriginalHeight = GetComponent<RectTransform> ().sizeDelta.y;
		Vector3 pos = transform.localPosition;
		float sX = transform.localScale.x;
		// RefreshLength places the bar relative to this stored position, not to wherever the bar
		// is at that time.
		OriginalPos = new Vector3 (pos.x - OriginalWidth * 0.5f * sX, pos.y, pos.z);
		transform.localPosition = OriginalPos;
		GetComponent<Image> ().color = PathColor [(int)bunny_type];
	}

	Vector3 OldLocalPos;//上一次的位置
	[HideInInspector]
	public bool StartMove = false;

	public bool LateDestroy = false; // true 时，路径延后销毁

	void Update ()
	{
		if (StartMove) {
			if (transform.localPosition != OldLocalPos && IsPause == false) {
				float delx = Mathf.Abs (transform.localPosition.x - OldLocalPos.x);
				float dely = Mathf.Abs (transform.localPosition.y - OldLocalPos.y);
				float delta = (delx > dely) ? delx : dely;
				float sX = transform.localScale.x;
				Image img = GetComponent<Image> ();
				Vector2 size = img.rectTransform.sizeDelta;
				// The bar loses the larger of its x and y movement, divided by scale.x to turn
				// parent units into local size; e.g. a 10-unit move at scale 2 takes 5 off the
				// width. While paused, OldLocalPos is not updated, so the movement made meanwhile
				// is taken off in one step after resuming.
				img.rectTransform.sizeDelta = new Vector2 (size.x - delta / sX, size.y);
				OldLocalPos = transform.localPosition;

			}
		}

	}

	void RefreshLength ()
	{
		Image img = GetComponent<Image> ();
		float sX = transform.localScale.x;
		switch (Dir) {
		case DIR_TYPE.DIR_LEFT:
			img.transform.localRotation = Quaternion.AngleAxis (-180, Vector3.forward);
			// Length is the column gap times CellWidth in local units plus the original width;
			// e.g. start column 5, end column 2, CellWidth 100, scale 1 and width 20 give 320.
			// Rotated 180 degrees, the bar is moved right by its original width.
			img.rectTransform.sizeDelta = new Vector2 ((Pos.Col - endPos.Col) * CellWidth / sX + OriginalWidth, img.rectTransform.sizeDelta.y);
			img.transform.localPosition = new Vector3 (OriginalPos.x + OriginalWidth * sX, OriginalPos.y, OriginalPos.z);
			OldLocalPos = img.transform.localPosition;
			break;
		case DIR_TYPE.DIR_RIGHT:
			img.transform.localRotation = Quaternion.AngleAxis (-0, Vector3.forward);
			img.rectTransform.sizeDelta = new Vector2 (-(Pos.Col - endPos.Col) * CellWidth / sX + OriginalWidth, img.rectTransform.sizeDelta.y);
			OldLocalPos = img.transform.localPosition;
			break;
		case DIR_TYPE.DIR_TOP:
			img.transform.localRotation = Quaternion.AngleAxis (90, Vector3.forward);
			// Once rotated upright, the row gap times CellHeight is still added to the width,
			// which now runs along the path.
			img.rectTransform.sizeDelta = new Vector2 ((Pos.Row - endPos.Row) * CellHeight / sX + OriginalWidth, img.rectTransform.sizeDelta.y);
			img.transform.localPosition = new Vector3 (OriginalPos.x + OriginalWidth * sX * 0.5f, OriginalPos.y - OriginalHeight * sX * 0.5f, OriginalPos.z);
			OldLocalPos = img.transform.localPosition;
			Debug.Log ("Top");
			break;
		case DIR_TYPE.DIR_BOTTOM:
			img.transform.localRotation = Quaternion.AngleAxis (-90, Vector3.forward);
			img.rectTransform.sizeDelta = new Vector2 (-(Pos.Row - endPos.Row) * CellHeight / sX + OriginalWidth, img.rectTransform.sizeDelta.y);
			img.transform.localPosition = new Vector3 (OriginalPos.x + OriginalWidth * sX * 0.5f, OriginalPos.y + OriginalHeight * sX * 0.5f, OriginalPos.z);
			OldLocalPos = img.transform.localPosition;
			Debug.Log ("Bottom");
			break;
		default:
			break;
		}

	}
}
