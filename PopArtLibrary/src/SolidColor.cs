/*
 * Fills an area with one of three brushes: a tiled texture from an image file, a solid color, or a
 * two-color hatch pattern. Init rebuilds the parameter set from the HatchStyle enum, and the
 * constructors, OpenCSV and SetXML then restore colors, opacity, hatch index and image state over
 * those defaults. Draw picks the brush, checking the image first, then the solid flag, then
 * falling back to hatch, and fills a rectangle or path. Apply runs Draw over a copy of a whole
 * bitmap.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
    public class SolidColor : Filter
    {
        private bool useImage = false;
        public override void Init()
        {
            effectType = EffectType.SolidColor;
            List<string> hatchList = new List<string>();
            // Holds the position of BackwardDiagonal in hatchItems, so the list parameter's
            // default index points at that style.
            int backwardDiagonal = 0;
            // Init runs again from OpenCSV and every constructor, so the list is cleared to avoid
            // appending the enum values a second time.
            hatchItems.Clear();
            foreach (HatchStyle item in Enum.GetValues(typeof(HatchStyle)))
            {
                if (item == HatchStyle.BackwardDiagonal) backwardDiagonal = hatchItems.Count;
                hatchItems.Add(item);
                hatchList.Add(item.ToString());
            }
            info.Initialize(effectType, false, true, true, null, null,
                new BoolParameter(LanguageItem.CaptionSolid, false, LanguageItem.DescriptionSolid),
                null,
                new ColorParameter(LanguageItem.CaptionFirstColor, Color.Black, LanguageItem.DescriptionColor1),
                new ColorParameter(LanguageItem.CaptionSecondColor, Color.White, LanguageItem.DescriptionColor2),
                new ListParameter(LanguageItem.CaptionHatchStyle, backwardDiagonal, LanguageItem.DescriptionHatchStyle, "", hatchList.ToArray())
                );
            UseImage = false;
            opacity = 100;
        }

        public override IFilter Clone()
        {
            return new SolidColor(this);
        }
        public override void OpenCSV(string file)
        {
            Init();
            try
            {
                if (!Utility.ValidString(file)) return;
                string[] parts = filterIO.Split(file);
                // Fields are read in a fixed order: first color, second color, hatch style,
                // opacity and solid flag, then an optional image name and an optional use-image
                // flag. A parse failure is reported by the catch, and fields read before it keep
                // their new values.
                int k = 0;// 记录元素的索引
                info.Color1 = FilterIO.StringToColor(parts[k++]);
                info.Color2 = FilterIO.StringToColor(parts[k++]);
                hatchStyle = MyGraphics.GetHatchStyle(parts[k++]);
                opacity = int.Parse(parts[k++]);
                info.Bool1 = bool.Parse(parts[k++]);
                if (k < parts.Length) imageName = parts[k++];
                // The Image setter sets useImage to true when loading succeeds, so the optional
                // flag read next can still turn it off.
                if (imageName.Length != 0) Image = imageName;
                if (k < parts.Length) UseImage = bool.Parse(parts[k++]);
            }
            catch (Exception ex)
            {
                MyMsgBox.ErrorBoxDev(ex);
            }
        }
        public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlCustomData)
        {
            // The same call writes the field when saving and reads into it through ref when
            // loading.
            XML.SetBool(save, xmlDoc, xmlCustomData, "UseImage", ref useImage);
            XML.SetString(save, xmlDoc, xmlCustomData, "Image", ref imageName, imageName);
            if (!save)
            {
                // The image is reloaded from its file name only when the restored flag asks for
                // it.
                if (useImage) Image = imageName;
            }
        }

        /// <summary>
        /// Kept parallel to the hatch list parameter's strings, so info.List1 indexes both.
        /// </summary>
        private List<HatchStyle> hatchItems = new List<HatchStyle>();
        private string imageName = "";
        private Bitmap image = null;
        /// <summary>
        /// Built once per loaded image and reused by Draw, so this object owns it.
        /// </summary>
        private TextureBrush imgBrush = null;

        public SolidColor()
        {
            Init();
        }
        public SolidColor(Color foreColor, Color backColor, HatchStyle hatchStyle, bool solid)
        {
            Init();
            info.Bool1 = solid;
            info.Color1 = foreColor;
            info.Color2 = backColor;
            this.hatchStyle = hatchStyle;
        }
        public SolidColor(SolidColor solidColor)
        {
            Init();
            info.Bool1 = solidColor.info.Bool1;
            info.Color1 = solidColor.info.Color1;
            info.Color2 = solidColor.info.Color2;
            info.List1 = solidColor.info.List1;
            opacity = solidColor.opacity;
            // The copy reloads the image from its file name instead of sharing the source's
            // bitmap. UseImage is copied afterwards because loading forces the flag to true.
            imageName = solidColor.Image;
            if (imageName.Length != 0) Image = imageName;
            UseImage = solidColor.UseImage;
        }

        public int Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                // Values outside 0..100 are clamped, so 150 becomes 100 and -5 becomes 0.
                opacity = Utility.Clamp(value, 0, 100);
            }
        }
        public bool UseImage
        {
            get
            {
                return useImage;
            }
            set
            {
                useImage = value;
            }
        }
        public string Image
        {
            get
            {
                return imageName;
            }
            set
            {
                try
                {
                    // The previous bitmap is released before the new file is loaded.
                    Utility.DisposeImage(ref image);
                    image = MyImage.FromFile(value);
                    if (image != null)
                    {
                        if (imgBrush != null) imgBrush.Dispose();
                        imgBrush = new TextureBrush(image);
                        imageName = value;
                        useImage = true;
                    }
                }
                catch
                {
                    // If the load throws, the brush and name are cleared and the image is switched
                    // off, so Draw falls back to the solid or hatch brush.
                    if (imgBrush != null)
                    {
                        imgBrush.Dispose();
                        imgBrush = null;
                    }
                    imageName = "";
                    useImage = false;
                }
            }
        }
        public HatchStyle hatchStyle
        {
            get
            {
                // An index outside the list, such as -1, yields BackwardDiagonal.
                if (info.List1 >= 0 && info.List1 < hatchItems.Count)
                {
                    return hatchItems[info.List1];
                }
                else
                {
                    return HatchStyle.BackwardDiagonal;
                }
            }
            set
            {
                if (info.List1 >= 0 && info.List1 < hatchItems.Count)
                {
                    // A style missing from hatchItems gives IndexOf -1, which the getter then
                    // reads as BackwardDiagonal.
                    info.List1 = hatchItems.IndexOf(value);
                }
            }
        }
        //叠加solidColor
        public override Bitmap Apply(Bitmap srcImg)
        {
            // Drawing happens on a clone, so the caller's bitmap is left unchanged. The fill
            // covers the full bitmap with no path.
            Bitmap map = (Bitmap)srcImg.Clone();
            Graphics layoutGraphics = Graphics.FromImage(map);
            Draw(layoutGraphics, new RectangleF(0, 0, map.Width, map.Height), null, 0f);
            layoutGraphics.Dispose();
            layoutGraphics = null;
            return map;
        }
        public override void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle)
        {
            try
            {
                Brush brush = null;
                // The image brush belongs to this object and is reused, so only brushes created
                // within this call are disposed.
                bool dispose = true;
                if (useImage && imgBrush != null)
                {
                    brush = imgBrush;
                    dispose = false;
                }
                else if (info.Bool1)
                {
                    brush = new SolidBrush(Color.FromArgb(MyGraphics.GetAlpha(opacity),info.Color1));
                }
                else
                {
                    // Both hatch colors get the same alpha derived from opacity.
                    brush = new HatchBrush(hatchStyle, Color.FromArgb(MyGraphics.GetAlpha(opacity), info.Color1), Color.FromArgb(MyGraphics.GetAlpha(opacity), info.Color2));
                }
                // With no path, the whole layout rectangle is filled.
                if (layoutGraphicsPath == null)
                {
                    g.FillRectangle(brush, layoutRectangle);
                }
                else
                {
                    g.FillPath(brush, layoutGraphicsPath);
                }
                if(dispose) brush.Dispose();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and not rethrown, so a failed draw leaves the
                // graphics partly painted.
                MyMsgBox.ErrorBoxDev(ex);
            }
        }
    }
}
