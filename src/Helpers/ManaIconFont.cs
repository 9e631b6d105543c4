/*
 * Maps icon names to single private-use characters of the Mana font, ignoring letter case, so
 * callers can drop the result into text set in that font. The table is built once and read only
 * through getContentForIcon, which gives an empty string for a name that is not in it.
 */
namespace ObdeTra.Helpers
{
    /// <summary>Glyphs of the Mana font (mana.ttf, mana-font 1.18.0) by name, in any case.</summary>
    public static class ManaIconFont
    {
        /// <summary>
        /// With OrdinalIgnoreCase, "W" and "w" find the same entry. The 17 keys are the five colour
        /// letters, the colourless "c", the ten guild names and "planeswalker".
        /// </summary>
        private static readonly Dictionary<string, string> icons = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "planeswalker", "\ue623" },
            { "azorius", "\ue90c" },
            { "boros", "\ue90d" },
            { "dimir", "\ue90e" },
            { "golgari", "\ue90f" },
            { "gruul", "\ue910" },
            { "izzet", "\ue911" },
            { "orzhov", "\ue912" },
            { "rakdos", "\ue913" },
            { "selesnya", "\ue914" },
            { "simic", "\ue915" },
            { "w", "\ue600" },
            { "u", "\ue601" },
            { "b", "\ue602" },
            { "r", "\ue603" },
            { "g", "\ue604" },
            { "c", "\ue904" },
        };

        /// <summary>An unknown name has no glyph.</summary>
        public static string getContentForIcon(string name) => icons.GetValueOrDefault(name, "");
    }
}
