// The developer main menu's content, and the test scenes its buttons load that no other scene stands for.
using UnityEngine;
using static Host.Ui;

namespace Host
{
    public static class MainMenuScene
    {
        public static void Build()
        {
            var canvas = Scenes.Canvas();
            var menu = Go("MainMenu", canvas).Rect(1080, 1920).gameObject.Add<MainMenu>();
            Btn(menu.transform, "ButtonMap", menu, "OpenMap", null, "ID_MENU_MAP");
            Btn(menu.transform, "ButtonNewMap", menu, "OpenNewMap", null, "ID_MENU_NEW_MAP");
            Btn(menu.transform, "ButtonMatch3", menu, "OpenMatch3", null, "ID_MENU_MATCH3");
            Btn(menu.transform, "ButtonCombat", menu, "OpenCombat", null, "ID_MENU_COMBAT");
            canvas.SetActive(true);
        }

        // A test scene ("TestDrawing", "Demo", the debug panel's "DemoScene1"): blank but for the way back to the menu.
        public static void TestScene()
        {
            var canvas = Scenes.Canvas();
            BackButton(canvas);
            canvas.SetActive(true);
        }

        // The way back: to the map from a level started at a location, else to the menu.
        public static GameObject BackButton(GameObject canvas)
        {
            var back = Btn(canvas.transform, "ButtonBack", null, null, null, "ID_MENU_BACK").gameObject;
            back.Add<OnClickCall>("target", back.Add<ButtonBackToMenu>(), "method", "BackToMenu");
            return back;
        }
    }
}
