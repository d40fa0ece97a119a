// Stand-in for the outside ShaperRater.Rater control: a row of round shapes with a label; clicking
// a shape sets CurrentRating to its number (1 to 5) and raises Click.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ShaperRater
{
    /// <summary>
    /// A rating control: LabelText, then one shape per LabelTextItems entry; the hovered shape shows
    /// its item's text in place of LabelText.
    /// </summary>
    public class Rater : UserControl, ISupportInitialize
    {
        private int hoverRating = 0;

        public int CurrentRating { get; set; }
        public string LabelText { get; set; } = "";
        public string[] LabelTextItems { get; set; } = new string[] { "1", "2", "3", "4", "5" };
        public ContentAlignment LabelAlignment { get; set; } = ContentAlignment.MiddleLeft;
        public float RadiusInner { get; set; }
        public float RadiusOuter { get; set; } = 10F;
        public Color ShapeBorderEmptyColor { get; set; } = Color.DarkGray;
        public Color ShapeColorHover { get; set; } = Color.Yellow;

        public Rater()
        {
            DoubleBuffered = true;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        /// <summary>
        /// The 1-based number of the shape under this point, or 0 when there is none.
        /// </summary>
        private int RatingAt(Point point)
        {
            float size = RadiusOuter * 2;
            float left = Width - size * LabelTextItems.Length;
            if (point.X < left || point.X >= Width)
            {
                return 0;
            }
            return Math.Min(LabelTextItems.Length, (int)((point.X - left) / size) + 1);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            hoverRating = RatingAt(e.Location);
            Invalidate();
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hoverRating = 0;
            Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Sets the rating before Click is raised, so Click's handlers read the clicked shape.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int rating = RatingAt(e.Location);
            if (rating > 0)
            {
                CurrentRating = rating;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            float size = RadiusOuter * 2;
            float left = Width - size * LabelTextItems.Length;
            int shown = hoverRating > 0 ? hoverRating : CurrentRating;
            string text = hoverRating > 0 ? LabelTextItems[hoverRating - 1] : LabelText;
            TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(0, 0, (int)Math.Max(0, left), Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            for (int i = 0; i < LabelTextItems.Length; i++)
            {
                RectangleF shape = new RectangleF(left + i * size + 1, (Height - size) / 2 + 1, size - 2, size - 2);
                if (i < shown)
                {
                    using (SolidBrush brush = new SolidBrush(ShapeColorHover))
                    {
                        e.Graphics.FillEllipse(brush, shape);
                    }
                }
                using (Pen pen = new Pen(ShapeBorderEmptyColor))
                {
                    e.Graphics.DrawEllipse(pen, shape);
                }
            }
        }
    }
}
