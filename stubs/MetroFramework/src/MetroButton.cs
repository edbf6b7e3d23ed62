// Stand-in for the MetroFramework UI library (not served by NuGet): MetroButton, drawing its default, over or down image by mouse state.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework.Controls
{
    /// <summary>
    /// A Button subclass that records hover and left-button press from mouse events, invalidating
    /// on each change so OnPaint redraws. It draws the down, over or default image in that
    /// priority, or, with no image, a filled, bordered rectangle. It then draws centered text at
    /// 11, 13 or 16 pixels by FontSize.
    /// </summary>
    public class MetroButton : Button
    {
        private bool m_bHover;
        private bool m_bPress;

        public Image BackImageDefault { get; set; }
        public Image BackImageOver { get; set; }
        public Image BackImageDown { get; set; }
        public MetroColorStyle Style { get; set; }
        public MetroThemeStyle Theme { get; set; }
        public bool UseStyleColors { get; set; }
        public MetroButtonSize FontSize { get; set; }
        public MetroButtonWeight FontWeight { get; set; } = MetroButtonWeight.Bold;

        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            m_bHover = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            m_bHover = false;
            m_bPress = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_bPress = e.Button == MouseButtons.Left;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_bPress = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Image img = (m_bPress && BackImageDown != null) ? BackImageDown : (m_bHover && BackImageOver != null) ? BackImageOver : BackImageDefault;
            Color colStyle = MetroPaint.StyleColor(Style);
            Color colFore = UseStyleColors ? colStyle : MetroPaint.ForeColor(Theme);
            OnPaintBackground(e);
            if (img != null)
            {
                e.Graphics.DrawImage(img, ClientRectangle);
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(m_bPress ? colStyle : MetroPaint.BackColor(Theme)))
                using (Pen pen = new Pen(m_bHover ? colStyle : colFore))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
            }
            int nPixel = FontSize == MetroButtonSize.Small ? 11 : FontSize == MetroButtonSize.Medium ? 13 : 16;
            using (Font font = new Font(Font.FontFamily, nPixel, FontWeight == MetroButtonWeight.Bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel))
            {
                TextRenderer.DrawText(e.Graphics, Text, font, ClientRectangle, Enabled ? colFore : SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
