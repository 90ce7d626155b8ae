/*
 * Base behaviour for scrolling icon lists: subclasses fill CheckScrollList, extraRow and the icon
 * lists, and override UpdateScrollContent, UpdateIcon and GetPos. A scrollbar change starts a
 * coroutine that, one frame later, finds which band of CheckScrollList the bar sits in and calls
 * UpdateScrollContent when the band has changed. OnTouchIcon sums vertical finger travel so
 * subclasses can tell a drag from a tap through dragged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIScrollView : MonoBehaviour
{
	protected enum SlotStatus
	{
		NORMAL,
		ONE,
		TWO,
		THREE,
		FOUR,
		FIVE,
		SIX,
		SEVEN,
		EIGHT,
		NINE,
		TEN,
		LOCK
	}
	
	public GameObject content;
	public RectTransform icon;
	public RectTransform scrollContent;
	public Scrollbar scrollBar;
	public ScrollRect scrollRect;
	protected bool dragged = false;
	
	protected float draggedDis = -0.01f;
	protected float lastTouchY = -0.01f;
	protected int totalIconCount = 0;
	protected int totalRow = 0;
	protected int extraRow = 0;
	protected List<float> CheckScrollList;
	protected int currentScrollIndex = 0;
	protected int lastScrollIndex = 0;
	protected List<RectTransform> IconList;
	protected float iconX;
	protected float iconY;
	protected float marginTop;
	protected float marginBottom;
	protected List<SlotStatus> slotStatus;
	protected int filterIndex = 0;
	protected MainUIController mainUIController;
	protected float PADDINGY = -138.0f;
	protected const float CHECK_DRAG_DIS = 20.0f;
	
	public virtual void Show()
	{
		if (content != null)
		{
			content.SetActive(true);
		}
		OnScrollValueChanged();
	}
	
	public void Hide()
	{
		if (content != null)
		{
			content.SetActive(false);
		}
	}
	
	protected virtual void Awake()
	{

		CheckScrollList = new List<float>();
		IconList = new List<RectTransform>();
		slotStatus = new List<SlotStatus>();
		mainUIController = UIController.getInstance() as MainUIController;
	}

	public void OnTouchIcon(tk2dButton sender)
	{
		// Touches are ignored while the controller is fading or when more than one finger is down.
		if (mainUIController.fading || Common.GetTouchCount() > 1)
		{
			return;
		}
		
		// The value -0.01 marks the start of a touch, so the first call only records y and later
		// calls add the absolute change. For example, moving from 100 to 108 to 95 adds 8 + 13 =
		// 21, which passes CHECK_DRAG_DIS of 20.
		if (lastTouchY == -0.01f)
		{
			draggedDis = -0.01f;
			lastTouchY = -0.01f;
			dragged = false;
			lastTouchY = Common.GetTouchPosition(0).y;
		}
		else
		{
			float temp_new = Common.GetTouchPosition(0).y;
			float temp = temp_new - lastTouchY;
			temp = temp < 0 ? temp * -1 : temp;
			lastTouchY = temp_new;
			draggedDis += temp;
			if (draggedDis > CHECK_DRAG_DIS)
			{
				dragged = true;
			}
		}
	}
	
	protected virtual void OnHoldIcon(tk2dButton sender)
	{
	}
	
	protected virtual void OnClickIcon(tk2dButton sender)
	{
	}
	
	public void OnScrollValueChanged()
	{
		// The coroutine is started by name, so renaming _OnScrollValueChanged breaks this call.
		StartCoroutine("_OnScrollValueChanged");
	}
	
	IEnumerator _OnScrollValueChanged()
	{
		// The index check is deferred by one frame.
		yield return 0;
		if (extraRow <= 0)
		{
			yield break;
		}
		if (CheckScrollIndex())
		{
			UpdateScrollContent();
		}
	}
	
	/// <summary>
	/// CheckScrollList holds descending scrollbar values, and band i lies between entries i + 1 and
	/// i; with 1, 0.5 and 0, a value of 0.3 is band 1. Returns true only when the band differs from
	/// currentScrollIndex, keeping the old index in lastScrollIndex. Values outside 0 to 1 are
	/// ignored.
	/// </summary>
	public bool CheckScrollIndex()
	{
		float temp = scrollBar.value;
		if (temp < 0 || temp > 1)
		{
			return false;
		}
		for (int i = 0; i < CheckScrollList.Count - 1; ++i)
		{
			if (temp >= CheckScrollList[i + 1] && temp <= CheckScrollList[i] && i != currentScrollIndex)
			{
				// found new index
				lastScrollIndex = currentScrollIndex;
				currentScrollIndex = i;
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The target id sets both the position and the content, and is passed as slotId to the virtual
	/// overload.
	/// </summary>
	protected RectTransform UpdateIcon(RectTransform icon, int toId, int btnId)
	{
		icon.localPosition = GetPos(toId);
		UpdateIcon(btnId, toId);
		
		return icon;
	}
	
	protected void SetUpSlotStatusList(int count)
	{
		// Clears the list, then adds count NORMAL entries.
		slotStatus.RemoveRange(0, slotStatus.Count);
		for (int i = 0; i < count; ++i)
		{
			slotStatus.Add(SlotStatus.NORMAL);
		}
	}
	
	public virtual void UpdateIcon(int btnId, int slotId)
	{
	}
	
	protected virtual void UpdateScrollContent()
	{
	}
	
	protected virtual Vector3 GetPos(int id)
	{
		return new Vector3();
	}
}
