/*
 * Base component for every inventory item. It carries the id, group, icon, name and description
 * ids used by the inventory, plus the AutoConsume flag Inventory checks when items are added or
 * loaded.
 */
using UnityEngine;

public class InventoryItemBase : MonoBehaviour
{
	[SerializeField]
	private InventoryItemId m_id;

	[SerializeField]
	private InventoryItemGroup m_group;

	[SerializeField]
	protected Sprite m_icon;

	[SerializeField]
	protected string m_nameId;

	[SerializeField]
	protected string m_descriptionId;

    [SerializeField]
    private bool m_autoConsume;

	public InventoryItemId Id { get { return m_id; } }

	public InventoryItemGroup Group { get { return m_group; } }

	public Sprite Icon { get { return m_icon; } }

	public string NameId { get { return m_nameId; } }

	public string DescriptionId { get { return m_descriptionId; } }

    public bool AutoConsume { get { return m_autoConsume; } }

    /// <summary>
    /// By default consuming succeeds with no effect; subclasses override it, and a false result
    /// makes Inventory keep the items.
    /// </summary>
    public virtual bool Consume(float count)
    {
        return true;
    }
}
