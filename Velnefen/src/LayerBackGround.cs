/*
 * Paints a two-colour checkerboard. Draw fills any rectangle of a Graphics with Color1 and then
 * lays Color2 squares of side Int1 over it. Apply runs Draw over a new bitmap the size of the
 * source and returns that bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenleZa
{
    public class LayerBackGround : Filter
    {
        public override void Init()
        {
            this.effectType = EffectType.LayerBackground;
            this.info = new FilterInfo(this.effectType, false, false, new IntParameter(LanguageItem.DESC_SquareSize, 10, 1, 100, LanguageItem.Size, "px"), null, null, null, null, null, null, new ColorParameter(Color.White, LanguageItem.Color1), new ColorParameter(Color.FromArgb(192, 192, 192), LanguageItem.Color2), null, null, null);
        }

        public override IFilter Clone()
        {
            return info.Clone(new LayerBackGround());
        }

        public LayerBackGround()
        {
            Init();
        }

        public LayerBackGround(int size)
        {
            Init();
            info.Int1 = size;
        }

        public override void Draw(Graphics g, RectangleF clientRect, GraphicsPath layoutGraphicsPath, float rotationAngle)
        {
            try
            {
                int squareSize = info.Int1;

                // The clip is set to clientRect so that g.Clear fills only this rectangle, and so
                // the extra row and column of squares are cut off at its edge. The earlier clip is
                // restored afterwards.
                Region oldClip = g.Clip;
                Region newClip = new Region(clientRect);
                g.Clip = newClip;

                g.Clear(info.Color1);
                SolidBrush brush = new SolidBrush(info.Color2);
                // These are counts of whole squares; the loops run one step further to cover a
                // partial square. Example: a width of 25 with size 10 gives n1 = 2, so i runs from
                // 0 to 2, and the third column, spanning 20 to 30, is clipped at 25.
                int n1 = (int)(clientRect.Width / squareSize);
                int n2 = (int)(clientRect.Height / squareSize);
                for (int i  = 0; i < n1 + 1; i++)
                {
                    for (int j = 0; j < n2 + 1; j++)
                    {
                        // Squares whose column plus row is even get Color2 and the rest keep the
                        // Color1 background, so the top-left square is always Color2.
                        if ((i + j) % 2 == 0)
                        {
                            g.FillRectangle(brush, clientRect.X + i * squareSize, clientRect.Y + j * squareSize, squareSize, squareSize);
                        }
                    }
                }
                brush.Dispose(); brush = null;
                g.Clip = oldClip;

                newClip.Dispose();
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            // Graphics.Clear inside Draw replaces every pixel of this bitmap, so the returned
            // image holds only the pattern.
            Bitmap b = MyImage.NewImage(srcImg, srcImg.Width, srcImg.Height);
            Graphics g = Graphics.FromImage(b);
            Draw(g, new RectangleF(0, 0, b.Width, b.Height), null, 0);
            g.Dispose(); g = null;
            return b;
        }
    }
}
