// The map scene's content (episode 1's map): graph, locations with their levels, path, HUD, gifts and the map tutorial.
using System;
using System.Linq;
using TextUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// Builds the map scene from the two tables below and from private helpers. Build places the
    /// graph and the locations first, then the path and the avatar, then the HUD, and the tutorial
    /// last, because each later stage takes objects made by an earlier one.
    /// </summary>
    public static class MapScene
    {
        // Map points in world units (id, x, y); links between them by id.
        static readonly float[,] s_points = { { 0, 0, 0 }, { 1, 2, 1 }, { 2, 4, 0 }, { 3, 3, 3 }, { 4, 6, 2 }, { 5, 8, 3 } };
        /// <summary>
        /// Each s_points row is id, x, y; the id is cast to int for m_pointId and x, y become a
        /// world position with z 0, so row { 3, 3, 3 } gives Point3 at (3, 3, 0). Each s_links pair
        /// indexes the points array by row, not by id; here the ids equal the row indexes, so the
        /// two agree.
        /// </summary>
        static readonly int[,] s_links = { { 0, 1 }, { 1, 2 }, { 1, 3 }, { 2, 4 }, { 3, 4 }, { 4, 5 } };

        /// <summary>
        /// The canvas is switched on only at the very end, so every child becomes active together,
        /// after all of its fields have been set.
        /// </summary>
        public static void Build()
        {
            var canvas = Scenes.Canvas();
            var prefabs = Go("Prefabs", canvas);
            // Templates (the path dot and end, the HUD item cell, the weapon row) sit under this
            // inactive holder, so they never show or run in the scene themselves.
            prefabs.SetActive(false);
            var map = Go("Map", canvas);

            var graph = Go("MapGraph", map, false).Add<MapGraph>();
            // The array order follows the rows of s_points, so points[i] is row i; s_links, the
            // Location calls and m_lastPointId all index into it.
            var points = Enumerable.Range(0, s_points.GetLength(0)).Select(i =>
            {
                var p = Go("Point" + i, graph.gameObject, false).Add<MapPoint>("m_pointId", (int)s_points[i, 0]);
                p.transform.position = new Vector3(s_points[i, 1], s_points[i, 2], 0);
                return p;
            }).ToArray();
            // m_lastPointId is 6 - 1 = 5, the last row. Each link joins two array entries; the
            // pair { 2, 4 } gives start Point2 and end Point4.
            graph.Set("m_lastPointId", points.Length - 1, "m_links", Enumerable.Range(0, s_links.GetLength(0))
                .Select(i => new MapGraph.Link { start = points[s_links[i, 0]], end = points[s_links[i, 1]] }).ToList());

            // Sibling order is the save index: the match-3 tutorial level, a match-3 level with tasks, six match-3 levels (four teach a
            // bonus, three draw their items at random, the last is timed with tasks), a combat level, a text quest.
            var locations = Go("Locations", map, false);
            var buttons = Go("Buttons", map);
            // The long presses on the buttons read the touch's pressure.
            buttons.Add<TouchManager>();
            // Locations 0 to 4 sit on points 0, 2, 3, 4 and 5; point 1 carries no location and
            // only joins links. The index also picks Boot.Locations[index] and the art "location_"
            // + index.
            Location(locations, buttons, 0, points[0], "m_m3LevelParams", new[] { M3("E1_L1_M3", M3Scene.TutorialLevel, 180) });
            // Time 0, food 3, ammo 2: no time limit, and because food is above 0 the level gets
            // M3Tasks and a base price of 15.
            Location(locations, buttons, 1, points[2], "m_m3LevelParams", new[] { M3("E1_L2_M3", M3Scene.Level, 0, 3, 2) });
            // One location with six match-3 levels. Only the last one has tasks: 60 seconds, with
            // 5 food and 0 ammo to collect.
            Location(locations, buttons, 2, points[3], "m_m3LevelParams", new[]
            {
                M3("E1_L3_M3_1", M3Scene.MatLevel, 180), M3("E1_L3_M3_2", M3Scene.TelekinesisLevel, 180, random: true),
                M3("E1_L3_M3_3", M3Scene.RetortLevel, 180, random: true), M3("E1_L3_M3_4", M3Scene.BombLevel, 180, random: true),
                M3("E1_L3_M3_5", M3Scene.Level, 180, random: true), M3("E1_L3_M3_6", M3Scene.Level, 60, 5, 0),
            });
            // The field name passed with each array decides which level list on MapLocation it
            // fills: combat here, text quest on the next line.
            Location(locations, buttons, 3, points[4], "m_combatLevelParams", new[] { Combat("E1_L4_Combat") });
            Location(locations, buttons, 4, points[5], "m_textQuestParams", new[] { Quest("E1_L5_Quest") });

            var dot = Img(prefabs.transform, "PathDot", "path_dot").gameObject;
            var arrow = Img(prefabs.transform, "PathEnd", "path_end").gameObject;
            // The renderer gets the two hidden templates from the Prefabs holder for the dots
            // along the path and for its end.
            var path = Go("Path", map).Add<MapPathRenderer>("m_pointPrefab", dot, "m_endPointPrefab", arrow);
            var avatar = Img(map.transform, "Avatar", "avatar").gameObject;
            // The avatar is one by one world unit, the same size that Location gives each location
            // button.
            avatar.Rect(1, 1);

            // The popup hangs from the canvas, not from the map, and is switched off once it is
            // built, so it starts hidden.
            var popup = Go("PathPopup", canvas).Rect(300, 200).gameObject;
            Img(popup.transform, "Background", "popup_background");
            popup.Add<MapPathPopup>("m_textEnergyPrice", Label(popup.transform, "Energy"), "m_textFullnessPrice", Label(popup.transform, "Fullness"),
                "m_textStartEnergyPrice", Label(popup.transform, "StartEnergy"), "m_textStartFullnessPrice", Label(popup.transform, "StartFullness"),
                "m_openClip", Dialogs.Clip("popup_open"));
            // It is hidden after MapPathPopup has been added, so the component is already on the
            // object that MapManager receives.
            popup.SetActive(false);

            // MapManager receives the graph, the path renderer, the popup and the avatar. All of
            // them exist by now, which is why this comes after them.
            map.Add<MapManager>("m_graph", graph, "m_pathRenderer", path, "m_pathPopup", popup, "m_playerAvatar", avatar);

            // Hud needs the avatar for the gift pickup button. It returns the items panel, which
            // the tutorial step on food uses.
            var items = Hud(canvas, prefabs, avatar);
            // "Hud/Params" is found by the names that Hud gives; renaming either object leaves
            // Find with null, and the tutorial's step on the params panel would then fail when it
            // reads the target's position.
            Tutorial(buttons.transform, canvas.transform.Find("Hud/Params"), items);
            canvas.SetActive(true);
        }

        // A location with its level data, and its button over the location's point, as large as the avatar.
        static void Location(GameObject parent, GameObject buttons, int index, MapPoint point, string levels, object levelData)
        {
            // The caller's field name (levels) receives levelData, so one helper fills whichever
            // level list the location has. The location copies its point's position.
            var location = Go("Location" + index, parent, false).Add<MapLocation>("m_point", point, "m_locationName", Boot.Locations[index],
                "m_icon", Art("location_" + index), levels, levelData);
            location.transform.position = point.transform.position;
            // The button gets no click target here; OnClickCall on the next lines supplies one.
            var b = Btn(buttons.transform, "Location" + index, null, null).gameObject;
            var button = b.Add<MapButton>();
            // A plain tap calls HandleInput with the argument "0", as a string.
            b.Add<OnClickCall>("target", button, "method", "HandleInput", "arg", "0");
            // A long press walks there (HandleInput(1)); a harder one walks there and starts the level (HandleInput(2)).
            Func<float, int, LongPressEventTrigger.PressureUnityEventPair> press = (pressure, mode) =>
            {
                // Each pressure pair gets its own UnityEvent, with a persistent listener that
                // captures its mode (1 or 2).
                var e = new UnityEvent();
                e.AddPersistentListener(() => button.HandleInput(mode));
                return New<LongPressEventTrigger.PressureUnityEventPair>("Key", pressure, "Value", e);
            };
            // Two pairs: pressure 0 with mode 1 and pressure 0.5 with mode 2.
            b.Add<LongPressEventTrigger>("m_pressuresAndLongPresses", new[] { press(0, 1), press(0.5f, 2) });
            // The button is sized one by one world unit and placed at the point's world position,
            // over the location.
            b.Rect(1, 1).position = point.transform.position;
            // GetComponent returns the MapButton added above. Its labels and images are built as
            // children of the button.
            b.GetComponent<MapButton>().Set("m_building", location, "m_textLevelsCount", Label(b.transform, "Count"), "m_textLevelsCompleted", Label(b.transform, "Completed"),
                "m_imageLevelsProgress", Img(b.transform, "Progress", "progress"), "m_imageCompletedMark", Img(b.transform, "CompletedMark", "completed"),
                "m_imageLockMark", Img(b.transform, "Lock", "lock"));
        }

        // A match-3 level's data (a prefab: the level scene keeps a reference to it after the map is gone): its scene, time limit in
        // seconds (0: none), the food and ammunition its tasks ask for, and its items tree; a random level draws its next items and
        // puts random ones on the board each turn.
        static M3Level M3(string name, string scene, float time, int food = 0, int ammo = 0, bool random = false)
        {
            // Boot.Prefab makes the object under the given name and runs the builder on it; the
            // M3Level component is then taken from the result.
            return Boot.Prefab(name, go =>
            {
                // Each level gets one loot list with three entries, Spam, Ammo and Coins, each
                // followed by two numbers.
                var loot = Boot.Loot(go, "Loot", Boot.ItemPrefabs, "Spam", 1, 2, "Ammo", 5, 10, "Coins", 5, 10);
                // The base price is 15 for a level with tasks and 10 for one without, so E1_L2_M3
                // (food 3) costs 15 and E1_L1_M3 costs 10. Only random levels get spawn settings;
                // the others get null.
                go.Add<M3Level>("levelName", scene, "timeLimit", time, "lootLists", new[] { loot }, "basePrice", food > 0 ? 15 : 10,
                    "settings", M3Scene.Tree(random), "randomSpawnSettings", random ? M3Scene.Spawns() : null);
                // Tasks depend on food alone, so a level with ammo but no food would get no
                // M3Tasks.
                if (food > 0)
                {
                    // There is one slot for each MatchBranches name, indexed by the enum value
                    // cast to int. This requires the enum's values to run from 0 without gaps.
                    var collect = new int[Enum.GetNames(typeof(MatchItemParams.MatchBranches)).Length];
                    collect[(int)MatchItemParams.MatchBranches.Food] = food;
                    collect[(int)MatchItemParams.MatchBranches.Ammunition] = ammo;
                    go.Add<M3Tasks>("itemsToCollectArray", collect);
                }
            }).GetComponent<M3Level>();
        }

        /// <summary>
        /// Builds a combat level prefab. It reads GameData.Instance when it is built, so game data
        /// must be loaded before the map scene.
        /// </summary>
        static CombatSettings Combat(string name)
        {
            return Boot.Prefab(name, go =>
            {
                // The id indexes GameData.Instance.m_enemyPrefabs, so the shown columns need at
                // least three prefabs.
                Func<int, int, CombatSettings.EnemiesCount> enemies = (id, n) => new CombatSettings.EnemiesCount { m_enemiesPrefab = GameData.Instance.m_enemyPrefabs[id].GetComponent<CombatEnemy>(), count = n };
                // Two columns: the first holds two of enemy 0, the second one of enemy 2. The base
                // price is 20.
                go.Add<CombatSettings>("m_basePrice", 20, "m_enemyColumns", new[]
                {
                    new CombatSettings.EnemiesColumn { m_enemiesCounts = new[] { enemies(0, 2) } },
                    new CombatSettings.EnemiesColumn { m_enemiesCounts = new[] { enemies(2, 1) } },
                });
            }).GetComponent<CombatSettings>();
        }

        /// <summary>
        /// Builds a text quest prefab whose dialogue is a list of nodes.
        /// </summary>
        static TextQuestActorSettings Quest(string name)
        {
            return Boot.Prefab(name, go =>
            {
                // The numbers on the nodes point at node positions in the order they are added,
                // and -1 ends the dialogue. Node 0 (the trader) leads to node 1 (the choice);
                // "trade" leads to node 2 and "leave" ends.
                var tree = go.Add<DialogueTreeContainer>();
                tree.nodes.Add(new SpeechNode("Trader", new Statement("ID_QUEST_TRADER_HELLO"), 1));
                var choice = new ChoiceNode();
                choice.choices.Add(new DialogueChoice(new Statement("ID_QUEST_ANSWER_TRADE"), 2));
                choice.choices.Add(new DialogueChoice(new Statement("ID_QUEST_ANSWER_LEAVE"), -1));
                tree.nodes.Add(choice);
                // "MainHero" and "Trader" are the DialogueActor names that the text quest scene
                // creates.
                tree.nodes.Add(new SpeechNode("MainHero", new Statement("ID_QUEST_HERO_THANKS"), -1));
                // Only Trader takes part as an actor. The quest's base price is 5.
                go.Add<TextQuestActorSettings>("m_actors", new[] { new TextQuestActorSettings.ActorDescriptor { m_actorId = "Trader", m_actorNameId = "ID_Opponent_01", m_avatar = Art("trader") } },
                    "m_heroNameId", "ID_HERO_NAME", "m_heroAvatar", Art("hero"), "m_basePrice", 5);
            }).GetComponent<TextQuestActorSettings>();
        }

        /// <summary>
        /// Builds one HUD parameter bar. The name gives its art, its data key and its normalized
        /// key: "Health" gives art "health", key "Health" and key "HealthNorm".
        /// </summary>
        static MapParamBar Bar(Transform parent, string name, DictionaryDataSource source)
        {
            var go = Go(name, parent).Rect(300, 40).gameObject;
            // Fill and FillImmediate use the same art, "bar_fill".
            return go.Add<MapParamBar>("m_icon", Img(go.transform, "Icon", name.ToLowerInvariant()), "m_bar", Img(go.transform, "Bar", "bar"),
                "m_fill", Img(go.transform, "Fill", "bar_fill"), "m_fillImmediate", Img(go.transform, "FillImmediate", "bar_fill"), "m_text", Label(go.transform, "Text"),
                "m_dataSource", source, "dataSourceName", name, "dataSourceNameNormalized", name + "Norm");
        }

        // The HUD along the screen's top and bottom edges, apart from the map in the middle; returns the item panels (the tutorial opens
        // the food panel).
        static MapHudItemsPanel Hud(GameObject canvas, GameObject prefabs, GameObject avatar)
        {
            // The HUD root is as large as the canvas (1080 by 1920). Its children are placed by
            // the last two numbers of each Rect call: the rows near y 880 and 760 are at the top,
            // those near -880 and -820 at the bottom.
            var hud = Go("Hud", canvas).Rect(1080, 1920).transform;

            var lives = Go("Lives", hud).Rect(100, 100, -50, 880).gameObject.Add<MapLivesPanel>();
            lives.Set("m_textCount", Label(lives.transform, "Count"), "m_textTimer", Label(lives.transform, "Timer"));
            // The plus button calls PlusButton on the lives panel.
            Btn(lives.transform, "ButtonPlus", lives, "PlusButton");

            var coins = Go("Coins", hud).Rect(100, 100, 150, 880).gameObject.Add<MapCoinsPanel>();
            coins.m_textCounter = Label(coins.transform, "Text");
            Btn(coins.transform, "ButtonPlus", coins, "OnButtonClick");

            var ammo = Go("Ammo", hud).Rect(100, 100, 350, 880).gameObject.Add<MapAmmoPanel>();
            ammo.m_textAmmoCounter = Label(ammo.transform, "Text");
            Btn(ammo.transform, "Button", ammo, "OpenWeaponInventory");

            // All three bars share the MapParamsDataSource on this panel and read from it under
            // their own names.
            var paramsPanel = Go("Params", hud).Rect(300, 150, -350, 850).gameObject;
            paramsPanel.Add<MapPlayerParamsPanel>();
            var source = paramsPanel.Add<MapParamsDataSource>();
            Bar(paramsPanel.transform, "Health", source);
            Bar(paramsPanel.transform, "Fullness", source);
            Bar(paramsPanel.transform, "Energy", source);

            // Item panels: food, then medicine; each slides out with a ScrollView/Content list.
            var item = Go("HudItem", prefabs).Rect(100, 100).gameObject;
            // The item cell template lives under the hidden Prefabs holder and is handed to the
            // items panel as m_itemPrefab.
            item.Add<Image>("sprite", Art("cell"));
            item.Add<LongPressEventTrigger>();
            Img(item.transform, "Icon");
            Label(Go("TextPanel", item).transform, "Text");
            var itemsGo = Go("Items", hud).Rect(600, 200, 0, -820).gameObject;
            // The order Food, Drugs must match the button index passed to TogglePanel and the
            // order of m_panelsInventoryGroups. Food shows the Food group; Drugs shows both Drugs
            // and Vitamins.
            var panels = new[] { "Food", "Drugs" }.Select(n =>
            {
                var panel = Go("Panel" + n, itemsGo).Rect(0, 120);
                Go("Content", Go("ScrollView", panel).gameObject).Rect(480, 120);
                return panel;
            }).ToArray();
            var items = itemsGo.Add<MapHudItemsPanel>();
            // Button i calls TogglePanel(i), 0 for food and 1 for drugs, and its Counter label
            // takes the same index in m_panelCounters.
            var counters = new[] { "Food", "Drugs" }.Select((n, i) => Label(Btn(itemsGo.transform, "Button" + n, items, "TogglePanel", i).transform, "Counter")).ToArray();
            items.Set("m_panelsGroup", panels.Select(p => p.transform).ToArray(), "m_itemPrefab", item, "m_panelCounters", counters, "m_itemsPanelOpenCloseClip", Dialogs.Clip("panel"),
                "m_panelsInventoryGroups", new[] { New<MapHudItemsPanel.PanelGroups>("groups", new[] { InventoryItemGroup.Food }),
                    New<MapHudItemsPanel.PanelGroups>("groups", new[] { InventoryItemGroup.Drugs, InventoryItemGroup.Vitamins }) });
            // The settings button calls OpenSettings on the items panel.
            Btn(hud, "ButtonSettings", items, "OpenSettings").gameObject.Rect(160, 80, 440, -880);

            // The weapon row template is built under the hidden Prefabs holder.
            var weapon = Cell(prefabs.transform, "WeaponRow");
            WeaponStats(weapon, "Params");
            var weaponPopup = Go("WeaponPopup", hud).Rect(0, 0).gameObject;
            // m_targetSize (600 by 400) equals the content's size; the popup's own rect starts at
            // 0 by 0.
            var popup = weaponPopup.Add<MapHudWeaponPopup>("m_itemPrefab", weapon, "m_content", Go("Content", weaponPopup).Rect(600, 400), "m_targetSize", new Vector2(600, 400),
                "m_audioSource", weaponPopup.Add<AudioSource>());
            // The weapons button calls Toggle on the weapon popup.
            Btn(hud, "ButtonWeapons", popup, "Toggle").gameObject.Rect(160, 80, -440, -880);

            var inventory = Btn(hud, "ButtonInventory", null, null).gameObject;
            inventory.Rect(160, 80, -440, -760);
            // The button calls OnClick on its own MapInventoryButton through OnClickCall.
            inventory.Add<OnClickCall>("target", inventory.Add<MapInventoryButton>(), "method", "OnClick");

            var watch = Go("Watch", hud).Rect(100, 100, 450, 760).gameObject;
            // The time overlay covers the whole canvas and has its own Animator; the watch gets a
            // second Animator on itself.
            var overlay = Go("TimeOverlay", canvas).Rect(1080, 1920).gameObject.Add<Animator>();
            var watchButton = watch.Add<MapWatchButton>();
            watch.Add<Animator>();
            watchButton.Set("m_hoursArrow", Img(watch.transform, "HoursArrow", "hours_arrow").transform, "m_timeOverlay", overlay, "m_clickClip", Dialogs.Clip("watch"));
            Btn(watch.transform, "Button", watchButton, "OnClick");

            // The gift shop button calls OnClick on GiftButton, which holds the free gift image.
            var shop = Go("GiftShop", hud).Rect(100, 100, 440, -760).gameObject.Add<GiftButton>();
            shop.Set("m_freeGiftImage", Img(shop.transform, "FreeGift", "free_gift"));
            Btn(shop.transform, "Button", shop, "OnClick");

            // Gifts: the pickup button starts active (it hides itself when nothing is pending), the helicopter drops them.
            var pickup = Btn(hud, "GiftPickup", null, null).gameObject;
            // The pickup button sits in the top row, above the inventory button.
            pickup.Rect(160, 80, -440, 700);
            var pickupButton = pickup.Add<GiftPickupButton>();
            pickup.Add<OnClickCall>("target", pickupButton, "method", "PickupGift");
            pickupButton.Set("m_text", Label(pickup.transform, "Count"), "m_backSmall", Img(pickup.transform, "BackSmall", "gift_small").gameObject,
                "m_backBig", Img(pickup.transform, "BackBig", "gift_big").gameObject, "m_avatar", avatar);
            var gifts = Go("Gifts", canvas);
            // The helper makes an image under Gifts with its art named in lower case, and gives it
            // an audio clip of the given length.
            Func<string, float, RectTransform> flyer = (name, seconds) =>
            {
                var go = Img(gifts.transform, name, name.ToLowerInvariant()).gameObject;
                // 44100 samples per second, mono: 2 seconds gives 88200 samples and 3 seconds
                // gives 132300.
                var clip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
                go.Add<AudioSource>().clip = clip;
                go.Add<AudioPlayRepeat>();
                return go.Rect(100, 100);
            };
            // The controller gets the pickup button, the helicopter (2-second clip) and the
            // parachute (3-second clip).
            gifts.Add<GiftController>("m_pickupGiftIcon", pickup, "m_helicopter", flyer("Helicopter", 2f), "m_parachute", flyer("Parachute", 3f));
            return items;
        }

        // The map tutorial on its own canvas (a finished tutorial destroys its root).
        static void Tutorial(Transform buttons, Transform paramsPanel, MapHudItemsPanel items)
        {
            // The tutorial has its own root and Canvas, apart from the scene canvas, so destroying
            // it leaves the map intact.
            var root = Root("TutorialCanvas").Rect(1080, 1920).gameObject;
            root.Add<Canvas>();
            // Each step below places its rect at its target's world position with the target's
            // sizeDelta, so every target must be a RectTransform, or the cast throws. Step 2 takes
            // its target from the start dialog of DialogManager, which must already exist. A null
            // logic (step 1) gives the step no action.
            var tutorial = Overlay<TutorialMap>(root, "TutorialMap", 1080, 1920, "mapHudItemsPanel", items);

            // A step: its dialog, the rect that lets input through (over target), and the logic that runs it.
            Func<int, string, Transform, Action<TutorialMap>, bool, object> step = (i, textId, target, logic, wait) =>
                Step(tutorial.gameObject, i, textId, target.position, ((RectTransform)target).sizeDelta, logic == null ? null : () => logic(tutorial), "m_waitForEvent", wait, "m_saveStepIndex", i != 2);
            // Step 2 (start the first level) is not saved: the won level moves the tutorial on.
            tutorial.Set("m_tutorialSteps", new[]
            {
                step(0, "ID_TUTORIAL_MAP_PARAMS", paramsPanel, t => t.LookAtParams(), false),
                step(1, "ID_TUTORIAL_MAP_LOCATION", buttons.Find("Location0"), null, true),
                step(2, "ID_TUTORIAL_MAP_START", DialogManager.Instance.GetDialog<DialogM3LevelStart>().transform.Find("Panel/ButtonStart"), t => t.ClickStartLevel(), true),
                step(3, "ID_TUTORIAL_MAP_ENERGY", paramsPanel, t => t.CheckEnergy(), false),
                step(4, "ID_TUTORIAL_MAP_FOOD", items.transform, t => t.ToogleFoodPanel(), true),
                step(5, "ID_TUTORIAL_MAP_NEXT", buttons.Find("Location1"), t => t.GoToSecondLevel(), true),
            });
            // The tutorial canvas is switched on only once all of its steps have been set.
            root.SetActive(true);
        }
    }
}
