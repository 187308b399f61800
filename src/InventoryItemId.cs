/// <summary>
/// Every inventory item. Names are saved (inventory, gifts), so keep them. Weapons lie between
/// WeaponPistol and OtherBattleHammer, inside 1001..1999.
/// </summary>
public enum InventoryItemId
{
    None = 0,
    Coins = 1,
    Ammo = 2,
    Spam = 3,

    WeaponPistol = 1001,
    Knife = 1002,
    OtherBattleHammer = 1999
}

public enum InventoryItemGroup
{
    Weapon,
    Ammo,
    Food,
    Drugs,
    Vitamins,
    Premium
}
