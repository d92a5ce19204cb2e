using System.Drawing;
using System.Windows.Forms;

namespace UpdaterClient
{
    public class LanguageMenuRenderer : ToolStripProfessionalRenderer
    {
        private static readonly Color MenuBackColor = Color.FromArgb(30, 35, 38);
        private static readonly Color HoverBackColor = Color.FromArgb(58, 66, 70);
        private static readonly Color CurrentBackColor = Color.FromArgb(44, 50, 54);
        private static readonly Color CurrentMarkColor = Color.FromArgb(214, 168, 74);
        private static readonly Color BorderColor = Color.FromArgb(70, 78, 82);

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            using (Brush brush = new SolidBrush(MenuBackColor))
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
        }

        protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
        {
            OnRenderToolStripBackground(e);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            using (Pen pen = new Pen(BorderColor))
                e.Graphics.DrawRectangle(pen, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            LanguageMenuItem item = e.Item as LanguageMenuItem;
            bool isCurrent = item != null && item.IsCurrent;
            Rectangle bounds = new Rectangle(Point.Empty, e.Item.Size);
            Color backColor = e.Item.Selected ? HoverBackColor : isCurrent ? CurrentBackColor : MenuBackColor;
            using (Brush brush = new SolidBrush(backColor))
                e.Graphics.FillRectangle(brush, bounds);
            if (isCurrent)
            {
                using (Brush mark = new SolidBrush(CurrentMarkColor))
                    e.Graphics.FillRectangle(mark, 0, 0, 3, bounds.Height);
            }
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            LanguageMenuItem item = e.Item as LanguageMenuItem;
            e.TextColor = item != null && item.IsCurrent ? CurrentMarkColor : Color.WhiteSmoke;
            base.OnRenderItemText(e);
        }
    }
}
