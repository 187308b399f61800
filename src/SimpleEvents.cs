/// <summary>
/// Event codes grouped under base markers 1000, 2000 and onward, though the Map and M3 codes from 1
/// to 26 lie below M3EventBase and four M3 codes take 7002 to 7005 after EpisodeComplete.
/// Unnumbered members take the previous value plus one: MapEnterBuilding is 5, MapAttack 6,
/// PlayerMoving 7006, GiftBought 7007, AdditionalDialogBuyGiftClosed 7008. Enum members compare by
/// number, so reusing a value makes two names the same event.
/// </summary>
public enum SimpleEvents
{
	Unknown = 0,

	M3EventBase = 1000,
	
	MapAttackAvailable = 1,
	MapAttackUnavailable = 2,
	MapEnterAvailable = 3,
	MapEnterUnavailable = 4,
	MapEnterBuilding,
	MapAttack,

	M3ActivatePocket = 7,
	M3BonusWheelDragStart = 8,
	M3BonusWheelDragStop = 9,
	M3AcceptDragNDrop = 10,
	M3BonusClickActivate = 11,
	M3BonusPress = 12,
	M3BonusRelease = 13,
	M3BonusApplied = 14,
	M3NextItemDragStart = 15,
	M3NextItemDragStop = 16,
	M3PocketItemDragStart = 17,
	M3PocketItemDragStop = 18,
	M3DropToPocket = 19,
	M3EventAvatarSad = 20,
	M3EventAvatarSmile = 21,
	M3BuyEnergyPressed = 22,
	M3BuyEnergyConfirmed = 23,
	M3ShowHelp = 24,
	M3BonusWheelDragStarted = 25,
	M3BonusDeactivateAll = 26,

	InventoryBase = 2000,

	InventoryChanged = 2001,

	CombatPlayerMoveLeft = 3000,
	CombatPlayerMoveRight = 3001,
	CombatNextWeapon = 3002,
	CombatEndPlayerTurn = 3003,
	CombatPrevWeapon = 3004,
	CombatPlayerAttack = 3005,

	GameDataBase = 4000,

	MapBase = 5000,

	MapClickUIBack = 5001,
	MapClickWatchButton = 5002,
	
	MapGiftConsumed = 5003,
	MapGiftBought = 5004,
	MapGiftDropped = 5005,
	
	TutorialBase = 6000,

	Tutorial1 = 6001,
	Tutorial2 = 6002,
	Tutorial3 = 6003,

	EpisodeSelectionBase = 7000,

	EpisodeComplete = 7001,

	M3NextItemPress = 7002,
	M3NextItemRelease = 7003,
	M3PocketItemRelease = 7004,
	M3BonusTelekinesisFirstItem = 7005,

	PlayerMoving,
	GiftBought,
	AdditionalDialogBuyGiftClosed,
}
