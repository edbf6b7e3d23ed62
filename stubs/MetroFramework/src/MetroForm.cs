// Stand-in for the MetroFramework UI library (not served by NuGet): MetroForm, a borderless form painting its own background and header.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MetroFramework.Forms
{
    public enum MetroFormShadowType { None, Flat, DropShadow, SystemShadow, AeroShadow }

    public class MetroForm : Form
    {
        private Point m_ptDrag;

        public MetroColorStyle Style { get; set; }
        public MetroThemeStyle Theme { get; set; }
        public MetroFormShadowType ShadowType { get; set; }
        public bool DisplayHeader { get; set; } = true;
        public bool GradientBackground { get; set; }
        public Color GradientFirst { get; set; } = Color.White;
        public Color GradientSecond { get; set; } = Color.Silver;
        // Inverts the library's BackImage in the dark theme; these forms set no BackImage.
        public bool ApplyImageInvert { get; set; }

        /// <summary>
        /// No minimise, maximise or close buttons and no resizing by the edges are added here,
        /// unlike MetroFramework's MetroForm, which draws its own control box.
        /// </summary>
        public MetroForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Padding = new Padding(20, 60, 20, 20);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (GradientBackground)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, Math.Max(Width, 1), Math.Max(Height, 1)), GradientFirst, GradientSecond, LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
            else
            {
                e.Graphics.Clear(MetroPaint.BackColor(Theme));
            }
            if (BackgroundImage != null)
            {
                e.Graphics.DrawImage(BackgroundImage, 0, 0, BackgroundImage.Width, BackgroundImage.Height);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DisplayHeader)
            {
                using (SolidBrush brush = new SolidBrush(MetroPaint.StyleColor(Style)))
                using (Font font = new Font(Font.FontFamily, 18, FontStyle.Regular, GraphicsUnit.Pixel))
                {
                    e.Graphics.FillRectangle(brush, 0, 0, Width, 5);
                    TextRenderer.DrawText(e.Graphics, Text, font, new Point(20, 20), MetroPaint.ForeColor(Theme));
                }
            }
            // Every shadow type other than None gives only a one-pixel gray outline here, where
            // MetroFramework draws real shadows.
            if (ShadowType != MetroFormShadowType.None)
            {
                e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
            }
        }

        // Borderless, so the form is moved by dragging its body.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_ptDrag = e.Location;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && WindowState == FormWindowState.Normal)
            {
                Location = new Point(Left + e.X - m_ptDrag.X, Top + e.Y - m_ptDrag.Y);
            }
            base.OnMouseMove(e);
        }
    }
}
