using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace UpdaterClient
{
    public class LanguageDropDownButton : Control
    {
        public LanguageDropDownButton()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.BackColor = Color.FromArgb(30, 35, 38);
            this.ForeColor = Color.WhiteSmoke;
            this.Cursor = Cursors.Hand;
            this.Font = new Font("Gulim", 8.25f, FontStyle.Bold);
        }

        public string LanguageCode { get; set; }
        public Image FlagImage { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            using (Brush back = new SolidBrush(this.BackColor))
                graphics.FillRectangle(back, this.ClientRectangle);
            using (Pen border = new Pen(Color.FromArgb(70, 78, 82)))
                graphics.DrawRectangle(border, 0, 0, this.Width - 1, this.Height - 1);

            int x = 4;
            if (FlagImage != null)
            {
                graphics.DrawImage(FlagImage, x, (this.Height - FlagImage.Height) / 2, FlagImage.Width, FlagImage.Height);
                x += FlagImage.Width + 5;
            }
            Rectangle textBounds = new Rectangle(x, 0, this.Width - x - 14, this.Height);
            TextRenderer.DrawText(graphics, LanguageCode, this.Font, textBounds, this.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);

            int arrowX = this.Width - 12;
            int arrowY = this.Height / 2 - 1;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Brush arrow = new SolidBrush(this.ForeColor))
            {
                graphics.FillPolygon(arrow, new Point[]
                {
                    new Point(arrowX, arrowY), new Point(arrowX + 7, arrowY), new Point(arrowX + 3, arrowY + 4)
                });
            }
        }
    }
}
