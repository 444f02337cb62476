/*
 * A button that paints the standard button first, then overlays two lines of its own text to the
 * right of its image: JobText in the button's Font and ForeColor, and DateText beneath it in
 * DateFont and DateForeColor.
 */
using System.Windows.Forms;
using System.Drawing;
using SelvaTro.Properties;

namespace SelvaTro.UI
{
    public class XButton : Button
    {
        public Font DateFont { get; set; } = new Font(FontFamily.GenericSansSerif, 8);
        public Color DateForeColor { get; set; } = Color.Black;
        public XButton() : base()
        {
            this.UseVisualStyleBackColor = false;
            this.TextImageRelation = TextImageRelation.ImageAboveText;
        }

        public string JobText { get; set; }
        public string DateText { get; set; }

        public int SpaceText2Image { get; set; }
        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            var textRect = this.ClientRectangle;
            // The text starts 5 pixels past the image width, the extra spacing and the left
            // padding; for example, a 32-pixel image with spacing 4 and padding 3 gives X = 44.
            textRect.X += 5 + (this.Image == null ? 0 : this.Image.Width) + this.SpaceText2Image + this.Padding.Left;
            textRect.Width -= textRect.X;
            textRect.Y = 10;
            using (var brush = new SolidBrush(this.ForeColor))
            {
                pevent.Graphics.DrawString(JobText, this.Font, brush, textRect);
            }
            // The date line sits one Font height plus 2 pixels below the job line, which starts at
            // Y = 10.
            textRect.Y += this.Font.Height + 2;
            using (var brush = new SolidBrush(this.DateForeColor))
            {
                pevent.Graphics.DrawString(DateText, this.DateFont, brush, textRect);
            }
        }
    }
}
