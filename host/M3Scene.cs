// The match-3 level scenes' content ("matchthemup", and a scene of its own for each level that teaches something): the board, the
// items' prefabs and tree, the HUD, the bonus wheel and the tutorials.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using static Host.Ui;
using Branch = MatchItemParams.MatchBranches;
using Id = MatchThemUpCommon.MatchPrefabs;

namespace Host
{
    public static class M3Scene
    {
        // The board: a hex grid of Columns x Rows cells; the listed cells have no ground (a mat can be laid there).
        public const int Columns = 5, Rows = 4;
        static readonly int[,] s_holes = { { 4, 0 }, { 4, 3 }, { 0, 3 } };

        // The next items: a fixed opening, then it repeats.
        static readonly Id[] s_sequence = { Id.Base, Id.Food1, Id.Food1, Id.Food0, Id.Food0, Id.Food0, Id.Base, Id.Base, Id.Ammunition0, Id.Universal, Id.Money0, Id.Fuel0 };

        // Energy each bonus costs, by M3BonusType.BonusType (Bomb, Clock, CrowBar, Mat, Retort, Telekinesis).
        static readonly float[] s_bonusPrices = { 350, 100, 50, 50, 300, 150 };

        // The level scenes (M3Level.levelName): every level plays the same board; a level that teaches something holds its tutorials.
        public const string Level = "matchthemup", TutorialLevel = "matchthemup_tutorial", MatLevel = "matchthemup_mat",
            TelekinesisLevel = "matchthemup_telekinesis", RetortLevel = "matchthemup_retort", BombLevel = "matchthemup_bomb";

        // Where a tutorial lets input through: one cell, a bonus on the wheel, and the play area (the board, the next item and the
        // pocket).
        static readonly Vector2 Cell = new Vector2(0.75f, 0.75f), Bonus = Vector2.one, PlayAreaSize = new Vector2(8, 8);
        static readonly Vector3 PlayArea = new Vector3(0.25f, 0.25f, 0);

        public static void Register()
        {
            Engine.RegisterScene(Level, () => Build(null));
            // The tutorial level teaches placing and collecting items, and the crowbar: "go on" lets nothing through, placing
            // lets one cell through, collecting the play area.
            Engine.RegisterScene(TutorialLevel, () => Build(board =>
            {
                SceneTutorial<TutorialM3>("TutorialM3", false, "ID_TUTORIAL_M3_HELLO", Vector3.zero, Vector2.zero, null, null,
                    "ID_TUTORIAL_M3_PLACE", board.Find("Tile_1_1").position, Cell, SimpleEvents.Tutorial1, null,
                    "ID_TUTORIAL_M3_COLLECT", PlayArea, PlayAreaSize, SimpleEvents.Tutorial2, null);
                BonusTutorial<TutorialM3BonusCrowbar>("ID_TUTORIAL_M3_CROWBAR");
            }));
            Engine.RegisterScene(MatLevel, () => Build(board => BonusTutorial<TutorialM3BonusMat>("ID_TUTORIAL_M3_MAT")));
            Engine.RegisterScene(TelekinesisLevel, () => Build(board => BonusTutorial<TutorialM3BonusTelekinesis>("ID_TUTORIAL_M3_TELEKINESIS")));
            Engine.RegisterScene(RetortLevel, () => Build(board => BonusTutorial<TutorialM3BonusRetort>("ID_TUTORIAL_M3_RETORT")));
            Engine.RegisterScene(BombLevel, () => Build(board => BonusTutorial<TutorialM3BonusBomb>("ID_TUTORIAL_M3_BOMB")));
        }

        static GameObject Sprite(string name, Transform parent, float x = 0, float y = 0, float z = 0, bool collider = false)
        {
            var go = Go(name, parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            go.Add<SpriteRenderer>("sprite", Art(name.ToLowerInvariant()));
            if (collider)
            {
                go.Add<BoxCollider2D>();
            }
            return go;
        }

        // An InputHandler whose events send the given simple events: (InputEvent, SimpleEvents) pairs.
        static InputHandler Handler(GameObject go, params object[] events)
        {
            var h = go.Add<InputHandler>();
            for (int i = 0; i + 1 < events.Length; i += 2)
            {
                h.m_handlers.Add(New<InputHandler.EventHandler>("m_event", events[i], "m_sendEvent", true, "m_simpleEvent", events[i + 1]));
            }
            return h;
        }

        static GameObject Ground(string name, string tag)
        {
            return Boot.Prefab(name, go =>
            {
                go.AddComponent<SpriteRenderer>().sprite = Art(name.ToLowerInvariant());
                go.Add<BoxCollider2D>();
                go.Add<Tile>();
                go.tag = tag;
                if (tag == "Ground")
                {
                    Handler(go, InputHandler.InputEvent.DragDrop, SimpleEvents.M3AcceptDragNDrop);
                }
            });
        }

        // Item prefabs by MatchPrefabs: three levels a branch (the third is collected), each with its HUD icon.
        static GameObject[] Items()
        {
            var clip = Dialogs.Clip("item");
            return Enum.GetValues(typeof(Id)).Cast<Id>().Select(id =>
            {
                var name = id.ToString();
                var branch = Enum.GetNames(typeof(Branch)).FirstOrDefault(b => name.StartsWith(b));
                int level = char.IsDigit(name[name.Length - 1]) ? name[name.Length - 1] - '0' : 0;
                if (branch == null || level > 2)
                {
                    return null;
                }
                var type = id == Id.Base ? MatchItemParams.ItemTypes.Basic : id == Id.Universal ? MatchItemParams.ItemTypes.Universal : MatchItemParams.ItemTypes.Default;
                return Boot.Prefab("M3Item" + name, go =>
                {
                    var icon = Boot.Prefab("M3Icon" + name, i =>
                    {
                        i.AddComponent<SpriteRenderer>().sprite = Art("item_" + name.ToLowerInvariant());
                        i.Add<BoxCollider2D>();
                        Handler(i);
                    });
                    go.AddComponent<SpriteRenderer>().sprite = Art("item_" + name.ToLowerInvariant());
                    go.Add<BoxCollider2D>();
                    go.Add<Tile>();
                    go.tag = "M3Item";
                    go.Add<MatchItemParams>("icon", icon, "itemType", type, "itemId", new MatchItemParams.MatchItemID((Branch)Enum.Parse(typeof(Branch), branch), level),
                        "m_placeClips", new[] { clip }, "m_takeClips", new[] { clip });
                    Handler(go, InputHandler.InputEvent.DragDrop, SimpleEvents.M3AcceptDragNDrop);
                });
            }).ToArray();
        }

        // A level's items tree (M3Level.settings): the kinds that come next, with their chances (drawn at random, or the fixed
        // sequence); a merge of base items gives food; a branch node holds its levels.
        public static GameObject Tree(bool random = false)
        {
            return Boot.Prefab(random ? "M3TreeRandom" : "M3Tree", go =>
            {
                go.Add<M3ResourcesSettings>("ressourceTypes", new[] { Branch.Food, Branch.Ammunition, Branch.Money, Branch.Fuel });
                if (!random)
                {
                    var data = typeof(MatchSequenceParams).GetNestedType("ObjectData", System.Reflection.BindingFlags.NonPublic);
                    go.Add<MatchSequenceParams>("m_objects", s_sequence.Select(id => New(data, "m_matchPrefabId", id)).ToArray());
                }
                Func<GameObject, string, Id, float, float, GameObject> node = (parent, name, id, next, conversion) =>
                    Go(name, parent, false).Add<MatchProbabilityParams>("elementPrefabId", id, "nextTurnProbability", next, "conversionProbability", conversion).gameObject;
                node(go, "Base", Id.Base, 50, 0);
                node(go, "Universal", Id.Universal, 5, 0);
                foreach (var b in new[] { "Food", "Ammunition", "Money", "Fuel" })
                {
                    var n = node(go, b, (Id)Enum.Parse(typeof(Id), b + "0"), 10, b == "Food" ? 1 : 0);
                    for (int level = 0; level < 3; level++)
                    {
                        node(n, b + "_" + level, (Id)Enum.Parse(typeof(Id), b + level), level == 0 ? 1 : 0, 0);
                    }
                }
            });
        }

        // A random level's spawn tree (M3Level.randomSpawnSettings): one item put on the board at random each turn.
        public static GameObject Spawns()
        {
            return Boot.Prefab("M3Spawns", go =>
            {
                go.Add<M3RandomInsertSettings>("itemsPerStep", 1);
                Go("Base", go, false).Add<MatchProbabilityParams>("elementPrefabId", Id.Base, "nextTurnProbability", 1f, "conversionProbability", 0f);
            });
        }

        // A tutorial's overlay and its steps (dialog text id, click rect position and size, wait for event or
        // click, the tutorial's method that runs the step; bound to the tutorial, so a copy of a prefab calls its own).
        static T Tutorial<T>(GameObject root, string name, params object[] steps) where T : TutorialBase
        {
            var t = Overlay<T>(root, name, 1080, 1920);
            var list = new object[steps.Length / 5];
            for (int i = 0; i < list.Length; i++)
            {
                var logic = (string)steps[5 * i + 4];
                var wait = steps[5 * i + 3];
                list[i] = Step(t.gameObject, i, (string)steps[5 * i], (Vector3)steps[5 * i + 1], (Vector2)steps[5 * i + 2], logic == null ? null : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), t, logic),
                    "m_waitForEvent", wait != null, "m_event", wait ?? SimpleEvents.Tutorial1);
            }
            return t.Set("m_tutorialSteps", list);
        }

        // A bonus tutorial's one step: it points at the bonus on the wheel and waits until the bonus is applied.
        static object[] BonusStep(string textId)
        {
            return new object[] { textId, Vector3.zero, Bonus, SimpleEvents.M3BonusApplied, "ClickBonusStep" };
        }

        // A bonus tutorial, in the scene of the level that introduces the bonus; it lets the play area through too, so the free
        // bonus applies to what the player places.
        static T BonusTutorial<T>(string textId) where T : BaseTutorialM3Bonus
        {
            return SceneTutorial<T>(typeof(T).Name, true, BonusStep(textId));
        }

        // A tutorial on its own canvas (a finished tutorial destroys its root); playArea adds a second rect to its raycast filter, over
        // the play area, that lets input through in every step.
        static T SceneTutorial<T>(string name, bool playArea, params object[] steps) where T : TutorialBase
        {
            var root = Root(name + "Canvas").Rect(1080, 1920).gameObject;
            root.Add<Canvas>();
            var t = Tutorial<T>(root, name, steps);
            if (playArea)
            {
                var rect = Go("PlayAreaRect", t.gameObject).Rect(PlayAreaSize.x, PlayAreaSize.y);
                rect.position = PlayArea;
                rect.gameObject.Add<TutorialRaycastRect>();
            }
            root.SetActive(true);
            return t;
        }

        // A tutorial prefab the level instantiates: its own canvas with one step that waits for a click.
        static GameObject TutorialPrefab<T>(string name, string textId) where T : TutorialBase
        {
            return Boot.Prefab(name, go =>
            {
                go.Rect(1080, 1920);
                go.Add<Canvas>();
                Tutorial<T>(go, "Tutorial", textId, Vector3.zero, Vector2.zero, null, null);
            });
        }

        // A level scene with the tutorials it holds (built by tutorials, if any).
        static void Build(Action<Transform> tutorials)
        {
            var items = Items();
            var canvas = Scenes.Canvas();
            Camera.main.gameObject.Add<InputCamera>();
            // Input is read before the level acts on it in each frame.
            Go("InputManager", (Transform)null, false).Add<InputManager>();
            var root = Root("M3", false);
            // The scene's own items tree, for a level started without level data (the developer menu).
            UnityEngine.Object.Instantiate(Tree(), root.transform).tag = "M3ItemsRoot";

            // The board: the ground, the cells a mat may cover (behind), and the items' map.
            var tile = Ground("M3GroundTile", "Ground");
            var back = Ground("M3BackTile", "Untagged");
            var map = Go("M3Map", root, false);
            map.tag = "M3MapRoot";
            Func<string, float, TileMapBase> tileMap = (name, z) =>
            {
                var m = Go(name, map, false).Add<TileMapHex>("rows", Rows, "columns", Columns, "tilePrefab", tile);
                m.transform.localPosition = new Vector3(0, 0, z);
                return m;
            };
            var ground = tileMap("MapGround", 0);
            var behind = tileMap("MapGroundBack", 1);
            tileMap("MapItems", 0);
            for (int c = 0; c < Columns; c++)
            {
                for (int r = 0; r < Rows; r++)
                {
                    bool hole = Enumerable.Range(0, s_holes.GetLength(0)).Any(i => s_holes[i, 0] == c && s_holes[i, 1] == r);
                    foreach (var m in hole ? new[] { behind } : new[] { behind, ground })
                    {
                        var cell = UnityEngine.Object.Instantiate(m == ground ? tile : back, m.transform);
                        cell.GetComponent<Tile>().Init(c, r, m);
                        m.UpdateTilePosition(cell);
                    }
                }
            }

            // The HUD: next item, pocket, resources with their tasks, energy, timer.
            var gui = Go("M3GUI", root, false);
            gui.tag = "M3GUI";
            var next = Sprite("NextItem", gui.transform, -3, 3);
            // The pocket: a drag's length from the next item, behind the items, so an item dragged onto it is dropped there.
            var pocket = Sprite("Pocket", gui.transform, -3, -3, 1, true);
            Handler(pocket, InputHandler.InputEvent.Press, SimpleEvents.M3ActivatePocket, InputHandler.InputEvent.DragDrop, SimpleEvents.M3DropToPocket);
            var resources = Go("Resources", gui, false);
            for (int i = 0; i < 4; i++)
            {
                var res = Go("Res" + i, resources, false);
                res.transform.localPosition = new Vector3(i * 1.5f, 5, 0);
                res.Add<M3ResTextUpdater>("resourceNumber", i, "textMeshRes", Go("Count", res, false).Add<TextMesh>(),
                    "textMeshTask", Go("Task", res, false).Add<TextMesh>(), "taskInProgressColor", Color.white, "taskAccomplishedColor", Color.green);
                Go("Icon", res, false).Add<ResIconSetter>("resourceNumber", i);
            }
            gui.Add<MatchMenu>("m_resourcesPanel", resources);
            var energy = Go("Energy", gui, false);
            energy.transform.localPosition = new Vector3(-3, -1, 0);
            Go("Value", energy, false).Add<TextMesh>().gameObject.Add<M3EnergyValueUpdater>();
            var bar = Go("Bar", energy, false);
            bar.Add<GUIProgressBar>("mSourceMaterial", new Material(null));
            bar.Add<M3EnergyProgressUpdater>();
            var buy = Sprite("ButtonBuy", energy.transform, 0, 0, 0, true);
            Handler(buy, InputHandler.InputEvent.Click, SimpleEvents.M3BuyEnergyPressed);
            Go("Timer", gui, false).Add<MatchTimer>().gameObject.tag = "M3Timer";
            var hudTimer = Go("HudTimer", gui, false);
            hudTimer.transform.localPosition = new Vector3(3, 5, 0);
            Go("Text", hudTimer, false).Add<TextMesh>().gameObject.Add<M3HudTimerDisplay>();

            // The bonus wheel: a button for each bonus; bonuses used on a cell stay selected after a tap.
            var bonuses = Go("Bonuses", root, false);
            bonuses.transform.localPosition = new Vector3(8, 2, 0);
            var wheel = Go("Wheel", bonuses, false).Add<RotatingElements>("radius", 1.5f);
            var clip = Dialogs.Clip("bonus");
            foreach (M3BonusType.BonusType type in Enum.GetValues(typeof(M3BonusType.BonusType)))
            {
                var b = Sprite(type.ToString(), wheel.transform, 0, 0, 0, true);
                b.Add<M3BonusType>("bonusType", type, "bonusPriceObject", Go("Price", b, false).Add<TextMesh>(), "m_applyClips", new[] { clip });
                var icon = Sprite("M3BonusIcon", b.transform);
                b.Add<BonusButtonActiveState>("stayActiveAfterClick", type != M3BonusType.BonusType.Clock && type != M3BonusType.BonusType.Retort,
                    "pressEvent", SimpleEvents.M3BonusPress, "releaseEvent", SimpleEvents.M3BonusRelease,
                    "dragStartEvent", SimpleEvents.M3BonusWheelDragStart, "dragStopEvent", SimpleEvents.M3BonusWheelDragStop, "m_bonusIcon", icon);
                Handler(b, InputHandler.InputEvent.Press, SimpleEvents.M3BonusPress, InputHandler.InputEvent.Release, SimpleEvents.M3BonusRelease,
                    InputHandler.InputEvent.Click, SimpleEvents.M3BonusClickActivate);
            }
            bonuses.Add<Bonuses>("m_rotatingElements", wheel);

            // Effects play once and go; the looped one stays until the swap.
            Func<string, bool, GameObject> effect = (name, once) => Boot.Prefab(name, go =>
            {
                go.AddComponent<SpriteRenderer>().sprite = Art(name.ToLowerInvariant());
                if (once)
                {
                    go.Add<DestroyAfterAnimation>();
                }
            });
            var collectable = Boot.Prefab("M3Collectable", go => go.Add<CollectableM3ItemEffect>("m_jumpCurve", new AnimationCurve()));
            var clockTutorial = Boot.Prefab("M3TutorialBonusClock", go =>
            {
                go.Rect(1080, 1920);
                go.Add<Canvas>();
                Tutorial<TutorialM3BonusClock>(go, "Tutorial", BonusStep("ID_TUTORIAL_M3_CLOCK"));
            });
            Func<Id, GameObject, object> elementTutorial = (id, prefab) => New<TutorialM3Element.TutorialM3ElementData>("m_prefabId", id, "m_prefab", prefab,
                "m_tutorialM3Element", prefab.GetComponentInChildren<TutorialM3Element>());

            tutorials?.Invoke(ground.transform);
            var tutorial = UnityEngine.Object.FindObjectOfType<TutorialM3>();
            // The buttons sit in the top corners, clear of the board.
            var pause = Btn(canvas.transform, "ButtonPause", null, null);
            pause.gameObject.Rect(160, 80, 400, 900);
            pause.gameObject.tag = "PauseButton";
            var pauseButton = pause.gameObject.Add<M3PauseButton>("m_lifeIcon", Art("life"));
            pause.gameObject.Add<OnClickCall>("target", pauseButton, "method", "OnClick");
            Btn(canvas.transform, "ButtonHelp", gui.GetComponent<MatchMenu>(), "ShowHelp").gameObject.Rect(160, 80, -400, 900);
            MainMenuScene.BackButton(canvas).Rect(160, 80, 0, 900);

            var perItem = new float[6];
            var icons = new GameObject[6];
            foreach (var b in new[] { Branch.Food, Branch.Ammunition, Branch.Money, Branch.Fuel })
            {
                perItem[(int)b] = 5;
                icons[(int)b] = effect("M3Res" + b, false);
            }
            root.Add<MatchThemUp>("itemPrefabs", items, "itemAlternativeSprites", items.Select(i => i == null ? null : i.GetComponent<SpriteRenderer>().sprite).ToArray(),
                "resourcesPerItem", perItem, "resourcesItemIcons", icons, "bonusPrices", s_bonusPrices.ToArray(), "energyBarMaxLevel", 500f,
                "nextItemIcon", next, "pocketItemIcon", pocket, "m_startClips", new[] { Dialogs.Clip("m3_start") }, "m_victoryClip", Dialogs.Clip("victory"),
                "m_defeatClip", Dialogs.Clip("defeat"), "tutorial", tutorial, "m_collectableM3ItemEffectPrefab", collectable,
                "m_tutorialFinalElementPrefab", TutorialPrefab<TutorialM3FinalElement>("M3TutorialFinalElement", "ID_TUTORIAL_M3_FINAL_ELEMENT"),
                "m_tutorialM3ElementsData", new[]
                {
                    elementTutorial(Id.Base, TutorialPrefab<TutorialM3BaseElement>("M3TutorialBaseElement", "ID_TUTORIAL_M3_BASE_ELEMENT")),
                    elementTutorial(Id.Universal, TutorialPrefab<TutorialM3UniversalElement>("M3TutorialUniversalElement", "ID_TUTORIAL_M3_UNIVERSAL_ELEMENT")),
                },
                "m_tutorialM3BonusClockPrefab", clockTutorial, "effectBoom", effect("M3EffectBoom", true), "effectUp", effect("M3EffectUp", true),
                "effectPshhh", effect("M3EffectPshhh", true), "effectTelekinesisLooped", effect("M3EffectTelekinesisLooped", false),
                "effectTelekinesisOnce", effect("M3EffectTelekinesisOnce", true));
            root.SetActive(true);
            canvas.SetActive(true);
        }
    }
}
