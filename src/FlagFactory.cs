using System.Drawing;
using System.Drawing.Drawing2D;

namespace UpdaterClient
{
    public static class FlagFactory
    {
        private const int FlagWidth = 24;
        private const int FlagHeight = 14;

        public static Image Create(string code)
        {
            Bitmap flag = new Bitmap(FlagWidth, FlagHeight);
            using (Graphics graphics = Graphics.FromImage(flag))
            {
                switch (code)
                {
                    case "en":
                        graphics.Clear(Color.FromArgb(1, 33, 105));
                        using (Pen white = new Pen(Color.White, 4f))
                        using (Pen red = new Pen(Color.FromArgb(200, 16, 46), 2f))
                        {
                            graphics.DrawLine(white, 0, 0, FlagWidth, FlagHeight);
                            graphics.DrawLine(white, 0, FlagHeight, FlagWidth, 0);
                            graphics.DrawLine(red, 0, 0, FlagWidth, FlagHeight);
                            graphics.DrawLine(red, 0, FlagHeight, FlagWidth, 0);
                        }
                        graphics.FillRectangle(Brushes.White, 0, 5, FlagWidth, 4);
                        graphics.FillRectangle(Brushes.White, 10, 0, 4, FlagHeight);
                        using (Brush red = new SolidBrush(Color.FromArgb(200, 16, 46)))
                        {
                            graphics.FillRectangle(red, 0, 6, FlagWidth, 2);
                            graphics.FillRectangle(red, 11, 0, 2, FlagHeight);
                        }
                        break;
                    case "es":
                        DrawStripes(graphics, Color.FromArgb(170, 21, 27), Color.FromArgb(241, 191, 0), Color.FromArgb(170, 21, 27));
                        break;
                    case "pl":
                        DrawStripes(graphics, Color.White, Color.FromArgb(220, 20, 60));
                        break;
                    case "ru":
                        DrawStripes(graphics, Color.White, Color.FromArgb(0, 57, 166), Color.FromArgb(213, 43, 30));
                        break;
                    case "ua":
                        DrawStripes(graphics, Color.FromArgb(0, 87, 183), Color.FromArgb(255, 215, 0));
                        break;
                    case "cn":
                        graphics.Clear(Color.FromArgb(222, 41, 16));
                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        using (Brush yellow = new SolidBrush(Color.FromArgb(255, 222, 0)))
                        {
                            graphics.FillPolygon(yellow, new PointF[]
                            {
                                new PointF(5f, 1.5f), new PointF(6f, 4.2f), new PointF(8.8f, 4.2f), new PointF(6.5f, 5.9f), new PointF(7.4f, 8.6f),
                                new PointF(5f, 7f), new PointF(2.6f, 8.6f), new PointF(3.5f, 5.9f), new PointF(1.2f, 4.2f), new PointF(4f, 4.2f)
                            });
                            graphics.FillEllipse(yellow, 10, 1, 2, 2);
                            graphics.FillEllipse(yellow, 12, 3, 2, 2);
                            graphics.FillEllipse(yellow, 12, 6, 2, 2);
                            graphics.FillEllipse(yellow, 10, 8, 2, 2);
                        }
                        break;
                    default:
                        graphics.Clear(Color.Gray);
                        break;
                }
                graphics.DrawRectangle(Pens.Black, 0, 0, FlagWidth - 1, FlagHeight - 1);
            }
            return flag;
        }

        private static void DrawStripes(Graphics graphics, params Color[] colors)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                int top = FlagHeight * i / colors.Length;
                int bottom = FlagHeight * (i + 1) / colors.Length;
                using (Brush brush = new SolidBrush(colors[i]))
                    graphics.FillRectangle(brush, 0, top, FlagWidth, bottom - top);
            }
        }
    }
}
