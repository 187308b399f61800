/*
 * A persistent singleton holds the player's item stacks, each record pairing an item component
 * with a count. Items are looked up by id in the configured catalogue, m_allItems, and a new stack
 * gets its own instantiated copy of the catalogue item, parented under the inventory. Each consume
 * call and each non-auto-consume add rewrites the whole inventory as JSON in prefs and raises
 * InventoryChanged. Items flagged AutoConsume are consumed as soon as they are added or loaded, so
 * their effect, such as coins, is applied and the stack drops back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZExtra.SVars;

public class Inventory : MonoBehaviour
{
	private static Inventory s_instance = null;

	public static Inventory Instance
	{
		get { return s_instance; }
	}

	public static bool IsInstantiated
	{
		get { return s_instance != null; }
	}

	[Serializable]
	public class Record
	{
		public InventoryItemBase item;
		public SInt count;

		public Dictionary<string, object> GetJsonData()
		{
			var data = new Dictionary<string, object>();
			data.Add("ItemId", item.Id.ToString());
			data.Add("Count", count.Value);
			return data;
		}

		/// <summary>
		/// Resolves the saved id name through Inventory.Instance, so it works only once the
		/// singleton is set. An unknown item leaves item null, and SetJson drops the record.
		/// Enum.Parse throws if the name is not an InventoryItemId.
		/// </summary>
		public void SetJsonData(Dictionary<string, object> jsonData)
		{
			var itemId = (InventoryItemId)Enum.Parse(typeof(InventoryItemId), (string)jsonData["ItemId"]);
			var inventoryItemBase = Inventory.Instance.AllItems.FirstOrDefault(x => x.Id == itemId);
			if (inventoryItemBase)
			{
				item = inventoryItemBase;
				count = (int)jsonData["Count"];
			}
			else
			{
				Debug.LogError("Failed to load inventory item with Id = " + itemId);
			}
		}
	}

	[SerializeField]
	private List<Record> m_items;
	[SerializeField]
	private List<InventoryItemBase> m_allItems;

	public List<InventoryItemBase> AllItems
	{
		get { return m_allItems; }
	}

	#region Unity

	private void Awake()
	{
		if (s_instance != null)
		{
			Debug.LogError("Attempt to initialize singleton " + name + " second time.");
		}
		else
		{
			s_instance = this;
			DontDestroyOnLoad(gameObject);

			// s_instance is already assigned here, which matters because Record.SetJsonData reads
			// Inventory.Instance while loading.
			var json = ZPlayerPrefs.GetString("Inventory");
			if (!string.IsNullOrEmpty(json))
			{
				SetJson(json);
			}

            // Each loaded auto-consume stack is consumed in full, applying its effect at startup.
            m_items.ForEach(x => { if (x.item.AutoConsume) { ConsumeItem(x.item.Id, x.count); } });
		}
	}
	#endregion

	#region Add, Consume

	public void AddItem(InventoryItemId itemId, int count)
	{
		var newItem = m_allItems.Find(x => x.Id == itemId);
		AddItem(newItem, count);
	}

	/// <summary>
	/// On an existing stack the count is added and clamped at 0, e.g. 2 plus -5 gives 0. A new
	/// stack gets an instantiated copy of the item under this inventory, with a negative count
	/// clamped to 0.
	/// </summary>
	public void AddItem(InventoryItemBase item, int count)
	{
		var record = m_items.Find(x => x.item.Id == item.Id);
		if (record == null)
		{
			var itemObj = Instantiate(item.gameObject);
			itemObj.transform.parent = transform;
			record = new Record() { item = itemObj.GetComponent<InventoryItemBase>(), count = count < 0 ? 0 : count };
			m_items.Add(record);
		}
		else
		{
			record.count += count;
			if (record.count < 0)
			{
				record.count = 0;
			}
		}

		// The added amount of an auto-consume item is consumed at once; e.g. adding 10 of a coins
		// item sets the stack to 10, then ConsumeItem spends 10 and credits the coins. ConsumeItem
		// saves and raises the event itself, so OnInventoryChanged is called directly only in the
		// other branch.
		if (item.AutoConsume)
		{
			ConsumeItem(item.Id, count);
		}
		else
		{
			OnInventoryChanged();
		}
	}

	/// <summary>
	/// Spends count only when the stack holds enough and the item's Consume reports success; e.g. a
	/// food stack of 3 with all stats full returns false and keeps 3. It saves and raises
	/// InventoryChanged in every case, even when the id has no record.
	/// </summary>
	public bool ConsumeItem(InventoryItemId itemId, int count)
	{
		var consumed = false;
		var record = m_items.Find(x => x.item.Id == itemId);
		if (record != null)
		{
			if (record.count >= count)
			{
				consumed = record.item.Consume(count);

				if (consumed)
				{
					record.count -= count;
				}
			}
			else
			{
				Debug.LogWarning("Not enought " + record.item.name + " " + record.count + " < " + count);
			}

			OnInventoryChanged();
			return consumed;
		}
		else
		{
			OnInventoryChanged();
			return consumed;
		}
	}

	public int GetGroupCount(InventoryItemGroup itemGroup)
	{
		var sum = 0;
		foreach (var record in m_items)
		{
			if (record.item.Group == itemGroup)
			{
				sum += record.count;
			}
		}
		return sum;
	}

	public IEnumerable<Record> GetGroup(InventoryItemGroup itemGroup)
	{
		return m_items.Where(x => x.item.Group == itemGroup);
	}

	/// <summary>
	/// Keeps records whose group is any of the given groups; an empty array returns nothing.
	/// </summary>
	public IEnumerable<Record> GetItemsByGroups(params InventoryItemGroup[] groups)
	{
		return m_items.Where(x => Array.FindIndex(groups, y => y == x.item.Group) >= 0);
	}

	/// <summary>
	/// Returns 0 when the item has no stack; stacks spent down to 0 stay in the list and also give
	/// 0.
	/// </summary>
	public int GetCount(InventoryItemId itemId)
	{
		var record = m_items.Find(x => x.item.Id == itemId);
		return record != null ? record.count.Value : 0;
	}

	/// <summary>
	/// Reads from the catalogue rather than the stacks, so it works for items the player doesn't
	/// own, and gives null when the id isn't in the catalogue.
	/// </summary>
	public Sprite GetItemIcon(InventoryItemId inventoryItemId)
	{
		var item = m_allItems.FirstOrDefault(x => x.Id == inventoryItemId);
		return item == null ? null : item.Icon;
	}

	public InventoryItemBase GetItem(InventoryItemId inventoryItemId)
	{
		return m_allItems.FirstOrDefault(x => x.Id == inventoryItemId);
	}

	#endregion

	#region Save, Load

	private void OnInventoryChanged()
	{
		ZPlayerPrefs.SetString("Inventory", GetJson());
		EventManager.SendSimpleEvent(SimpleEvents.InventoryChanged);
	}

	private Dictionary<string, object> GetJsonData()
	{
		var records = new List<Dictionary<string, object>>();
		for (int i = 0; i < m_items.Count; ++i)
		{
			records.Add(m_items[i].GetJsonData());
		}

		var data = new Dictionary<string, object>();
		data.Add("Inventory", records);
		return data;
	}

	public string GetJson()
	{
		var data = GetJsonData();
		return JsonFx.Json.JsonWriter.Serialize(data);
	}

	/// <summary>
	/// Replaces all current stacks with the saved ones; the JSON must be an object holding an
	/// Inventory array of ItemId/Count entries, as GetJsonData writes it.
	/// </summary>
	public void SetJson(string json)
	{
		var data = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(json);
		var items = JsonFx.Json.JsonReader.CoerceType<List<Dictionary<string, object>>>(data["Inventory"]);
		m_items.Clear();
		for (int i = 0; i < items.Count; ++i)
		{
			var record = new Record();
			record.SetJsonData(items[i]);
            // Records that are unresolved or have zero count are dropped, so spent stacks vanish
            // after a restart.
            if (record.item && record.count > 0)
			    m_items.Add(record);
		}
	}

	#endregion
}
