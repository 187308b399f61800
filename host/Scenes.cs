// Scene content: the objects each scene holds, built in C#.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// Builds scene content in code: the shared camera, event system and canvas, and the episode
    /// selection screen.
    /// </summary>
    public static class Scenes
    {
        // What every scene has: a camera that draws the UI layer, an event system and a canvas (built inactive).
        public static GameObject Canvas()
        {
            // The camera and event system are root objects. The cast to Transform picks the
            // overload that takes a parent transform.
            var camera = Go("Main Camera", (Transform)null, false);
            // The "MainCamera" tag is what Camera.main looks up.
            camera.tag = "MainCamera";
            camera.Add<Camera>();
            Go("EventSystem", (Transform)null, false).Add<EventSystem>();
            // The canvas is returned inactive. Every builder here switches it on last, after it
            // has finished wiring.
            var canvas = Root("Canvas").Rect(1080, 1920).gameObject;
            canvas.Add<Canvas>();
            return canvas;
        }

        public static void EpisodeSelection()
        {
            var canvas = Canvas();
            var prefabs = Go("Prefabs", canvas);
            // The episode button template is built under this inactive holder and given to
            // EpisodeSelection as m_episodeButtonPrefab.
            prefabs.SetActive(false);

            var button = Go("EpisodeButton", prefabs).Rect(700, 1100).gameObject;
            button.Add<Image>("sprite", Art("episode_frame"));
            button.Add<Button>();
            Loc(Go("Title", button).transform, "Text");
            Go("Frame", button).Add<RectMask2D>();
            Img(button.transform, "ItemIcon");
            var lockGo = Go("Lock", button);
            lockGo.Add<Image>("sprite", Art("episode_lock"));
            // The lock's Animator maps the trigger "Unlock" to the state "Unlocking".
            lockGo.Add<Animator>().TriggerStates["Unlock"] = "Unlocking";

            var root = Go("EpisodeSelection", canvas).Rect(1080, 1920).gameObject;
            var snap = Go("ScrollSnap", root).Rect(1080, 1200).gameObject;
            var content = Go("Content", snap).Rect(700, 1100);
            content.gameObject.Add<HorizontalLayoutGroup>();
            // The scroll snap and the ScrollRect share one object. Their content is the horizontal
            // layout group, 700 by 1100, the same size as one episode button.
            var scroller = snap.Add<HorizontalScrollSnap>();
            snap.Add<ScrollRect>().content = content;
            var description = Loc(root.transform, "Description").GetComponent<Text>();
            var buttons = Go("Buttons", root).Rect(1080, 200);
            var selection = root.Add<EpisodeSelection>();
            Btn(buttons, "ButtonHelp", selection, "OnHelp");
            Btn(buttons, "ButtonInfo", selection, "OnInfo");
            // The daily bonus button is kept, because it is also passed to EpisodeSelection as
            // m_dailyBonusesButton.
            var daily = Btn(buttons, "ButtonDailyBonus", selection, "OnDailyBonus");
            selection.Set("m_screenScroller", scroller, "m_descriptionText", description, "m_content", content, "m_episodeButtonPrefab", button,
                "m_lockedEpisodeIcon", Art("episode_locked"), "m_buttonsPanel", buttons, "m_lastAvailableEpisodeIndex", 0, "m_dailyBonusesButton", daily);
            canvas.SetActive(true);
        }
    }
}
