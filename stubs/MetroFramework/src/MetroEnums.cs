// Stand-in for the MetroFramework UI library (not served by NuGet): its style and theme enums and their colours.
using System.Drawing;

namespace MetroFramework
{
    public enum MetroColorStyle { Default, Black, White, Silver, Blue, Green, Lime, Teal, Orange, Brown, Pink, Magenta, Purple, Red, Yellow }

    public enum MetroThemeStyle { Default, Light, Dark }

    public enum MetroCheckBoxSize { Small, Medium, Tall }

    public enum MetroButtonSize { Small, Medium, Tall }

    public enum MetroButtonWeight { Light, Regular, Bold }

    internal static class MetroPaint
    {
        private static readonly int[] m_nStyleColors = { 0x00AEDB, 0x000000, 0xFFFFFF, 0x555555, 0x00AEDB, 0x00B159, 0x8EBC00, 0x00AAAD, 0xF37735, 0xA55100, 0xE771BD, 0xFF0094, 0x7C4199, 0xD11141, 0xFFC425 };

        public static Color StyleColor(MetroColorStyle style)
        {
            return Color.FromArgb(255, Color.FromArgb(m_nStyleColors[(int)style]));
        }

        public static Color ForeColor(MetroThemeStyle theme)
        {
            return theme == MetroThemeStyle.Dark ? Color.FromArgb(204, 204, 204) : Color.FromArgb(17, 17, 17);
        }

        public static Color BackColor(MetroThemeStyle theme)
        {
            return theme == MetroThemeStyle.Dark ? Color.FromArgb(17, 17, 17) : Color.White;
        }
    }
}
