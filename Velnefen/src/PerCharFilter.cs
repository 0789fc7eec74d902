using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace Velnefen
{
    /// <summary>
    /// A text effect that treats each character of the layer's text on its own: every glyph
    /// outline of the text path is filled in turn with the filter's colours. style names the
    /// preset of the filter family.
    /// </summary>
    public class PerCharFilter : Filter
    {
        public FilterType filterType;
        public string style;

        public PerCharFilter(FilterType filterType, string style)
        {
            this.filterType = filterType;
            this.style = style;
            Init();
        }

        public PerCharFilter(PerCharFilter perCharFilter)
        {
            filterType = perCharFilter.filterType;
            style = perCharFilter.style;
            Init();
            perCharFilter.info.Clone(this);
            opacity = perCharFilter.opacity;
        }

        public override void Init()
        {
            effectType = EffectType.WordArt;
        }

        public override IFilter Clone()
        {
            return new PerCharFilter(this);
        }

        public int Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        /// <summary>
        /// Fills each figure of the path (one per glyph) with the next of the filter's colours.
        /// </summary>
        public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
        {
            if (layoutGraphicsPath == null)
            {
                return;
            }
            Color[] colors = new Color[] { info.Color1, info.Color2 };
            using (GraphicsPathIterator iterator = new GraphicsPathIterator(layoutGraphicsPath))
            using (GraphicsPath figure = new GraphicsPath())
            {
                bool closed;
                int n = 0;
                iterator.Rewind();
                while (iterator.NextSubpath(figure, out closed) > 0)
                {
                    Color c = colors[n++ % colors.Length];
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(Util.GetAlpha(opacity), c)))
                    {
                        g.FillPath(brush, figure);
                    }
                    figure.Reset();
                }
            }
        }
    }
}
