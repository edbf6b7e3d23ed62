// Stand-in for the MetroFramework UI library (not served by NuGet): MetroCheckBox and MetroRadioButton, coloured by theme, style or their own colours.
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework.Controls
{
    /// <summary>
    /// Drawn by WinForms' standard CheckBox painting, unlike MetroFramework's control, which draws
    /// its own box and text from Style and Theme.
    /// </summary>
    public class MetroCheckBox : CheckBox
    {
        public MetroColorStyle Style { get; set; }
        public MetroThemeStyle Theme { get; set; }
        public bool UseCustomBackColor { get; set; }
        public bool UseCustomForeColor { get; set; }
        public bool UseStyleColors { get; set; }

        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        public MetroCheckBoxSize FontSize
        {
            get { return MetroCheckBoxFont.Size(Font); }
            set { Font = MetroCheckBoxFont.Create(Font, value); }
        }

        public override Color ForeColor
        {
            get { return UseCustomForeColor ? base.ForeColor : UseStyleColors ? MetroPaint.StyleColor(Style) : MetroPaint.ForeColor(Theme); }
            set { base.ForeColor = value; }
        }

        public override Color BackColor
        {
            get { return UseCustomBackColor ? base.BackColor : MetroPaint.BackColor(Theme); }
            set { base.BackColor = value; }
        }
    }

    /// <summary>
    /// Likewise, the standard RadioButton paints this control, unlike MetroFramework's own drawing.
    /// </summary>
    public class MetroRadioButton : RadioButton
    {
        public MetroColorStyle Style { get; set; }
        public MetroThemeStyle Theme { get; set; }
        public bool UseCustomBackColor { get; set; }
        public bool UseCustomForeColor { get; set; }
        public bool UseStyleColors { get; set; }

        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        public MetroCheckBoxSize FontSize
        {
            get { return MetroCheckBoxFont.Size(Font); }
            set { Font = MetroCheckBoxFont.Create(Font, value); }
        }

        public override Color ForeColor
        {
            get { return UseCustomForeColor ? base.ForeColor : UseStyleColors ? MetroPaint.StyleColor(Style) : MetroPaint.ForeColor(Theme); }
            set { base.ForeColor = value; }
        }

        public override Color BackColor
        {
            get { return UseCustomBackColor ? base.BackColor : MetroPaint.BackColor(Theme); }
            set { base.BackColor = value; }
        }
    }

    internal static class MetroCheckBoxFont
    {
        private static readonly float[] m_fPoints = { 8.25F, 9.75F, 12F };

        public static MetroCheckBoxSize Size(Font font)
        {
            return font.SizeInPoints >= 12F ? MetroCheckBoxSize.Tall : font.SizeInPoints >= 9.75F ? MetroCheckBoxSize.Medium : MetroCheckBoxSize.Small;
        }

        public static Font Create(Font font, MetroCheckBoxSize size)
        {
            return new Font(font.FontFamily, m_fPoints[(int)size], font.Style);
        }
    }
}
