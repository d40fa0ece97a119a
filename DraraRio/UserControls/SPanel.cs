/*
 * Paints a panel as layered rounded shapes and supplies the path helpers that draw them. OnPaint
 * fills the whole control with a radius-20 shape, then fills and outlines an inset radius-10 shape
 * and refills its lower half. GraphicsExtension turns a rectangle and radius into a GraphicsPath,
 * falling back to a plain rectangle or a capsule at the extremes, and its draw and fill methods
 * turn on anti-aliasing only for the call.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DraraRio.UserControls
{
    public class SPanel : Panel
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            //relative values:
            GraphicsExtension.FillRoundedRectangle(graphics, Brushes.DimGray, 0, 0, Width, Height, 20);

            SolidBrush bg = new SolidBrush(Color.DimGray);
            Pen pen = new Pen(ControlPaint.Light(Color.DimGray, 0));

            // The inset shape starts at (12,12) and ends 2 pixels short of the right and bottom
            // edges: for a 200x100 panel it covers x 12..198 and y 12..98.
            GraphicsExtension.FillRoundedRectangle(graphics, bg, 12, 12, Width - 14, Height - 14, 10);
            GraphicsExtension.DrawRoundedRectangle(graphics, pen, 12, 12, Width - 14, Height - 14, 10);
            // Refills the lower half with the same brush, covering the bottom of the outline just
            // drawn; for height 100 the band starts at y 55 and is 43 high, and integer division
            // drops the odd pixel of an odd height.
            GraphicsExtension.FillRoundedRectangle(graphics, bg, 12, 12 + ((Height - 14) / 2), Width - 14, ((Height - 14) / 2), 10);
            // Only the brush and pen made here are disposed; Brushes.DimGray is a shared system
            // brush.
            bg.Dispose();
            pen.Dispose();
        }
    }

    internal static class GraphicsExtension
    {
        /// <summary>
        /// A radius of 0 or less gives a plain rectangle, and a radius of at least half the shorter
        /// side gives a capsule, so 25 on a 100x50 rectangle is a capsule. Otherwise four corner
        /// arcs in squares of side 2*radius are joined clockwise from the top-left, AddArc adding
        /// the straight edge between them: at radius 10 on 100x50 the squares sit at (0,0), (80,0),
        /// (80,30) and (0,30).
        /// </summary>
        private static GraphicsPath GenerateRoundedRectangle(this Graphics graphics, RectangleF rectangle, float radius)
        {
            GraphicsPath path = new GraphicsPath();

            if (radius <= 0)
            {
                path.AddRectangle(rectangle);
                path.CloseFigure();
                return path;
            }

            if (radius >= (System.Math.Min(rectangle.Width, rectangle.Height) / 2.0))
                return GenerateCapsule(graphics, rectangle);

            float diameter = radius * 2.0F;
            SizeF sizeF = new SizeF(diameter, diameter);
            RectangleF arc = new RectangleF(rectangle.Location, sizeF);

            path.AddArc(arc, 180, 90);

            arc.X = rectangle.Right - diameter;
            path.AddArc(arc, 270, 90);

            arc.Y = rectangle.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            arc.X = rectangle.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Wide rectangles get half circles of diameter Height at the left and right ends, tall
        /// ones half circles of diameter Width at the top and bottom, and squares an ellipse. An
        /// exception while adding arcs falls back to an ellipse, and the finally block closes the
        /// figure either way.
        /// </summary>
        private static GraphicsPath GenerateCapsule(this Graphics graphics, RectangleF baseRect)
        {
            float diameter;
            RectangleF arc;
            GraphicsPath path = new GraphicsPath();
            try
            {
                if (baseRect.Width > baseRect.Height)
                {
                    diameter = baseRect.Height;
                    SizeF sizeF = new SizeF(diameter, diameter);
                    arc = new RectangleF(baseRect.Location, sizeF);
                    path.AddArc(arc, 90, 180);
                    arc.X = baseRect.Right - diameter;
                    path.AddArc(arc, 270, 180);
                }
                else if (baseRect.Width < baseRect.Height)
                {
                    diameter = baseRect.Width;
                    SizeF sizeF = new SizeF(diameter, diameter);
                    arc = new RectangleF(baseRect.Location, sizeF);
                    path.AddArc(arc, 180, 180);
                    arc.Y = baseRect.Bottom - diameter;
                    path.AddArc(arc, 0, 180);
                }
                else
                {
                    path.AddEllipse(baseRect);
                }
            }
            catch
            {
                path.AddEllipse(baseRect);
            }
            finally
            {
                path.CloseFigure();
            }
            return path;
        }

        public static void DrawRoundedRectangle(this Graphics graphics, Pen pen,
                                                float x, float y, float width, float height, float radius)
        {
            RectangleF rectangle = new RectangleF(x, y, width, height);
            GraphicsPath path = GenerateRoundedRectangle(graphics, rectangle, radius);
            // The caller's smoothing mode is saved and put back, so anti-aliasing applies to this
            // path only.
            SmoothingMode oldMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.DrawPath(pen, path);
            graphics.SmoothingMode = oldMode;
            path.Dispose();
        }

        public static void DrawRoundedRectangle(this Graphics graphics, Pen pen,
                                                int x, int y, int width, int height, int radius)
        {
            // Widens the integers to float and forwards, so the result matches the float overload
            // exactly.
            DrawRoundedRectangle(graphics, pen, (float)x, (float)y, (float)width, (float)height, (float)radius);
        }

        public static void FillRoundedRectangle(this Graphics graphics, Brush brush,
                                                float x, float y, float width, float height, float radius)
        {
            RectangleF rectangle = new RectangleF(x, y, width, height);
            GraphicsPath path = GenerateRoundedRectangle(graphics, rectangle, radius);
            SmoothingMode oldMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.FillPath(brush, path);
            graphics.SmoothingMode = oldMode;
            path.Dispose();
        }

        public static void FillRoundedRectangle(this Graphics graphics, Brush brush,
                                                int x, int y, int width, int height, int radius)
        {
            FillRoundedRectangle(graphics, brush, (float)x, (float)y, (float)width, (float)height, (float)radius);
        }
    }
}
