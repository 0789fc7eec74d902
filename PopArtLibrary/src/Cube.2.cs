/*
 * Turns the source into a sphere-mapped tiling. Apply crops the largest centred square, tiles it
 * two by two on a canvas twice its side, and passes the canvas to a MapImage created for
 * EffectType.Sphere. Bool1 decides whether that result is returned as is or drawn over a new image
 * in the background colour Color1. SetParam and GetParamName expose only these two states as
 * presets.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RenleZa;

namespace PopArtLibrary
{
    public class Cube : Filter
    {
        public override void Init()
        {
            effectType = EffectType.Cube;
            info.Initialize(effectType, false, false, false,
                new BoolParameter[] {
                    new BoolParameter(LanguageItem.ParamAntiAliasing, false, LanguageItem.ParamSourceImageAlone)
                },
                new ColorParameter[] {
                    new ColorParameter(LanguageItem.ParamBackColor, Color.White, LanguageItem.BackColor)
                }
                );
        }

        public override IFilter Clone()
        {
            return base.Clone(new Cube());
        }

        public override int GetParamCount()
        {
            return 2;
        }

        public override int GetParamMainIndex()
        {
            return 0;
        }

        public override void SetParam(int index)
        {
            // Even indices give false and odd indices give true, matching the two presets reported
            // by GetParamCount.
            info.Bool1 = (index % 2 == 1);
        }

        public override string GetParamName(int language, int index)
        {
            // Bool1 is set first so the returned text describes the preset being named.
            SetParam(index);
            return info.TextBool1(language, 1);
        }

        public Cube()
        {
            Init();
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            // Example: an 800×600 source gives w = 600, h = 100 and v = 0, so the crop is the
            // 600×600 square starting at (100, 0). Integer division drops any odd leftover pixel.
            int w = Math.Min(width, height);
            int h = 0, v = 0;
            if (width > height)
            {
                h = (width - w) / 2;
            }
            else if (height > width)
            {
                v = (height - w) / 2;
            }

            Bitmap image = MyImage.Clone(srcImg, new Rectangle(h, v, w, w));

            Bitmap canvas = MyImage.NewImage(srcImg, 2*w, 2*w);
            Graphics g = Graphics.FromImage(canvas);
            g.DrawImage(image, 0, 0, w, w);
            g.DrawImage(image, w, 0, w, w);
            g.DrawImage(image, 0, w, w, w);
            g.DrawImage(image, w, w, w, w);
            g.Dispose();
            g = null;

            MapImage map = new MapImage(EffectType.Sphere);
            Bitmap dstImg = map.Apply(canvas);
            
            // The crop and the canvas are disposed only after the map has produced its own bitmap.
            Utility.DisposeImage(ref image);
            Utility.DisposeImage(ref canvas);

            // When Bool1 is false the mapped image is drawn at the origin of a new Color1 image,
            // so any transparency in it shows the background colour. The mapped bitmap is then
            // disposed and replaced by the composite.
            if (!info.Bool1)
            {
                image = MyImage.NewImage(dstImg, info.Color1);
                g = Graphics.FromImage(image);
                g.DrawImage(dstImg, 0, 0);
                g.Dispose();
                g = null;
                Utility.DisposeImage(ref dstImg);
                dstImg = image;
            }
            return dstImg;
        }
    }
}
