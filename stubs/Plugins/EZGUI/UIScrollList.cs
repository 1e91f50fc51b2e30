// Stand-in for the EZ GUI UIScrollList: its scene items in order, indexed, shifted along x so the snapped item sits at the list's x.
using System.Collections.Generic;
using UnityEngine;

public delegate void ItemSnappedDelegate(IUIListObject item);

public class UIScrollList : MonoBehaviour
{
	/// <summary>
	/// Never read in this stub, so the list cannot be dragged; in EZ GUI it lets the player scroll
	/// by touch.
	/// </summary>
	public bool touchScroll = true;
	public GameObject[] sceneItems = new GameObject[0];
	private readonly List<IUIListObject> items = new List<IUIListObject>();
	private ItemSnappedDelegate itemSnapped;
	private IUIListObject scrollTarget;
	private float scrollDistance;
	private float scrolled;
	private float scrollTime;
	private float scrollElapsed;

	private void Awake()
	{
		foreach (GameObject go in sceneItems)
		{
			UIListButton item = go != null ? go.GetComponent<UIListButton>() : null;
			if (item != null)
			{
				items.Add(item);
			}
		}
		Reindex();
	}

	public void RemoveItem(IUIListObject item, bool doNotDestroy)
	{
		if (!items.Remove(item))
		{
			return;
		}
		Reindex();
		if (doNotDestroy)
		{
			item.gameObject.SetActive(false);
		}
		else
		{
			Destroy(item.gameObject);
		}
	}

	public void ScrollToItem(int index, float scrollTime)
	{
		if (index < 0 || index >= items.Count)
		{
			return;
		}
		scrollTarget = items[index];
		scrollDistance = transform.position.x - scrollTarget.transform.position.x;
		scrolled = 0f;
		this.scrollTime = scrollTime;
		scrollElapsed = 0f;
		if (scrollTime <= 0f)
		{
			Scroll(1f);
		}
	}

	public void AddItemSnappedDelegate(ItemSnappedDelegate del)
	{
		itemSnapped += del;
	}

	private void Update()
	{
		if (scrollTarget != null)
		{
			scrollElapsed += Time.deltaTime;
			Scroll(Mathf.Clamp01(scrollElapsed / scrollTime));
		}
	}

	private void Scroll(float progress)
	{
		float step = scrollDistance * progress - scrolled;
		scrolled += step;
		foreach (IUIListObject item in items)
		{
			item.transform.position += new Vector3(step, 0f, 0f);
		}
		if (progress >= 1f)
		{
			IUIListObject snapped = scrollTarget;
			scrollTarget = null;
			if (itemSnapped != null)
			{
				itemSnapped(snapped);
			}
		}
	}

	private void Reindex()
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].Index = i;
		}
	}
}
