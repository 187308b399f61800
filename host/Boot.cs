// The boot scene's content: the persistent managers with their Inspector data, in an order their Awake calls allow.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Achievements;
using Assets.Scripts.Advertising;
using Assets.Scripts.Advertising.AdvertisingProviders;
using Assets.Scripts.Analytics;
using TextUtils;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// Boot builds every persistent manager from Run. The item prefab table is built first and kept
    /// in ItemPrefabs, then passed to the GameData and Inventory content. Every prefab made through
    /// Prefab ends up as a child of the Prefabs holder.
    /// </summary>
    public static class Boot
    {
        // The episode's locations, in the map's sibling order; location i opens when location i-1 has one level done.
        public static readonly string[] Locations = { "ID_E1_LOC_01", "ID_E1_LOC_02", "ID_E1_LOC_03", "ID_E1_LOC_04", "ID_E1_LOC_05" };

        /// <summary>
        /// Cached holder behind Prefabs; it stays null until Prefabs is first read.
        /// </summary>
        static Transform s_prefabs;

        /// <summary>
        /// Run sets this before any manager is built. Dialogs.DailyBonus looks items up here by id
        /// string, so it depends on DialogManager being built after this assignment, as Run does.
        /// </summary>
        public static Dictionary<string, InventoryItemBase> ItemPrefabs { get; private set; }

        // Prefabs: prefab assets; Instantiate makes live copies of them.
        public static Transform Prefabs
        {
            get
            {
                // Unity's overloaded == also treats a destroyed object as null, so a destroyed
                // holder is made again on the next read.
                if (s_prefabs == null)
                {
                    var go = Go("Prefabs");
                    Engine.MakeAsset(go);
                    s_prefabs = go.transform;
                }
                return s_prefabs;
            }
        }

        /// <summary>
        /// Unlike the overload below, this does not look for an existing child of Prefabs with the
        /// same name.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            return Go(name, Prefabs);
        }

        // A prefab made once: the one so named, else a new one that fill sets up (a level scene keeps references to them after the map is gone).
        public static GameObject Prefab(string name, Action<GameObject> fill)
        {
            // Transform.Find with a plain name looks only at direct children of Prefabs. A second
            // call with the same name returns the first object and never runs fill.
            var t = Prefabs.Find(name);
            if (t != null)
            {
                return t.gameObject;
            }
            var go = Prefab(name);
            fill(go);
            return go;
        }

        /// <summary>
        /// The order matters. Items are built before GameData and Inventory, whose content uses
        /// them. GameData comes before DialogManager because Dialogs.Build reads GameData.Instance
        /// and Boot.ItemPrefabs.
        /// </summary>
        public static void Run()
        {
            UpdateScriptsExecutor.Run();

            // Stored both in the property and in a local; the content lambdas below capture the
            // local.
            var items = ItemPrefabs = Items();

            Manager<GameManager>("GameManager", go => go.Add<TextTokenManager>("globalInstance", true));
            Manager<GameData>("GameData", go => GameDataContent(go, items));
            // A single CharacterParams entry: every maximum is 100, and the player starts with 20
            // ammo and 50 coins.
            Manager<GamePlayer>("GamePlayer", go => go.GetComponent<GamePlayer>().Set("m_characterParams", new[]
                { New<CharacterParams>("MaxFullness", 100, "MaxEnergy", 100, "MaxHealth", 100, "InitialAmmo", 20, "InitialCoins", 50) }));
            Manager<GameProgress>("GameProgress", go => go.GetComponent<GameProgress>().Set("m_unlockRules", UnlockRules()));
            // Inventory is given every item prefab as its full list, and a starting stock of
            // exactly one Knife.
            Manager<Inventory>("Inventory", go => go.GetComponent<Inventory>().Set("m_allItems", items.Values.ToArray(),
                "m_items", new List<Inventory.Record> { new Inventory.Record { item = items["Knife"], count = 1 } }));
            Manager<AudioManager>("AudioManager", go => go.GetComponent<AudioManager>().Set(
                "m_masterMixer", new AudioMixer { name = "MasterMixer" }, "m_sfxAudioSource", go.Add<AudioSource>()));
            // Each analytics provider gets its own child object under the manager, and that
            // provider component is stored in the matching field.
            Manager<AnalyticsManager>("AnalyticsManager", go => go.GetComponent<AnalyticsManager>().Set(
                "m_mobileAppTracking", Go("MobileAppTracking", go).Add<MobileAppTrackingProvider>(),
                "m_herocraft", Go("Herocraft", go).Add<HerocraftProvider>(),
                "m_gameAnalytics", Go("GameAnalytics", go).Add<GameAnalyticsProvider>()));
            Manager<AdvertisingManager>("AdvertisingManager", go => go.Add<FyberProvider>());
            // Null content skips the content step, so the manager only gets its component and is
            // then activated.
            Manager<PaymentManager>("PaymentManager", null);
            Manager<AchievementsManager>("AchievementsManager", null);
            Manager<DialogManager>("DialogManager", Dialogs.Build);
        }

        // A root object with the manager and its data, woken once everything on it is set.
        static void Manager<T>(string name, Action<GameObject> content) where T : Component
        {
            var go = Root(name);
            go.Add<T>();
            if (content != null)
            {
                content(go);
            }
            // Activation comes last, so the manager's Awake runs only after content has filled its
            // fields.
            go.SetActive(true);
        }

        static InventoryItemId Id(string name)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is no
            // InventoryItemId member, so each id string below must match a member exactly.
            return (InventoryItemId)Enum.Parse(typeof(InventoryItemId), name);
        }

        // One item prefab for every InventoryItemId the jobs use.
        static Dictionary<string, InventoryItemBase> Items()
        {
            var items = new Dictionary<string, InventoryItemBase>();
            // Makes the prefab and adds the component returned by add. Then sets the id, group,
            // auto-consume flag and icon, plus text ids built from the upper-cased id: "Knife"
            // gives ID_ITEM_KNIFE and ID_ITEM_KNIFE_DESC. A repeated id would replace the
            // dictionary entry but leave two prefabs.
            Action<string, string, bool, Func<GameObject, InventoryItemBase>> item = (id, group, auto, add) =>
            {
                var go = Prefab(id);
                var it = add(go).Set("m_id", Id(id), "m_group", Enum.Parse(typeof(InventoryItemGroup), group), "m_autoConsume", auto,
                    "m_icon", Art("item_" + id), "m_nameId", "ID_ITEM_" + id.ToUpperInvariant(), "m_descriptionId", "ID_ITEM_" + id.ToUpperInvariant() + "_DESC");
                items[id] = it;
            };
            // Returns a component factory: food(30, 10, 0) for Spam gives 30 food, 10 energy and
            // no health.
            Func<int, int, int, Func<GameObject, InventoryItemBase>> food = (f, e, h) => go => go.Add<FoodItem>("m_food", f, "m_energy", e, "m_health", h);
            item("Coins", "Premium", true, go => go.Add<CoinsItem>("m_count", 1));
            item("Ammo", "Ammo", true, go => go.Add<AmmoItem>("m_count", 1));
            item("Spam", "Food", false, food(30, 10, 0));
            // The returned item is the WeaponItem. The CombatWeapon holding the combat stats and a
            // Muzzle child sit on the same object.
            Func<float, float, float, int, int, int, Func<GameObject, InventoryItemBase>> weapon = (dmg, hit, crit, ammo, ap, range) => go =>
            {
                var w = go.Add<WeaponItem>();
                go.Add<CombatWeapon>("Damage", dmg, "HitProbability", hit, "CritHit", crit, "ShotAmmoCost", ammo, "ActionPoints", ap, "Range", range);
                Go("Muzzle", go);
                return w;
            };
            // Knife: 15 damage, 0.9 hit chance, 0.1 crit, no ammo per shot, 2 action points, range
            // 1. The pistol below costs 1 ammo and 3 action points per shot and reaches range 3.
            item("Knife", "Weapon", false, weapon(15, 0.9f, 0.1f, 0, 2, 1));
            item("WeaponPistol", "Weapon", false, weapon(20, 0.7f, 0.1f, 1, 3, 3));
            return items;
        }

        static void GameDataContent(GameObject go, Dictionary<string, InventoryItemBase> items)
        {
            // An id that is not in items throws KeyNotFoundException here, at build time.
            Func<string, int, GiftItem> gift = (id, n) => new GiftItem(items[id], n);
            var packs = Go("Packs", go);
            packs.SetActive(false);
            var staticGifts = new[]
            {
                Go("GiftFood", packs).Add<GiftItemsList>("m_items", new[] { gift("Spam", 5) }, "m_productId", "gift_food", "m_basePricePremium", 30),
                Go("GiftAmmo", packs).Add<GiftItemsList>("m_items", new[] { gift("Ammo", 20), gift("Knife", 1) }, "m_productId", "gift_ammo", "m_basePricePremium", 60),
            };
            // A random gift's reel stops on the first entry of the drawn item, so each entry has its own item.
            var randomGifts = new[]
            {
                Go("RandomGiftSmall", packs).Add<GiftRandomItemsList>("m_productId", "random_gift_small", "m_price", 10, "m_pricePremium", 10,
                    "m_lootList", Loot(packs, "LootSmall", items, "Coins", 10, 20, "Spam", 1, 2, "Ammo", 5, 10, "Knife", 1, 1, "WeaponPistol", 1, 1)),
                Go("RandomGiftBig", packs).Add<GiftRandomItemsList>("m_productId", "random_gift_big", "m_price", 40, "m_pricePremium", 40,
                    "m_lootList", Loot(packs, "LootBig", items, "Coins", 30, 60, "Spam", 3, 5, "Knife", 1, 0, "Ammo", 20, 30, "WeaponPistol", 1, 1)),
            };
            // One prefab for each EnemyId value from 0 up to Count, placed at the enum's int
            // value. CombatScene relies on this when it reads m_enemyPrefabs[(int)id].
            var enemies = Enumerable.Range(0, (int)CombatManager.EnemyId.Count).Select(i => Enemy((CombatManager.EnemyId)i)).ToArray();
            // The map scene path is built from Game.MapSceneName, wrapped as "Assets/Scenes/" +
            // name + ".unity".
            var episode = Go("Episode1", go).Add<EpisodeParams>("m_nameTextId", "ID_EPISODE_1", "m_shortDescriptionTextId", "ID_EPISODE_1_DESC",
                "m_selectionSprite", Art("episode_1"), "m_mapSceneName", "Assets/Scenes/" + Game.MapSceneName + ".unity");
            go.GetComponent<GameData>().Set("m_enemyPrefabs", enemies, "m_staticGifts", staticGifts, "m_randomGifts", randomGifts,
                "m_coinsPackSettings", new[]
                {
                    New<CoinsPack>("PackId", "coins_small", "CoinsCount", 100),
                    New<CoinsPack>("PackId", "coins_big", "CoinsCount", 500),
                },
                "m_episodes", new[] { episode });
        }

        // A loot table: triples of item id, count from, count to; equal weights.
        public static LootList Loot(GameObject parent, string name, Dictionary<string, InventoryItemBase> items, params object[] loot)
        {
            var go = Go(name, parent);
            var list = new List<LootList.ProbableLootItem>();
            // Reads loot in triples and ignores an incomplete tail. The 15 values of LootSmall
            // give five items, at i = 0, 3, 6, 9 and 12.
            for (int i = 0; i + 2 < loot.Length; i += 3)
            {
                // Each LootItem sits on a child named by its item id. Convert.ToSingle accepts int
                // or float counts alike.
                var li = Go((string)loot[i], go).Add<LootItem>("m_item", items[(string)loot[i]], "m_countFrom", Convert.ToSingle(loot[i + 1]), "m_countTo", Convert.ToSingle(loot[i + 2]));
                // Every entry gets weight 10, so with five entries each has a one-in-five share.
                list.Add(new LootList.ProbableLootItem { weight = 10, loot = li });
            }
            // One list with probability 1, so every draw comes from this list.
            return go.Add<LootList>("m_lootItems", new LootList.ProbableLootItemList { lootItems = list.ToArray() }, "m_probabilities", new[] { 1f });
        }

        static GameObject Enemy(CombatManager.EnemyId id)
        {
            // The name comes from the enum member's ToString, for example "Enemy" followed by the
            // member name.
            var go = Prefab("Enemy" + id);
            go.transform.localScale = Vector3.one;
            go.Add<SpriteRenderer>();
            // Enemies sharing a cell stand 0.5 apart: each one's box is that wide, so a tap picks the one tapped.
            go.Add<BoxCollider2D>("size", new Vector2(0.5f, 1));
            var animator = go.Add<Animator>();
            var health = Go("HealthText", go, false).Add<TextMesh>();
            // The attack panel shows at the head, over the upper half of the body.
            var head = Go("Head", go, false).transform;
            head.localPosition = new Vector3(0, 0.25f, 0);
            // n scales the stats. Enemy 0 has 30 health, 5 damage, range 1 and a kill score of 10.
            // Enemy 2 has 70 health, 11 damage, range 3 and a kill score of 30.
            int n = (int)id;
            go.Add<AudioSource>();
            // A struck enemy plays a sound; a click aims (or fires), a long press fires.
            var enemy = go.Add<CombatEnemy>("m_icon", Art("enemy_" + id), "m_enemyId", id, "m_maxHealth", 30f + 20 * n, "m_health", 30f + 20 * n, "m_damage", 5 + 3 * n,
                "m_shootRange", n == 0 ? 1 : 3, "m_killScore", 10 * (n + 1), "m_animator", animator, "m_healthText", health, "m_headUIPosition", head,
                "m_audioStruck", go.Add<SimpleAudioPlay>());
            Func<string, InputHandler.InputEvent, InputHandler.EventHandler> handler = (method, e) =>
            {
                var h = New<InputHandler.EventHandler>("m_event", e);
                // Bound to the enemy itself, so Instantiate points the copy's call at the copy.
                h.m_callMethod.AddPersistentListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), enemy, typeof(Boot).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)));
                return h;
            };
            // A click calls Aim and a long press calls Fire.
            go.Add<InputHandler>("m_handlers", new[] { handler("Aim", InputHandler.InputEvent.Click), handler("Fire", InputHandler.InputEvent.LongPress) });
            return go;
        }

        /// <summary>
        /// Must stay a non-public static method taking one CombatEnemy, because the reflection
        /// lookup in Enemy binds the enemy as that argument. Passes false to HandleInput.
        /// </summary>
        static void Aim(CombatEnemy enemy)
        {
            enemy.HandleInput(false);
        }

        /// <summary>
        /// Same shape as Aim for the same reason; passes true to HandleInput.
        /// </summary>
        static void Fire(CombatEnemy enemy)
        {
            enemy.HandleInput(true);
        }

        static UnlockRule[] UnlockRules()
        {
            // Range(1, 4) over five locations makes rules for locations 1 to 4. Each one triggers
            // on the previous location at level 0 and opens the next. Prepend puts a rule with no
            // triggers that opens Locations[0] first, so there are five rules in all.
            return Enumerable.Range(1, Locations.Length - 1).Select(i => new UnlockRule
            {
                episodeIndex = 0,
                m_triggers = new[] { new UnlockRuleTrigger { m_location = Locations[i - 1], m_level = 0, m_funcParams = new string[0] } },
                m_actions = new[] { new UnlockRuleAction { m_location = Locations[i], m_state = MapLocation.State.Open } },
            }).Prepend(new UnlockRule { m_triggers = new UnlockRuleTrigger[0], m_actions = new[] { new UnlockRuleAction { m_location = Locations[0], m_state = MapLocation.State.Open } } }).ToArray();
        }
    }
}
