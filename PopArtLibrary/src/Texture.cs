/*
 * Overlays a tiled texture onto an image: each output channel is the source channel plus the
 * texture's offset from mid-grey 128, scaled by Amount percent. The texture is an embedded texture
 * (Index1), an embedded pattern (Index2) or a caller-supplied bitmap (Image). Embedded ones are
 * loaded lazily and cached, and each is embossed at the Angle setting. Setters that change the
 * source, the angle or Relief call UpdateTexture, which copies the embossed or original bitmap
 * into a Color array that Apply samples with wrap-around. When isOnline is set, Apply first pulls
 * amount, angle, relief and the texture choice from info.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using RenleZa;

namespace PopArtLibrary
{
    /// <summary>
    /// Texture Filter class
    /// </summary>
    public class Texture : Filter
    {
        /// <summary>
        /// Embedded texture file names; Index1 selects one by 1-based position, and Init derives
        /// the display list from them.
        /// </summary>
        private String[] res1 = new String[]{ "Canvas01.jpg",
                "Canvas02.jpg", "Canvas03.jpg", "Canvas04.jpg", "Color01.jpg",
                "Color02.jpg", "Color03.jpg", "craquele.jpg", "Fabric01.jpg",
                "Fabric02.jpg", "Fabric03.jpg", "ic.gif", "lepard.jpg",
                "Marble01.jpg", "Marble02.jpg", "Marble03.jpg", "Marble04.jpg",
                "Metal01.jpg", "Metal02.jpg", "Metal03.jpg", "Metal04.jpg",
                "Nature01.jpg", "Nature02.jpg", "Nature03.jpg", "Nature04.jpg",
                "Paper01.jpg", "Paper02.jpg", "Paper03.jpg", "Paper04.jpg",
                "Sandstone01.jpg", "Sandstone02.jpg", "Sandstone03.jpg",
                "tiger.jpg", "Wall01.jpg", "Wall02.jpg", "Wall03.jpg", "Wall04.jpg",
                "Wood01.jpg", "Wood02.jpg", "Wood03.jpg", "Wood04.jpg", "zebra.jpg" };

        /// <summary>
        /// Blend strength in percent: 100 adds the texture's full deviation from 128, and 0 leaves
        /// the image unchanged.
        /// </summary>
        private int amount;
        /// <summary>
        /// Lazy caches of the original and embossed bitmap for each texture name, plus the same for
        /// up to 50 patterns.
        /// </summary>
        private Bitmap[] orgImages1 = null;
        private Bitmap[] images1 = null;
        private Bitmap[] orgImages2 = null;
        private Bitmap[] images2 = null;
        /// <summary>
        /// Current source texture and its embossed form. orgImage points into a cache unless
        /// iscustom is true, in which case it is a private clone owned here.
        /// </summary>
        private Bitmap orgImage = null;
        private Bitmap image = null;
        /// <summary>
        /// Indicates whether the texture is using the selected texture settings
        /// </summary>
        public bool relief;
        private int index1;
        private int index2;
        /// <summary>
        /// Pixel snapshot of image or orgImage, chosen by relief and indexed [x, y].
        /// </summary>
        private Color[,] texture = null;
        private bool iscustom = false;
        /// <summary>
        /// Embosses every texture; its Int1 is the light angle exposed as Angle.
        /// </summary>
        private Emboss emboss = new Emboss(0);

        /// <summary>
        /// Initializes the filter
        /// </summary>
        public override void Init()
        {
            this.effectType = EffectType.Texture;
            String[] names = new String[res1.Length];
            for (int i = 0; i < res1.Length; i++)
            {
                String s = res1[i].ToLower();
                // Builds display names, e.g. Canvas01.jpg → canvas01 → canvas1 → Canvas1; every 0
                // digit is removed, not only leading ones.
                s = s.Replace(".jpg", "").Replace(".gif", "").Replace("0", "");
                s = s.Substring(0, 1).ToUpper() + s.Substring(1, s.Length - 1);
                names[i] = s;
            }

            this.info.Initialize(
                this.effectType,
                false,
                false,
                true,
                new IntParameter[]
                {
                    new IntParameter(LanguageItem.amount, 40, 0, 255, LanguageItem.amountTooltip),
                    new IntParameter(LanguageItem.angle, 70, 0, 360, LanguageItem.angleTooltip)
                },
                new BoolParameter[]
                {
                    new BoolParameter(LanguageItem.texture, true, LanguageItem.textureTooltip, true)
                },
                null,
                new ListParameter[]
                {
                    new ListParameter(LanguageItem.textuerType, 0, LanguageItem.textuerTypeTooltip, "", names)
                });

            // Arrays are created only when missing, so calling Init again keeps bitmaps already
            // loaded.
            if (orgImages1 == null) orgImages1 = new Bitmap[res1.Length];
            if (images1 == null) images1 = new Bitmap[res1.Length];
            if (orgImages2 == null) orgImages2 = new Bitmap[50];
            if (images2 == null) images2 = new Bitmap[50];
            amount = 40;
            relief = true;
            // Goes through the Angle setter, which with no texture loaded yet only sets the emboss
            // angle.
            Angle = 70;
            index1 = 0;
            index2 = 0;
        }

        /// <summary>
        /// Makes a clone of the Filter
        /// </summary>
        /// <returns>The IFilter of the cloned object</returns>
        public override IFilter Clone()
        {
            return new Texture();
        }

        /// <summary>
        /// New Instance of the Filter
        /// </summary>
        public Texture()
        {
            Init();
            // Index1 is 1-based, so 1 loads the first texture; Index2 = 0 loads nothing.
            this.Index1 = 1;
            this.Index2 = 0;
        }

        /// <summary>
        /// New Instance of the Filter
        /// </summary>
        /// <param name="amount">Amount value</param>
        /// <param name="angle">Angle value</param>
        /// <param name="relief">Relief value</param>
        public Texture(Int32 amount, Int32 angle, Boolean relief)
        {
            Init();
            this.amount = amount;
            this.relief = relief;
            // The angle goes straight into the emboss filter because nothing is loaded yet. Index1
            // = 0 then leaves image null, so Apply returns plain copies until a texture or Image
            // is set.
            emboss.info.Int1 = angle;
            this.Index1 = 0;
            this.Index2 = 0;
        }

        /// <summary>
        /// Disposes the object
        /// </summary>
        public override void Dispose()
        {
            // Releases every cached original and embossed bitmap, then the current pair.
            if (orgImages1 != null)
            {
                for (int i = 0; i < orgImages1.Length; i++)
                {
                    Utility.DisposeImage(ref orgImages1[i]);
                    Utility.DisposeImage(ref images1[i]);
                }
            }
            if (orgImages2 != null)
            {
                for (int i = 0; i < orgImages2.Length; i++)
                {
                    if (orgImages2[i] != null)
                    {
                        orgImages2[i].Dispose();
                        orgImages2[i] = null;
                    }
                    if (images2[i] != null)
                    {
                        images2[i].Dispose();
                        images2[i] = null;
                    }
                }
            }
            Utility.DisposeImage(ref orgImage);
            Utility.DisposeImage(ref image);
        }

        /// <summary>
        /// The Amount value
        /// </summary>
        public Int32 Amount
        {
            get { return amount; }
            set
            {
                // Values outside 0..255 are ignored, keeping the previous amount.
                if (amount != value)
                {
                    if ((value >= 0) && (value <= 255))
                    {
                        amount = value;
                    }
                }
            }
        }

        /// <summary>
        /// The Angle value
        /// </summary>
        public Int32 Angle
        {
            get { return (emboss.info.Int1); }
            set
            {
                // Changing the angle re-embosses the current source and refreshes the snapshot.
                emboss.info.Int1 = value;

                Utility.DisposeImage(ref image);
                if (orgImage != null)
                {
                    image = emboss.Apply(orgImage);
                    UpdateTexture();
                }
            }
        }

        /// <summary>
        /// The Relief value
        /// </summary>
        public Boolean Relief
        {
            get { return relief; }
            set
            {
                // Only a real change rebuilds the snapshot, since that copies every texture pixel.
                if (relief != value)
                {
                    relief = value;
                    UpdateTexture();
                }
            }
        }

        /// <summary>
        /// The Index value
        /// </summary>
        public Int32 Index1
        {
            get { return index1; }
            set
            {
                // Stored 0-based; a value of 0 or below stores a negative index and changes
                // nothing else.
                index1 = value - 1;
                if (index1 >= 0)
                {
                    if (orgImages1[index1] == null)
                    {
                        try
                        {
                            Assembly assem = Assembly.GetExecutingAssembly();
                            // Loaded once from the assembly's manifest resources. A failure is
                            // reported and the entry stays null, which skips the rest of the
                            // setter.
                            orgImages1[index1] = MyImage.FromStream(assem.GetManifestResourceStream("PopArtLibrary.Resources.Textures." + res1[index1]));
                        }
                        catch (Exception e)
                        {
                            MyMsgBox.ErrorBoxDev(e);
                        }
                    }
                    if (orgImages1[index1] != null)
                    {
                        Utility.DisposeImage(ref images1[index1]);
                        // The embossed copy is rebuilt on each selection so it follows the current
                        // angle.
                        images1[index1] = emboss.Apply(orgImages1[index1]);
                        // Only a custom image is owned by this instance; cached textures are not
                        // disposed here.
                        if (iscustom && orgImage != null) Utility.DisposeImage(ref orgImage);
                        Utility.DisposeImage(ref image);
                        orgImage = orgImages1[index1];
                        image = images1[index1];
                        iscustom = false;
                        UpdateTexture();
                    }
                }
            }
        }

        /// <summary>
        /// The Index value
        /// </summary>
        public Int32 Index2
        {
            get { return index2; }
            set
            {
                index2 = value - 1;
                if (index2 > -1)
                {
                    if (orgImages2[index2] == null)
                    {
                        try
                        {
                            Assembly assem = Assembly.GetExecutingAssembly();
                            // Pattern resources use a two-digit zero-padded number, e.g. value 4 →
                            // index 3 → "Graphic 03.gif". index2 must stay below 50, the cache
                            // size.
                            orgImages2[index2] = MyImage.FromStream(assem.GetManifestResourceStream("PopArtLibrary.Resources.Patterns.Graphic " + (index2 < 10 ? "0" : "") + index2.ToString() + ".gif"));
                        }
                        catch (Exception e)
                        {
                            MyMsgBox.ErrorBoxDev(e);
                        }
                    }
                    if (orgImages2[index2] != null)
                    {
                        Utility.DisposeImage(ref images2[index2]);
                        images2[index2] = emboss.Apply(orgImages2[index2]);
                        if (iscustom && orgImage != null)
                        {
                            Utility.DisposeImage(ref orgImage);
                        }
                        Utility.DisposeImage(ref image);
                        orgImage = orgImages2[index2];
                        image = images2[index2];
                        iscustom = false;
                        UpdateTexture();
                    }
                }
            }
        }

        /// <summary>
        /// The Image value
        /// </summary>
        public Bitmap Image
        {
            get { return orgImage; }
            set
            {
                try
                {
                    // Clears memory
                    if (iscustom && orgImage != null)
                    {
                        Utility.DisposeImage(ref orgImage);
                    }
                    Utility.DisposeImage(ref image);
                    // Takes a private clone so the caller keeps ownership of value; iscustom marks
                    // the clone for disposal on the next change.
                    orgImage = MyImage.Clone(value);
                    image = emboss.Apply(orgImage);
                    iscustom = true;
                    UpdateTexture();
                }
                catch (Exception e)
                {
                    MyMsgBox.ErrorBoxDev(e);
                }
            }
        }

        /// <summary>
        /// Updates the texture data
        /// </summary>
        private void UpdateTexture()
        {
            // relief selects the embossed bitmap; otherwise the original texture colors are used.
            if (relief)
            {
                if (image == null) return;
                texture = null;
                texture = new Color[image.Width, image.Height];
                for (Int32 j = 0; j < image.Height; j++)
                {
                    for (Int32 i = 0; i < image.Width; i++)
                    {
                        // Copied once per change so Apply can read colors without locking the
                        // texture bitmap.
                        texture[i, j] = Utility.GetPixel(image, i, j);
                    }
                }
            }
            else
            {
                if (orgImage == null) return;
                texture = null;
                texture = new Color[orgImage.Width, orgImage.Height];
                for (Int32 j = 0; j < orgImage.Height; j++)
                {
                    for (Int32 i = 0; i < orgImage.Width; i++)
                    {
                        texture[i, j] = Utility.GetPixel(orgImage, i, j);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the Filter
        /// </summary>
        /// <param name="srcImg">The source bitmap</param>
        /// <returns>The altered bitmap</returns>
        public override unsafe Bitmap Apply(Bitmap srcImg)
        {
            // Pulls settings from info. The angle is written directly, then applied by the Index1
            // setter, which re-embosses the chosen texture; List1 is 0-based, hence the + 1.
            if (isOnline)
            {
                amount = info.Int1;
                emboss.info.Int1 = info.Int2;
                relief = info.Bool1;
                Index1 = info.List1 + 1;
            }
            // With no strength or no texture, an unaltered copy is returned, so the caller gets a
            // new bitmap either way.
            if ((amount == 0) || (image == null) || (texture == null)) return ((Bitmap)srcImg.Clone());

            int width = srcImg.Width;
            int height = srcImg.Height;

            Bitmap temp = (Bitmap)srcImg.Clone();
            BitmapData outData = Utility.LockBits(temp, width, height);
            BitmapData inData = Utility.LockBits(srcImg, width, height, System.Drawing.Imaging.ImageLockMode.ReadOnly);
            // Row padding from the source stride, skipped on both pointers after each row.
            int scanline = inData.Stride - width * 4;
            byte* inBytes = (byte*)inData.Scan0.ToPointer();
            byte* outBytes = (byte*)outData.Scan0.ToPointer();

            for (Int32 y = 0; y < height; y++)
            {
                // Only bytes 0–2 are written; alpha keeps the cloned source value.
                for (Int32 x = 0; x < width; x++, inBytes+=4, outBytes+=4)
                {
                    // The modulo tiles the texture across images larger than it.
                    Color temp_col = texture[x % image.Width, y % image.Height];
                    // Offset from mid-grey, scaled by amount percent in integer arithmetic: a
                    // texture red of 200, amount 40 and source red of 100 give (72 × 40) / 100 =
                    // 28, so the result is 128.
                    outBytes[2] = Utility.Byte((float)((temp_col.R - 128) * amount / 100 + inBytes[2]));
                    outBytes[1] = Utility.Byte((float)((temp_col.G - 128) * amount / 100 + inBytes[1]));
                    outBytes[0] = Utility.Byte((float)((temp_col.B - 128) * amount / 100 + inBytes[0]));
                }
                inBytes += scanline;
                outBytes += scanline;
            }

            Utility.UnlockBits(temp, outData);
            // temp, a clone of the source, is returned and owned by the caller.
            Utility.UnlockBits(srcImg, inData);

            return (temp);
        }
    }
}
