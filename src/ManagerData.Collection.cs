using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A collection entry: ts is its total sticker count, and av greater than 0 makes it available.
/// </summary>
[System.Serializable]
public class CollectionItem
{
	public string id = string.Empty;
	public int ts = 0;
	public int av = 0;
}

// Since we need to know which collection item must show a sticker we need an
// structure to hold a collection item and a sticker.
public class CollectionAvailItem
{
	CollectionItem item = null;
	Sticker sticker = null;
	public int itemIndex = -1;

	// Constructor
	public CollectionAvailItem(int itemIndex, CollectionItem item, Sticker sticker)
	{
		this.itemIndex = itemIndex;
		this.item = item;
		this.sticker = sticker;
	}

	public void SetSticker(Sticker sticker)
	{
		this.sticker = sticker;
	}

	// Common accessors
	public string collectionId { set {} get { return item.id; } }
	public int totalStickers { set {} get { return item.ts; } }
	public int currentStickers { set {} get { return (sticker != null) ? sticker.cs : 0; } }
	public int doneStickers { set {} get { return (sticker != null) ? sticker.ds : 0; } }
	/// <summary>
	/// True when the item has no Sticker record yet; counts then read as 0.
	/// </summary>
	public bool noStickers { set {} get { return sticker == null; } }
}

[System.Serializable]
public class Sticker
{
	public string id = string.Empty;
	/// <summary>
	/// cs is the current sticker count, ds the done count.
	/// </summary>
	public int cs = 0;
	public int ds = 0;

	// Constructor
	public Sticker()
	{
	}

	// Constructor
	public Sticker(string collectionItemId, int currentStickers, int doneStickers)
	{
		id = collectionItemId;
		cs = currentStickers;
		ds = doneStickers;
	}
}

[System.Serializable]
public class Collection
{
	public int repeatedStickers = 0;

	public CollectionItem[] items = new CollectionItem[0];
	public Sticker[] stickers = new Sticker[0];

	// Internal data
	[System.NonSerialized]
	private List<CollectionAvailItem> availItems = null;

	public Collection()
	{
		// Clear the items.
		for (int i = 0; i < items.Length; ++i)
			items[i] = new CollectionItem();

		// Clear the stickers.
		for (int i = 0; i < stickers.Length; ++i)
			stickers[i] = new Sticker();
	}

	/// <summary>
	/// Returns the available items.
	/// </summary>
	/// <returns>The available items.</returns>
	public List<CollectionAvailItem> GetAvailItems()
	{
		// Builds the list on first use; later calls return the same list.
		UpdateAvailItems(false);
		// Return new value.
		return availItems;
	}

	/// <summary>
	/// Sets the new values for the stickers array.
	/// </summary>
	/// <param name="newStickers">New stickers.</param>
	public void SetStickers(Sticker[] newStickers)
	{
		// Setting availItems to null forces a full rebuild, so stale sticker links are dropped.
		stickers = newStickers;

		// Recalculate the available items.
		availItems = null;
		UpdateAvailItems(true);
	}

	/// <summary>
	/// Updates the available items.
	/// </summary>
	/// <param name="refreshStickers">If set to <c>true</c> calls update in the stickers.</param>
	private void UpdateAvailItems(bool refreshStickers)
	{
		// Only items with av above 0 get an entry, each linked to the first sticker with the same
		// id or to none.
		if (availItems == null)
		{
			availItems = new List<CollectionAvailItem>();
			for (int i = 0; i < items.Length; ++i)
			{
				if (items[i].av > 0)
				{
					Sticker sticker = null;
					for (int j = 0; j < stickers.Length; ++j)
					{
						if (items[i].id == stickers[j].id)
						{
							sticker = stickers[j];
							break;
						}
					}

					availItems.Add(new CollectionAvailItem(i, items[i], sticker));
				}
			}
		}
		else if (refreshStickers)
		{
			// Only entries without a sticker are linked; entries already linked keep their old
			// Sticker objects.
			foreach (CollectionAvailItem availItem in availItems)
			{
				if (availItem.noStickers)
				{
					for (int i = 0; i < stickers.Length; ++i)
					{
						if (items[availItem.itemIndex].av > 0 && items[availItem.itemIndex].id == stickers[i].id)
						{
							availItem.SetSticker(stickers[i]);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the amount of stickers that we can play with.
	/// </summary>
	/// <returns>Amount of sickers we need to do.</returns>
	public int GetStickersToDo()
	{
		UpdateAvailItems(false);

		int total = 0;

		// Only counts current stickers of items not yet finished, where done is below total.
		foreach (CollectionAvailItem availItem in availItems)
			total += (availItem.doneStickers < availItem.totalStickers) ? availItem.currentStickers : 0;

		return total;
	}

	/// <summary>
	/// Adds a sticker by index.
	/// </summary>
	/// <param name="itemIndex">The item index.</param>
	public void AddSticker(int itemIndex)
	{
		// Out-of-range indices are ignored.
		if (itemIndex < 0 || itemIndex >= items.Length)
			return;

		// Adds the new sticker.
		string id = items[itemIndex].id;
		for (int i = 0; i < stickers.Length; ++i)
		{
			if (id == stickers[i].id)
			{
				// Stickers beyond a finished item's total count as repeats instead.
				if (stickers[i].ds < items[itemIndex].ts)
					stickers[i].cs++;
				else
					repeatedStickers++;

				return;
			}
		}

		// Add new item to stickers public property.
		List<Sticker> list = new List<Sticker>(stickers);
		// First sticker for this item: current 1, done 0.
		list.Add(new Sticker(id, 1, 0));
		// Replace the stickers.
		stickers = list.ToArray();

		// Recalculate the available items.
		UpdateAvailItems(true);
	}

	/// <summary>
	/// Gets the random sticker using a random generator.
    /// Note: this is done so the game could be synchronized with our platform, passing the random generator param.
	/// </summary>
	/// <param name="rand">Random generator.</param>
	/// <returns>The random sticker index, -1 otherwise.</returns>
	public int GetRandomStickerIndex(Troschuetz.Random.StandardGenerator rand)
	{
		// The same generator state gives the same pick only while availItems keeps the same order
		// and size.
		UpdateAvailItems(false);

		int itemIndex = -1;

		// Returns -1 without drawing when nothing is available, so the generator is not advanced.
		if (availItems.Count == 0)
			return itemIndex;

		int num = rand.Next(availItems.Count);
		Console.Log("STICKER - RANDOM NUMBER: " + num + " - INDEX: " + rand.m_NextCount);

		itemIndex = availItems[num].itemIndex;

		return itemIndex;
	}

	/// <summary>
	/// Returns a collection index by Id.
	/// </summary>
	/// <param name="id">The collection Id.</param>
	/// <returns>The collection index, -1 otherwise.</returns>
	public int GetStickerIndexById(string id)
	{
		// Searches only available items; unavailable ones return -1 even if the id exists.
		UpdateAvailItems(false);

		for (int i = 0; i < availItems.Count; ++i)
		{
			if (id == availItems[i].collectionId)
				return availItems[i].itemIndex;
		}

		return -1;
	}
}
