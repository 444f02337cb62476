/*
 * Hands out two fixed images from the project's embedded resources, one as an Icon and one as a
 * Bitmap.
 */
using System.Drawing;

namespace SelvaTro.UI
{
    public static class IconThemeProvider
    {
        public static Icon LoadIcon(string name)
        {
            return Properties.Resources.J_256x256_CG_CIP_Client_icon_mine;
        }
        public static Bitmap LoadBitmap()
        {
            return Properties.Resources.F_600x600_CG_CIP_Client_icon;
        }
    }
}
