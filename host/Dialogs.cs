// DialogManager's content: a prefab for every dialog src opens through GetDialog, children named as the code looks them up.
using System;
using System.Collections.Generic;
using System.Linq;
using TextUtils;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// Build runs as DialogManager's content from Boot.Run. Each factory returns a finished dialog
    /// component. Most dialogs are prefabs under Boot.Prefabs; BuyGift's sub-dialogs are children
    /// of the shop dialog.
    /// </summary>
    public static class Dialogs
    {
        public static void Build(GameObject go)
        {
            go.Rect(1080, 1920);
            // The dialogs draw above the tutorials' canvases, so a dialog that opens during a tutorial can be closed.
            go.GetComponent<Canvas>().sortingOrder = 1;
            // BuyStarterPack and DailyBonus read GameData.Instance while they are built, and
            // DailyBonus also reads Boot.ItemPrefabs. Both are ready because Boot.Run builds them
            // before DialogManager.
            var prefabs = new DialogBase[]
            {
                ActionConfirm(), AddLives(), BuyCoins(), BuyGift(), BuyStarterPack(), DailyBonus(), Help(), Inventory(), ItemInfo(),
                LostLife(), NotEnoughCoins(), NotEnoughParams(), PauseAndSettings(), Popup(), UseCheat(), CombatLevelComplete(),
                CombatLevelStart(), Dialog<DialogM3ConvertHelp>(), M3LevelComplete(), M3LevelStart(), TasksAccomplished(), WeaponInventory(),
            };
            // The click clip and the debug panel prefab are built here along with the dialog list.
            go.GetComponent<DialogManager>().Set("m_dialogPrefabs", prefabs, "m_buttonClick", Clip("button_click"), "m_debugPanelPrefab", DebugPanel());
        }

        public static AudioClip Clip(string name)
        {
            // AudioClip.Create(name, samples, channels, frequency, stream) makes a one-sample mono
            // clip at 44100 Hz that is not streamed, so a named clip exists for each Inspector
            // slot.
            var clip = AudioClip.Create(name, 1, 1, 44100, false);
            clip.name = name;
            return clip;
        }

        // The frame every dialog shares: an overlay over the whole screen, which takes every click outside the dialog, and the
        // animated panel that holds the content.
        static T Dialog<T>(Transform parent = null, bool close = true) where T : DialogBase
        {
            // With no parent, each call adds a new prefab named after the type under Boot.Prefabs.
            // With a parent, the dialog becomes a child of that parent, as BuyGift's sub-dialogs
            // are.
            var go = parent == null ? Boot.Prefab(typeof(T).Name) : Go(typeof(T).Name, parent);
            go.Rect(1080, 1920);
            var overlay = Img(go.transform, "Overlay", "overlay");
            overlay.gameObject.Rect(1080, 1920);
            // Every factory finds this child through P by the name "Panel", and ActionConfirm
            // finds "ButtonClose" under it, so these names must stay.
            var panel = Go("Panel", go).Rect(900, 1200).gameObject;
            Img(panel.transform, "Background", "dialog_background");
            // The component is added after the overlay and panel exist, so both can be passed in.
            // Its AudioSource sits on the dialog's root object.
            var d = go.Add<T>("m_overlay", overlay, "m_animTarget", panel, "m_audioSource", go.Add<AudioSource>());
            if (close)
            {
                // Popup and TasksAccomplished pass close as false and get no close button.
                Btn(panel.transform, "ButtonClose", d, "Close");
            }
            return d;
        }

        static Transform P(Component d)
        {
            // Transform.Find with a plain name searches only direct children. It returns null for
            // a component without a "Panel" child, which every Dialog<T> result has.
            return d.transform.Find("Panel");
        }

        static RectTransform Content(Transform parent, string name)
        {
            // Callers get back the 800x400 content and reach the ScrollRect through
            // content.parent, as Inventory, DailyBonus and BuyGift do.
            var view = Go(name, parent).Add<ScrollRect>();
            var content = Go("Content", view.gameObject).Rect(800, 400);
            view.content = content;
            return content;
        }

        static DialogBase ActionConfirm()
        {
            var d = Dialog<DialogActionConfirm>();
            var p = P(d);
            var confirm = Btn(p, "ButtonConfirm", d, "OnConfirmButtonClicked", null, "ID_OK");
            // The Find("Text") lookups below expect Btn to have given each button a child named
            // Text. Find returns null when it has not.
            var reject = Btn(p, "ButtonReject", d, "OnRejectButtonClicked", null, "ID_CANCEL");
            // This, the pause dialog and the help it opens show while a fight is paused (time scale 0): they animate in real time.
            return d.Set("m_useRealtime", true, "m_messageField", Loc(p, "Message"), "m_icon", Img(p, "Icon"),
                "m_confirmButton", confirm, "m_confirmText", Label(confirm.transform, "Coins"), "m_confirmTextLoc", confirm.transform.Find("Text"),
                "m_confirmCoinImage", Img(confirm.transform, "CoinImage", "coin"),
                "m_rejectButton", reject, "m_rejectTextLoc", reject.transform.Find("Text"), "m_closeButton", p.Find("ButtonClose"));
        }

        static DialogBase AddLives()
        {
            var d = Dialog<DialogAddLives>();
            var p = P(d);
            var refill = Btn(p, "ButtonRefill", d, "RefillLives").gameObject;
            var increase = Btn(p, "ButtonIncreaseMax", d, "IncreaseMax").gameObject;
            var free = Btn(p, "ButtonFreeLife", d, "AddLifeForFree").gameObject;
            // The price labels sit inside the refill and increase-max buttons. The three button
            // objects themselves are passed as the item fields.
            return d.Set("m_message", Loc(p, "Message").gameObject, "m_priceRefill", Label(refill.transform, "Price"), "m_priceIncreaseMax", Label(increase.transform, "Price"),
                "m_refillLives", refill, "m_increaseMaxItem", increase, "m_getFreeLifeItem", free);
        }

        static DialogBase BuyCoins()
        {
            var d = Dialog<DialogBuyCoins>();
            // Button i passes i to BuyCoinsPack. Index i of both label arrays belongs to button i.
            var packs = Enumerable.Range(0, 2).Select(i => Btn(P(d), "ButtonPack" + i, d, "BuyCoinsPack", i)).ToArray();
            return d.Set("m_packCoinsAmoutsText", packs.Select(b => Label(b.transform, "Amount")).ToArray(),
                "m_packCoinsPricesText", packs.Select(b => Label(b.transform, "Price")).ToArray());
        }

        // The title, price and price icon of one gift button in the shop.
        static object GiftControls(Transform p, string name, DialogBase d, string method, int i, string titleId)
        {
            var b = Btn(p, name + i, d, method, i);
            // GiftControls is a non-public nested type of DialogBuyGift, so it is found by
            // reflection and built through New(type, ...). That is why this method returns object.
            // GetNestedType returns null if no such nested type exists.
            var type = typeof(DialogBuyGift).GetNestedType("GiftControls", System.Reflection.BindingFlags.NonPublic);
            return New(type, "m_titleTextLoc", Loc(b.transform, "Title", titleId), "m_priceText", Label(b.transform, "Price"), "m_priceIcon", Img(b.transform, "PriceIcon", "coin"));
        }

        static GiftItemInfo GiftItemInfo(string name)
        {
            var go = Boot.Prefab(name).Rect(200, 100).gameObject;
            // The count label sits under its own CountPanel child; the icon and description sit
            // directly on the prefab.
            return go.Add<GiftItemInfo>("m_itemImage", Img(go.transform, "Icon"), "m_itemCount", Label(Go("CountPanel", go).transform, "Count"),
                "m_itemDescription", Loc(go.transform, "Description"));
        }

        static GiftGunInfo GiftGunInfo(string name)
        {
            var go = Boot.Prefab(name).Rect(200, 100).gameObject;
            // The GunImage child is made but stored in no field; only the stats panel is passed
            // on.
            Img(go.transform, "GunImage");
            return go.Add<GiftGunInfo>("m_statsPanel", WeaponStats(go, "GunStatsPanel"));
        }

        static InventoryItemInfo ItemInfoPrefab(string name)
        {
            var go = Boot.Prefab(name).Rect(100, 100).gameObject;
            return go.Add<InventoryItemInfo>("m_nameTextLocalization", Loc(go.transform, "Name"), "m_itemImage", Img(go.transform, "Icon"), "m_itemCount", Label(go.transform, "Count"),
                "m_giftImageLockedMaterial", new Material((Material)null) { name = "GiftLocked" });
        }

        static DialogBase BuyGift()
        {
            var d = Dialog<DialogBuyGift>();
            var p = P(d);
            // These two info prefabs are built once and shared by the reel, the random-gift info
            // dialog and the static-gift info dialog.
            var gunInfo = GiftGunInfo("GiftGunInfo");
            var itemInfo = GiftItemInfo("GiftItemInfo");

            // The reel: 100-high entries in a 300-high area, refilled from below, so a random gift lists five or more.
            var scroll = Dialog<GiftRandomScrollDialog>(d.transform);
            var sp = P(scroll);
            var area = Go("ScrollArea", sp).Rect(600, 300);
            // The content starts 0 high, and its VerticalLayoutGroup stacks entries from the top.
            // The 600x100 Selection below matches one 100-high entry.
            var content = Go("Content", area.gameObject).Rect(600, 0);
            content.gameObject.Add<VerticalLayoutGroup>();
            var buy = Go("BuyPanel", sp);
            Btn(buy.transform, "ButtonBuy", scroll, "BuyGift");
            scroll.Set("m_itemInfoPrefab", itemInfo, "m_scrollSpeed", 2000f, "m_gunInfoPrefab", gunInfo, "m_content", content, "m_selection", Go("Selection", sp).Rect(600, 100),
                "m_scrollOverlay", Img(sp, "ScrollOverlay"), "m_buyPanel", buy.transform, "m_priceText", Label(buy.transform, "Price"),
                "m_inventoryItemInfoPrefab", ItemInfoPrefab("SelectedItemInfo"), "m_scrollArea", area, "m_selectedItemViewPanel", Go("SelectedItem", sp).transform,
                "m_itemSwitchClip", Clip("reel_click"), "m_animSelectedClip", Clip("reel_selected"));
            // The three sub-dialogs are left inactive inside the shop prefab.
            scroll.gameObject.SetActive(false);

            var random = Dialog<GiftRandomInfoDialog>(d.transform);
            var rp = P(random);
            Btn(rp, "ButtonBuy", random, "BuyGift");
            random.Set("m_caption", Loc(rp, "Caption"), "m_priceText", Label(rp, "Price"), "m_priceImage", Img(rp, "PriceIcon", "coin"),
                "m_itemInfoPrefab", itemInfo, "m_gunInfoPrefab", gunInfo, "m_itemsPanel", Content(rp, "Items"), "m_scrollDialog", scroll);
            random.gameObject.SetActive(false);

            var info = Dialog<GiftInfoDialog>(d.transform);
            var ip = P(info);
            Btn(ip, "ButtonBuy", info, "BuyGift");
            var infoPanel = Content(ip, "Items");
            info.Set("m_caption", Loc(ip, "Caption"), "m_priceText", Label(ip, "Price"), "m_priceIcon", Img(ip, "PriceIcon", "coin"),
                "m_giftInfoPrefab", itemInfo, "m_gunInfoPrefab", gunInfo, "m_infoPanel", infoPanel, "m_scrollRect", infoPanel.parent.GetComponent<ScrollRect>());
            info.gameObject.SetActive(false);

            // Select's index gives both the name suffix and the button argument: ButtonStaticGift0
            // calls BuyStaticGift(0). The title ids follow the order of Boot's GiftFood/GiftAmmo
            // and RandomGiftSmall/RandomGiftBig arrays.
            var statics = new[] { "ID_GIFT_FOOD", "ID_GIFT_AMMO" }.Select((id, i) => GiftControls(p, "ButtonStaticGift", d, "BuyStaticGift", i, id)).ToArray();
            var randoms = new[] { "ID_GIFT_RANDOM_SMALL", "ID_GIFT_RANDOM_BIG" }.Select((id, i) => GiftControls(p, "ButtonRandomGift", d, "BuyRandomGift", i, id)).ToArray();
            return d.Set("m_staticGiftInfoDialog", info, "m_staticGiftsControls", statics, "m_randomGiftInfoDialog", random, "m_randomGiftsControls", randoms,
                "m_freeGiftTitleTextLoc", Loc(p, "FreeGiftTitle"), "m_freeGiftTimer", Label(p, "FreeGiftTimer"), "m_maxShowCount", 3, "m_playedLevelFrequency", 3);
        }

        static DialogBase BuyStarterPack()
        {
            var d = Dialog<DialogBuyStarterPack>();
            Btn(P(d), "ButtonBuy", d, "OnBuyButtonClick");
            // GameData.Instance is read while the prefab is built, so the pack is fixed here
            // rather than looked up when the dialog opens.
            return d.Set("m_pack", GameData.Instance.GetStaticGift(1), "m_priceText", Label(P(d), "Price"), "m_maxShowCount", 3, "m_playedLevelFrequency", 3);
        }

        static DialogBase DailyBonus()
        {
            var d = Dialog<DialogDailyBonus>();
            var p = P(d);
            var itemInfo = ItemInfoPrefab("DailyItemInfo");

            // The week panel and the day button are separate prefabs. The dialog is given their
            // components, not their objects.
            var week = Boot.Prefab("WeekPanel").Rect(900, 200).gameObject;
            week.Add<WeekPanel>("m_dailyBonusesPanel", Go("Days", week).transform, "m_weekNumber", Label(week.transform, "Number"));

            var day = Boot.Prefab("DailyBonusButton").Rect(120, 160).gameObject;
            var button = day.Add<Image>("sprite", Art("day_cell")).gameObject.Add<Button>();
            day.Add<DailyBonusButton>("m_giftImagesPanel", Go("Gifts", day).transform, "m_itemInfoPrefab", itemInfo, "m_markImage", Img(day.transform, "Mark", "received_mark"),
                "m_button", button, "m_cellImage", Img(day.transform, "Cell", "day_cell"), "m_endWeekGiftSprite", Art("end_week_gift"),
                "m_endWeekGiftImage", Img(day.transform, "EndWeekGift"), "m_grayScale", new Material((Material)null) { name = "GrayScale" });

            // One week: six days of fixed rewards, a random reward at the week's end.
            var calendar = Go("Calendar", d.gameObject);
            calendar.SetActive(false);
            var days = new List<BaseDailyBonusItems>();
            // rewards and counts are parallel arrays: Day1 gives 10 Coins, Day2 2 Spam, Day3 10
            // Ammo, Day4 20 Coins, Day5 3 Spam and Day6 30 Coins.
            var rewards = new[] { "Coins", "Spam", "Ammo", "Coins", "Spam", "Coins" };
            var counts = new[] { 10, 2, 10, 20, 3, 30 };
            for (int i = 0; i < rewards.Length; i++)
            {
                // The same gift array is used for the normal and the premium reward, so both get
                // the same items.
                var gift = new[] { new GiftItem(Boot.ItemPrefabs[rewards[i]], counts[i]) };
                days.Add(Go("Day" + (i + 1), calendar).Add<DailyBonusStaticItems>("m_items", gift, "m_itemsPremium", gift));
            }
            var last = Go("Day7", calendar);
            // Day7 draws from the loot list of GameData's random gift at index 1, for both the
            // normal and the premium reward.
            var loot = GameData.Instance.GetRandomGift(1).LootList;
            days.Add(last.Add<DailyBonusRandomItems>("m_isEndWeekBonus", true, "m_lootList", loot, "m_lootListPremium", loot));
            var calendarWeek = New<DialogDailyBonus.Week>("m_dailyBonuses", days.ToArray());

            var itemsView = Content(p, "Items");
            return d.Set("m_calendar", new[] { calendarWeek }, "m_weekPanelPrefab", week.GetComponent<WeekPanel>(), "m_dailyButtonPrefab", day.GetComponent<DailyBonusButton>(),
                "m_weeksPanel", Go("Weeks", p).Rect(900, 300), "m_currentDayNumberText", Label(p, "DayNumber"), "m_itemsScrollRect", itemsView.parent.GetComponent<ScrollRect>(),
                "m_itemsText", Label(p, "ItemsText"), "m_itemsPanel", itemsView, "m_itemInfoPrefab", itemInfo);
        }

        static DialogBase Help()
        {
            var d = Dialog<DialogHelp>();
            var p = P(d);
            // Three pages starting inactive, with text ids ID_HELP_PAGE_1 to ID_HELP_PAGE_3.
            var pages = Enumerable.Range(1, 3).Select(i =>
            {
                var page = Go("Page" + i, p);
                Loc(page.transform, "Text", "ID_HELP_PAGE_" + i);
                page.SetActive(false);
                return page.transform;
            }).ToArray();
            // Both buttons call NextPage, with +1 for next and -1 for previous.
            Btn(p, "ButtonNext", d, "NextPage", 1);
            Btn(p, "ButtonPrev", d, "NextPage", -1);
            return d.Set("m_pages", pages, "m_useRealtime", true);
        }

        static DialogBase Inventory()
        {
            var d = Dialog<DialogInventory>();
            var content = Content(P(d), "Cells");
            // Every InventoryItemGroup except the one named Premium, which is compared by name.
            // Coins belong to that group in Boot, so they are left out of these groups.
            var groups = Enum.GetValues(typeof(InventoryItemGroup)).Cast<InventoryItemGroup>().Where(g => g.ToString() != "Premium").ToArray();
            return d.Set("m_cellButtonPrefab", Cell(Boot.Prefabs, "InventoryCell", true), "m_scrollRect", content.parent.GetComponent<ScrollRect>(),
                "m_content", content, "m_inventoryGroups", groups);
        }

        static DialogBase ItemInfo()
        {
            var d = Dialog<DialogItemInfo>();
            var p = P(d);
            // Each stat label is a Text child of its own named object: Food, Energy and Health.
            Func<string, Text> stat = name => Label(Go(name, p).transform, "Text");
            var desc = Go("Description", p);
            Loc(desc.transform, "Text");
            // Loc is expected to make the description's Text child; Find returns null and
            // GetComponent then throws if it has not.
            return d.Set("m_icon", Img(p, "Icon"), "m_textFood", stat("Food"), "m_textEnergy", stat("Energy"), "m_textHealth", stat("Health"),
                "m_textDesc", desc.transform.Find("Text").GetComponent<Text>());
        }

        static DialogBase LostLife()
        {
            var d = Dialog<DialogLostLife>();
            return d.Set("m_titleTextLocalization", Loc(P(d), "Title"), "m_textLivesCount", Label(P(d), "LivesCount"));
        }

        static DialogBase NotEnoughCoins()
        {
            var d = Dialog<DialogNotEnoughCoins>();
            return d.Set("m_messageTextLoc", Loc(P(d), "Message"));
        }

        static DialogBase NotEnoughParams()
        {
            var d = Dialog<DialogNotEnoughParams>();
            Btn(P(d), "ButtonSpendLife", d, "SpendLifeButtonHandler");
            return d.Set("m_textLivesCount", Label(P(d), "LivesCount"));
        }

        static DialogBase PauseAndSettings()
        {
            var d = Dialog<DialogPauseAndSettings>();
            var root = Go("Buttons", P(d)).transform;
            // Name and text-id pairs, seven buttons in all. "Sound" gives ButtonSound, which calls
            // OnSound and is labelled ID_SOUND_ON.
            var buttons = new[] { "Language", "ID_LANGUAGE", "Help", "ID_HELP", "Sound", "ID_SOUND_ON", "Sfx", "ID_SFX_ON", "MainMenu", "ID_EXIT",
                "Notifications", "ID_NOTIFICATIONS_ON", "Surrender", "ID_SURRENDER" };
            for (int i = 0; i < buttons.Length; i += 2)
            {
                Btn(root, "Button" + buttons[i], d, "On" + buttons[i], null, buttons[i + 1]);
            }
            // The path lookup "ButtonMainMenu/Text" depends on the names built in the loop above
            // and on Btn's Text child.
            return d.Set("m_useRealtime", true, "toMainMenuButton", root.Find("ButtonMainMenu").gameObject, "toMainMenuText", root.Find("ButtonMainMenu/Text").GetComponent<Text>(),
                "m_buttonsRoot", root, "m_openMixer", new AudioMixerSnapshot { name = "Paused" },
                "m_normalMixer", new AudioMixerSnapshot { name = "Normal" });
        }

        static DialogBase Popup()
        {
            var d = Dialog<DialogPopup>(null, false);
            // The popup is built without a close button.
            return d.Set("m_imageCtl", Img(P(d), "Image"), "m_textCtl", Label(P(d), "Text"));
        }

        static DialogBase UseCheat()
        {
            var d = Dialog<DialogUseCheat>();
            var p = P(d);
            Btn(p, "ButtonBackToLevel", d, "BackToLevel");
            return d.Set("m_priceText", Label(p, "Price"), "m_notEnoughText", Label(p, "NotEnough"), "m_timerText", Label(Go("Timer", p).transform, "Text"));
        }

        static DialogBase CombatLevelComplete()
        {
            var d = Dialog<DialogCombatLevelComplete>();
            return d.Set("m_killedEnemiesContent", Content(P(d), "KilledEnemies"), "m_killedEnemyPrefab", Cell(Boot.Prefabs, "KilledEnemyCell"));
        }

        static void LevelStart(DialogBase d)
        {
            var p = P(d);
            // The same field names are set on both DialogCombatLevelStart and DialogM3LevelStart,
            // so both types must declare them.
            d.Set("m_title", Loc(p, "Title").GetComponent<Text>(), "m_priceFood", Label(p, "PriceFood"), "m_priceEnergy", Label(p, "PriceEnergy"),
                "m_progressText", Label(p, "Progress"), "m_progressBar", Img(p, "ProgressBar", "progress"),
                "m_buttonStart", Btn(p, "ButtonStart", d, "StartButtonClick"), "m_tasksContent", Content(p, "Tasks"), "m_tasksItemPrefab", Cell(Boot.Prefabs, "TaskCell"),
                "m_iconTaskAmmunition", Art("task_ammunition"), "m_iconTaskFood", Art("task_food"), "m_iconTaskMoney", Art("task_money"), "m_iconTaskFuel", Art("task_fuel"));
            // The shop button is added after Set and is stored in no field.
            Btn(p, "ButtonShop", d, "ShopButtonClick");
        }

        static DialogBase CombatLevelStart()
        {
            var d = Dialog<DialogCombatLevelStart>();
            // Combat's start dialog adds nothing beyond the shared content.
            LevelStart(d);
            return d;
        }

        static DialogBase M3LevelStart()
        {
            var d = Dialog<DialogM3LevelStart>();
            LevelStart(d);
            var p = P(d);
            var time = Go("Time", p);
            return d.Set("m_icon", Img(p, "Icon"), "m_timeParentObject", time, "m_timeText", Label(time.transform, "Text"),
                "m_canFindItemsContent", Content(p, "CanFind"), "m_canFindItemPrefab", FoundCell("CanFindCell"));
        }

        // A cell whose icon shows the item's info on a long press.
        static GameObject FoundCell(string name)
        {
            var cell = Cell(Boot.Prefabs, name);
            // Expects Cell to have made an ItemIcon child; Find returns null otherwise, and Add
            // then fails.
            cell.transform.Find("ItemIcon").gameObject.Add<LongPressEventTrigger>();
            return cell;
        }

        static DialogBase M3LevelComplete()
        {
            var d = Dialog<DialogM3LevelComplete>();
            var p = P(d);
            return d.Set("m_foundItemsContent", Content(p, "Found"), "m_collectedItemsContent", Content(p, "Collected"),
                "m_collectedItemPrefab", Cell(Boot.Prefabs, "CollectedCell"), "m_foundItemPrefab", FoundCell("FoundCell"));
        }

        static DialogBase TasksAccomplished()
        {
            // No close button; the OK button calling OnClick is the only control added here.
            var d = Dialog<DialogTasksAccomplished>(null, false);
            Btn(P(d), "ButtonOk", d, "OnClick");
            return d;
        }

        static DialogBase WeaponInventory()
        {
            var d = Dialog<DialogWeaponInventory>();
            var cell = Cell(Boot.Prefabs, "WeaponCell");
            // The returned stats panel is not stored; the Params child stays on the cell prefab.
            WeaponStats(cell, "Params");
            return d.Set("m_itemPrefab", cell, "m_content", Content(P(d), "Weapons"));
        }

        // The debug panel of editor and debug builds: a button for each cheat.
        static GameObject DebugPanel()
        {
            var go = Boot.Prefab("DebugPanel").Rect(1080, 1920).gameObject;
            // global:: is needed because inside Dialogs the plain name DebugPanel refers to this
            // method, not to the component type.
            var panel = go.Add<global::DebugPanel>();
            // Pairs of cheat method name and argument, with null meaning no argument: 24 buttons.
            // "AddSpam", 5 gives ButtonAddSpam, which calls AddSpam with 5.
            var calls = new object[]
            {
                "PlayerSetLowEnergy", null, "PlayerSetLowFullness", null, "PlayerAddLife", null, "PlayerSpendLife", null, "ZeroCoins", null, "AddCoin", null,
                "Add3Coins", null, "Add5Coins", null, "Add10Coins", null, "AddSpam", 5, "CombatSetAmmo", 100, "CombatWin", null, "M3Win", null,
                "CombatRestoreHealth", null, "CombatRestoreActionPoints", null, "SetEpisodeComplete", null, "UnlockAllEpisodes", null,
                "UnlockAllLocations", null, "LoadDemoScene1", null, "ToggleAudio", null, "SendNotification", 10, "SendRepeatingMinuteNotification", 10,
                "CancelAllNotifications", null, "ResetData", null,
            };
            for (int i = 0; i < calls.Length; i += 2)
            {
                Btn(go.transform, "Button" + calls[i], panel, (string)calls[i], calls[i + 1]);
            }
            return go;
        }
    }
}
