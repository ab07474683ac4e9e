using System.Collections.Generic;

/// <summary>
/// The items held, one to a slot by the slot's name (QuickSlot1 to QuickSlot8).
/// </summary>
public class Inventory
{
	private Dictionary<string, InventoryItem> Items = new Dictionary<string, InventoryItem>();

	public void AddItem(string aSlotName, InventoryItem aItem)
	{
		Items[aSlotName] = aItem;
	}

	public InventoryItem GetItem(string aSlotName)
	{
		InventoryItem itm = null;
		Items.TryGetValue(aSlotName, out itm);
		return itm;
	}
}
