/*
 * Wraps an image around itself by a percentage of its width and of its height, so pixels pushed
 * past one edge come back on the opposite one. Apply turns the percentages into a per-pixel offset
 * table for Deform.OffsetFilter and blends the result through ApplyBrush. SetParam supplies 18
 * preset pairs.
 */
using System;
using System.Drawing;

using RenleZa;

namespace Velnefen
{
    public class Offset : Filter
    {
        public override void Init()
        {
            effectType = EffectType.OFFSET;
            info = new FilterInfo(effectType, USEBRUSH_NO, USEBRUSH_NO, CAN_USE_PREVIEW_YES, new IntParameter(LanguageItem.HORIZONTAL, 0, 0, 100, LanguageItem.WIDTH, "%"), new IntParameter(LanguageItem.VERTICAL, 0, 0, 100, LanguageItem.HEIGHT, "%"));
        }
        public override IFilter Clone()
        {
            return info.Clone(new Offset());
        }

        public override int GetParamCount() { return 18; }

        public override void SetParam(int index)
        {
            // Presets 0 to 8 use equal percentages from 10 to 90. Presets 9 to 17 pair a rising
            // width share with a falling height share, e.g. index 12 gives 40 and 60.
            if (index < 9)
            {
                info.Int1 = info.Int2 = 10 + 10 * index;
                return;
            }
            info.Int1 = 10 + 10 * (index - 9);
            info.Int2 = 90 - 10 * (index - 9);
        }

        public override String GetParamName(int language, int index)
        {
            SetParam(index);
            return info.Text12(language);
        }

        public Offset() { Init(); }


        public override Bitmap Apply(Bitmap srcImg)
        {
            int cx = info.Int1;
            int cy = info.Int2;

            // Both 0% and 100% leave an axis unchanged, so when both axes are at one of them a
            // copy is returned without building a table.
            if (cx == 0 || cx == 100)
                if (cy == 0 || cy == 100)
                    return (Bitmap)srcImg.Clone();

            int w = srcImg.Width;
            int h = srcImg.Height;

            Point[,] map = new Point[w, h];
            int a, b;
            int relx = cx * w / 100;
            int rely = cy * h / 100;

            for (int i = 0; i < w; ++i)
            {
                for (int j = 0; j < h; ++j)
                {
                    if (cx == 0 || cx == 100)
                        a = 0;
                    else
                        a = -relx;
                    // Wrapping keeps i + a inside [0, w): with w = 200 and cx = 25, relx is 50, so
                    // column 10 gets 150 (reading column 160) and column 80 gets -50.
                    if (i + a < 0)
                        a = w + a;
                    if (cy == 0 || cy == 100)
                        b = 0;
                    else
                        b = -rely;
                    if (j + b < 0)
                        b = h + b;
                    map[i, j].X = a;
                    map[i, j].Y = b;
                }
            }

            return ApplyBrush(srcImg, Deform.OffsetFilter(srcImg, map));
        }
    }//end of classes
} //end of namespace
