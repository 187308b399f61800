// The Combat scene's content: the field with its enemies' parent, the player, CombatManager, the world HUD (panels and
// tappable buttons read by InputManager), the attack panel, the background, the UI messages and the combat tutorial.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    public static class CombatScene
    {
        public static void Build()
        {
            var canvas = Scenes.Canvas();
            var camera = Camera.main.gameObject;
            camera.Add<GUILayer>();
            var root = Root("Combat", false);
            var prefabs = Go("Prefabs", root, false);
            prefabs.SetActive(false);
            var input = Go("Input", root, false);
            input.Add<InputManager>();
            input.Add<TouchManager>();
            camera.Add<InputCamera>();

            // The field: 12 columns of 2 x 1 units from x -6; the player stands left of them at column 0.
            var field = World("Field", root, -6, -3);
            var enemies = Go("Enemies", field, false);
            var far = World("FarLayer", root, 0, 0);
            var back = Go("Back", far, false).Add<BackGeneratorsHolder>("m_generators", new[]
            {
                New<BackGeneratorsHolder.Generator>("m_type", BackGeneratorsHolder.GeneratorsTypes.City, "m_prefab", World("City", prefabs, 0, 0, "back_city")),
            });
            var player = World("Player", root, -7, -2.5f, "player").Add<CombatPlayer>();

            var panel = World("AttackPanel", root, 0, 0, "attack_panel");
            panel.transform.position = new Vector3(0, 0, -5);
            var attack = panel.Add<CombatAttackPanel>("m_text", Text("Hit", panel), "m_critText", Text("Crit", panel));
            // As wide as an enemy and half as tall, so the panel over a head covers no other enemy.
            Tappable(panel, 0.5f, 0.5f, Call(attack, "OnAttackButton"));
            panel.SetActive(false);

            var manager = Go("CombatManager", root, false);
            manager.Add<CombatManager>("m_fieldSize", new Vector2(24, 3), "m_columns", 12, "m_rows", 3, "m_field", field, "m_fieldInitPosition", World("FieldInit", root, -6, -3, null).transform,
                "m_fieldFarLayer", far, "m_enemies", enemies, "m_player", player, "m_enemyAttackPanel", attack, "m_audioSource", manager.Add<AudioSource>(),
                "m_startZombieScream", Dialogs.Clip("zombie_scream"), "m_backGenerators", new[] { back });

            // The level of a start without the map (the developer menu), found by its tag: a zombie, then a soldier, and a doctor.
            var test = Go("CombatSettings", root, false);
            test.tag = "CombatSettings";
            Func<CombatManager.EnemyId, object> column = id => New<CombatSettings.EnemiesColumn>("m_enemiesCounts",
                new[] { New<CombatSettings.EnemiesCount>("m_enemiesPrefab", GameData.Instance.m_enemyPrefabs[(int)id], "count", 1) });
            test.Add<CombatSettings>("m_enemyColumns", new[] { column(CombatManager.EnemyId.Zombie), column(CombatManager.EnemyId.Soldier) },
                "m_extraEnemies", new[] { New<CombatSettings.ExtraEnemies>("m_enemyId", CombatManager.EnemyId.Doctor, "count", 1) });

            Hud(root);
            Messages(canvas);
            MainMenuScene.BackButton(canvas).Rect(160, 80, 0, 900);
            root.SetActive(true);
            canvas.SetActive(true);
            Tutorial();
        }

        // The world HUD: panels along the top, buttons along the bottom, the weapon's range under the field.
        static void Hud(GameObject root)
        {
            var hud = Go("Hud", root, false);
            var pause = World("Pause", hud, -8, 4);
            Tappable(pause, 1, 1, Call(pause.Add<CombatPauseButton>("m_lifeIcon", Art("life")), "OnClick"));

            var health = World("Health", hud, -5, 4);
            health.Add<CombatHealthPanel>("m_healthText", Text("Text", health), "m_healthTextShadow", Text("Shadow", health), "m_barBack", World("Back", health, 0, 0),
                "m_fill", World("Fill", health, 0, 0), "m_particles", Go("Particles", health, false).Add<ParticleSystem>(), "m_healthSign", World("Sign", health, -1, 0),
                "m_healthSignFreezeEffect", World("SignFreeze", health, -1, 0), "m_barBackFreezeEffect", World("BackFreeze", health, 0, 0),
                "m_normalBackColor", Color.white, "m_normalFillColor", Color.red, "m_normalTextColor", Color.white, "m_freezeBackColor", new Color(0, 1, 1),
                "m_freezeFillColor", new Color(0, 0, 1), "m_freezeTextColor", new Color(0, 1, 1), "m_absorbDamageClip", Dialogs.Clip("absorb"));

            var ap = World("ActionPoints", hud, -1, 4);
            ap.Add<CombatActionPanel>("m_text", Text("Text", ap), "m_fill", World("Fill", ap, 0, 0).transform, "m_icon", World("Icon", ap, -1, 0).transform);

            var ammo = World("Ammo", hud, 2, 4);
            var bar = World("Fill", ammo, 0, 0);
            bar.GetComponent<SpriteRenderer>().sprite = UnityEngine.Sprite.Create(new Texture2D(300, 20), new Rect(0, 0, 300, 20), Vector2.zero);
            ammo.Add<CombatAmmoPanel>("m_fill", bar, "m_text", Text("Text", ammo));

            var avatar = World("Avatar", hud, 5, 4);
            avatar.Add<CombatHUDAvatar>("m_eyesAnimator", Go("Eyes", avatar, false).Add<Animator>(), "m_lightAnimator", Go("Light", avatar, false).Add<Animator>());

            var weapon = World("Weapon", hud, 7, 4);
            weapon.Add<Animator>();
            weapon.Add<AudioSource>();
            weapon.Add<CombatWeaponPanel>("m_textApCost", Text("AP", weapon), "m_textWeaponName", Text("Name", weapon), "m_weaponIcon", World("Icon", weapon, 0, 0),
                "m_weaponShot", World("Shot", weapon, 0, 0), "m_weaponChangeClip", Dialogs.Clip("weapon_change"));

            var frames = World("ColumnFrames", hud, 0, -3.5f);
            var numbers = Enumerable.Range(1, 4).Select(i => World("Column" + i, frames, -5 + 2 * i, 0, "number_" + i).transform).ToArray();
            frames.Add<ColumnFramesPanel>("m_weaponRangeMarker", World("RangeMarker", frames, -3, 0), "m_columnNumbers", numbers,
                "m_redNumberSprites", Enumerable.Range(1, 4).Select(i => Art("number_red_" + i)).ToArray());

            var main = World("MainPanel", hud, 0, -4.5f, null);
            main.Add<CombatMainPanel>("m_textPriceMoveLeft", Text("PriceLeft", main), "m_textPriceMoveRight", Text("PriceRight", main));
            Button(hud, "MoveLeft", -7, SimpleEvents.CombatPlayerMoveLeft);
            Button(hud, "PrevWeapon", -4, SimpleEvents.CombatPrevWeapon);
            Button(hud, "NextWeapon", -2, SimpleEvents.CombatNextWeapon);
            Button(hud, "EndTurn", 3, SimpleEvents.CombatEndPlayerTurn);
            Button(hud, "MoveRight", 7, SimpleEvents.CombatPlayerMoveRight);
        }

        // HudMessenger's UI: message prefabs and the Show animations.
        static void Messages(GameObject canvas)
        {
            var prefabs = Go("Prefabs", canvas);
            prefabs.SetActive(false);
            var hud = Go("Messages", canvas);
            Func<string, Animator> anim = name => Go(name, hud).Add<Animator>();
            // Messages fade out (health lost ones rising) and let taps through to the field.
            Func<string, float, Text> message = (name, rise) =>
            {
                var text = Label(prefabs.transform, name).Set("raycastTarget", false);
                text.gameObject.Add<Outline>();
                text.gameObject.Add<MessageFader>("m_velocity", new Vector2(0, rise));
                return text;
            };
            hud.Add<HudMessenger>("m_hudMessagePrefab", message("Message", 0), "m_healthLostMessagePrefab", message("HealthLost", 1),
                "m_headShotAnim", anim("Headshot"), "m_missAnim", anim("Miss"), "m_victoryAnim", anim("Victory"), "m_defeatAnim", anim("Defeat"), "m_infectedAnim", anim("Infected"));
        }

        // The combat tutorial on its own canvas, whose shade covers the whole screen and whose reference resolution is the screen's:
        // aim at a zombie, fire (the attack panel shows at the zombie), end the turn.
        // Only taps inside the step's click rect reach the field; a finished tutorial destroys its root.
        static void Tutorial()
        {
            var root = Root("TutorialCanvas").Rect(1080, 1920).gameObject;
            root.Add<Canvas>();
            root.Add<CanvasScaler>("referenceResolution", new Vector2(1280, 720));
            var tutorial = Overlay<TutorialCombat>(root, "TutorialCombat", 1080, 1920);
            Func<int, string, float, float, float, float, bool, object> step = (i, textId, x, y, w, h, zombie) =>
            {
                var s = Step(tutorial.gameObject, i, textId, Vector3.zero, Vector2.zero, zombie ? tutorial.AdjustRectToZombie : (UnityAction)null, "m_saveStepIndex", i != 0);
                s.m_dialog.gameObject.Rect(6, 2, 0, 2.5f);
                s.m_clickRect.gameObject.Rect(w, h, x, y);
                return s;
            };
            // Step 0 (aim) is not saved: the fire step needs the panel that aiming brings up.
            tutorial.Set("m_tutorialSteps", new[]
            {
                step(0, "ID_TUTORIAL_COMBAT_AIM", 0, 0, 3, 3, true), step(1, "ID_TUTORIAL_COMBAT_FIRE", 0, 0, 3, 3, true),
                step(2, "ID_TUTORIAL_COMBAT_END_TURN", 3, -4.5f, 2, 1.5f, false),
            });
            root.SetActive(true);
        }

        // A world object at a local position with a blank sprite (none when art is null).
        static GameObject World(string name, GameObject parent, float x, float y, string art = "")
        {
            var go = Go(name, parent, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            if (art != null)
            {
                go.Add<SpriteRenderer>("sprite", Art(art == "" ? name.ToLowerInvariant() : art));
            }
            return go;
        }

        static TextMesh Text(string name, GameObject parent)
        {
            return Go(name, parent, false).Add<TextMesh>();
        }

        // A collider and an InputHandler, so InputManager's raycasts pass taps on to the handlers.
        static void Tappable(GameObject go, float w, float h, params InputHandler.EventHandler[] handlers)
        {
            go.Add<BoxCollider2D>("size", new Vector2(w, h));
            go.Add<InputHandler>("m_handlers", handlers);
        }

        static InputHandler.EventHandler Call(MonoBehaviour target, string method)
        {
            var h = New<InputHandler.EventHandler>("m_event", InputHandler.InputEvent.Click);
            h.m_call.SetCall(target, method);
            return h;
        }

        static void Button(GameObject hud, string name, float x, SimpleEvents e)
        {
            Tappable(World(name, hud, x, -4.5f), 1.5f, 1, New<InputHandler.EventHandler>("m_event", InputHandler.InputEvent.Click, "m_sendEvent", true, "m_simpleEvent", e));
        }
    }
}
