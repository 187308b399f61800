/// <summary>
/// Inventory item with no behaviour beyond the base class, so consuming it always succeeds.
/// </summary>
public class QuestItem : InventoryItemBase
{

}
