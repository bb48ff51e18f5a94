/*
 * Paints the whole client area as a horizontal gradient from StartColor at the left edge to
 * EndColor at the right, in place of the plain background of the base panel.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Brivevik.TELIS.Controls
{
    /// <summary>
    /// Panel mit einem Farbverlauf von StartColor nach EndColor als Hintergrund.
    /// </summary>
    public class GradientPanel_UC : Panel
    {
        public Color StartColor { get; set; } = Color.RoyalBlue;
        public Color EndColor { get; set; } = Color.LightSteelBlue;

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // LinearGradientBrush throws for a rectangle of zero width or height, for example on a
            // collapsed panel, so nothing is painted then.
            if (ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, StartColor, EndColor, LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
        }
    }
}
