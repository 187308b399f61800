/*
 * Groups fixed string constants by use: language codes, a layer name, sorting layer names and a
 * text ID key.
 */
namespace Assets.Scripts.Utils
{
    /// <summary>
    /// As const fields, these values are copied into other assemblies at compile time, so those
    /// need rebuilding after a change.
    /// </summary>
    public static class Constants
    {
        public static class LanguageCodes
        {
            public const string c_ru = "ru";
            public const string c_en = "en";
        }

        public static class Layers
        {
            public const string c_hud = "HUD";
        }

        public static class SortingLayers
        {
            public const string c_m3TopItem = "M3TopItem";
            public const string c_m3FinalItem = "M3FinalItem";
            public const string c_ui = "UI";
        }

        public static class TextIDs
        {
            public const string c_firstTimeFreeUse = "ID_FIRST_TIME_FREE_USE";
        }
    }
}
