using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace SelvaTro.UI
{
    class ElipseButton : Button
    {
        public int Radius { get; set; }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (Radius > 90)
            {
                Radius = 90;
            }
            using (GraphicsPath path = CreatePath(new Rectangle(3, 3, this.ClientSize.Width - 6, this.ClientSize.Height - 6), Radius, false))
            {
                Region oldRegion = this.Region;
                this.Region = new Region(path);
                oldRegion?.Dispose();
            }
            base.OnPaint(pevent);
        }

        public static GraphicsPath CreatePath(Rectangle rect, int nRadius, bool bOutline)
        {
            int nOutlineGap = bOutline ? 1 : 0;

            GraphicsPath grPath = new GraphicsPath();
            if (nRadius > 0)
            {
                grPath.AddArc(rect.X + nOutlineGap, rect.Y, nRadius, nRadius, 180, 90);
                grPath.AddArc(rect.Right - nRadius - nOutlineGap, rect.Y, nRadius, nRadius, 270, 90);
                grPath.AddArc(rect.Right - nRadius - nOutlineGap, rect.Bottom - nRadius - nOutlineGap, nRadius, nRadius, 0, 90);
                grPath.AddArc(rect.X + nOutlineGap, rect.Bottom - nRadius - nOutlineGap, nRadius, nRadius, 90, 90);
            }
            else
                grPath.AddRectangle(rect);

            grPath.CloseFigure();

            return grPath;
        }
    }
}
