// The text quest scene's content: the dialogue panels, the actors who may speak, the answer buttons and the countdown.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// Builds the text quest screen and wires every part of it into one DialogController.
    /// </summary>
    public static class TextQuestScene
    {
        // The actors a quest may name (DialogueActor ids); its settings say which of them take part.
        static readonly string[] s_actors = { "Trader", "Stranger" };

        /// <summary>
        /// A frame is built for each id in s_actors, named by that id, so a quest's settings can
        /// name only actors listed there.
        /// </summary>
        public static void Build()
        {
            var canvas = Scenes.Canvas();
            var root = Go("TextQuest", canvas).Rect(1080, 1920).gameObject;
            Img(root.transform, "Background", "quest_background");

            var actors = Go("Actors", root).Rect(1080, 900).gameObject;
            foreach (var id in s_actors)
            {
                var actor = Img(actors.transform, id, "actor_frame").gameObject;
                // actorName equals the id, so "Trader" here matches the actor id that the map's
                // quest prefab uses.
                actor.Add<DialogueActor>("actorName", id);
                Img(actor.transform, "OpponentAvatar");
                Loc(actor.transform, "Name");
            }
            // One foreground controller sits on the Actors parent, with gray as its background
            // colour and white as its foreground.
            var foreground = actors.Add<UIActorForegroundController>("backgroundColor", Color.gray, "foregroundColor", Color.white);

            // The hero answers from the bottom panel; the dialogue finds the speaker by the name "MainHero".
            var hero = Go("Hero", root).Rect(300, 300).gameObject;
            // The hero is outside the Actors parent, so the foreground controller does not include
            // it.
            hero.Add<DialogueActor>("actorName", "MainHero");
            var heroAvatar = Img(hero.transform, "Avatar");
            var heroName = Loc(hero.transform, "Name");

            var controller = root.Add<DialogController>();
            var top = Panel(root, "TopPanel");
            var bottom = Panel(root, "BottomPanel");
            // Four answer buttons; button i calls SelectOption(i) and starts with the empty text
            // "".
            var options = Enumerable.Range(0, 4).Select(i =>
            {
                var b = Btn(root.transform, "Option" + i, controller, "SelectOption", i, "");
                Img(b.transform, "AnswerImage");
                return b;
            }).ToArray();
            Btn(root.transform, "ButtonNext", controller, "NextSpeech", null, "ID_NEXT");
            Btn(root.transform, "ButtonSkip", controller, "Skip", null, "ID_SKIP");
            Btn(root.transform, "ButtonSettings", controller, "OpenSettings");
            // The block panel starts hidden.
            var block = Img(root.transform, "BlockPanel", "block").gameObject;
            block.SetActive(false);

            // The controller finds each panel's parts by the names that Panel gives: "Up", "Down",
            // and the ScrollRect and text inside Content. GetComponentInChildren(true) also
            // searches inactive children. Five countdown sprites are passed, countdown_0 to
            // countdown_4.
            controller.Set("topTextPanel", top, "topText", top.GetComponentInChildren<TextUtils.TextLocalization>(true), "topTextScrollRect", top.GetComponent<ScrollRect>(),
                "topTextTopIndicator", top.Find("Up"), "topTextBottomIndicator", top.Find("Down"),
                "bottomTextPanel", bottom, "bottomText", bottom.GetComponentInChildren<TextUtils.TextLocalization>(true), "bottomTextScrollRect", bottom.GetComponent<ScrollRect>(),
                "bottomTextTopIndicator", bottom.Find("Up"), "bottomTextBottomIndicator", bottom.Find("Down"),
                "timeoutText", Label(root.transform, "Timeout"), "timeoutImage", Img(root.transform, "TimeoutImage"),
                "countdowSprites", Enumerable.Range(0, 5).Select(i => Art("countdown_" + i)).ToArray(), "optionButtons", options,
                "uiActorsForeControl", new[] { foreground }, "heroName", heroName, "heroAvatar", heroAvatar, "blockPanel", block);
            // The canvas is switched on only after the controller has all of its fields.
            canvas.SetActive(true);
        }

        // A text panel: the text scrolls in a view, with an arrow at either edge while more is there.
        static RectTransform Panel(GameObject parent, string name)
        {
            // The panel and its content are both 1000 by 300, so text that fits in the panel does
            // not scroll.
            var panel = Go(name, parent).Rect(1000, 300);
            panel.gameObject.Add<Image>("sprite", Art("text_panel"));
            var content = Go("Content", panel).Rect(1000, 300);
            Loc(content, "Text");
            var scroll = panel.gameObject.Add<ScrollRect>();
            scroll.content = content;
            // Both arrows watch the same ScrollRect on the vertical axis; only the lower one sets
            // m_isRightButton.
            Img(panel, "Up", "arrow_up").gameObject.Add<ListScrollIndicator>("m_scrollRect", scroll, "m_isVertical", true);
            Img(panel, "Down", "arrow_down").gameObject.Add<ListScrollIndicator>("m_scrollRect", scroll, "m_isVertical", true, "m_isRightButton", true);
            return panel;
        }
    }
}
