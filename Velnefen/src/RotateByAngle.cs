/*
 * Rotates an image by Angle degrees around its centre, either into a canvas of the same size or
 * into one enlarged to fit the rotated bounds. Each output pixel is mapped back into the source by
 * the inverse rotation and sampled there with bilinear, bicubic or nearest-neighbour
 * interpolation. Pixels that land outside the source get the fill colour, or zero in every channel
 * when Transparent is set. Save writes the settings as a separator-joined string, Open reads them
 * back in the same order, and Clone copies a filter through that round trip.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Imaging;

namespace RenleZa
{
    public class RotateByAngle : Filter
    {
        private InterpolationMode method;
        private float angle;
        private bool keepSize;
        private Color fillColor;
        private bool transparent;
 

        public override void Init()
        {
            effectType = EffectType.RotateByAngle;
            Angle = 0;
            KeepSize = false;
            FillColor = Color.White;
            Method = InterpolationMode.Bilinear;
            Transparent = true;
        }

        public override IFilter Clone()
        {
            // The copy goes through Save and Open, so the clone holds exactly what the saved
            // string keeps.
            RotateByAngle rba = new RotateByAngle();
            string sSave = Save();
            rba.Open(sSave);
            return rba;
        }

        public override void Open(string file)
        {
            string[] contents = filterIO.Split(file);
            int iIndex = 0;
            // Fields are read in the order Save writes them; Angle is parsed with the invariant
            // culture so the decimal point does not depend on the machine's locale. Malformed
            // values or fewer than four parts make the parse or the array access throw.
            Angle = float.Parse(contents[iIndex++], System.Globalization.NumberFormatInfo.InvariantInfo);
            KeepSize = bool.Parse(contents[iIndex++]);
            FillColor = FilterIO.StringToColor(contents[iIndex++]);
            // The stored int is cast back without checking that it names a defined mode; any mode
            // without its own case in Apply falls to bilinear.
            Method = (InterpolationMode)(int.Parse(contents[iIndex++]));
            // Strings without a fifth part leave Transparent at its current value.
            if (contents.Length > 4)
            {
                Transparent = bool.Parse(contents[iIndex++]);
            }
        }

        public override string Save()
        {
            // Five values interleaved with four separators, in the order Open expects.
            string[] ss = new string[9];
            ss[0] = filterIO.SaveFloat1(Angle, 4);
            ss[1] = filterIO.SEPERATOR;
            ss[2] = filterIO.SaveBool1(KeepSize);
            ss[3] = filterIO.SEPERATOR;
            ss[4] = filterIO.SaveColor1(FillColor);
            ss[5] = filterIO.SEPERATOR;
            ss[6] = ((int)Method).ToString();
            ss[7] = filterIO.SEPERATOR;
            ss[8] = filterIO.SaveBool1(Transparent);

            return string.Concat(ss);
        }


        public override int GetParamCount()
        {
            // SetParam maps these 36 presets to 0, 10, ... 350 degrees.
            return 36;
        }

        public override int GetParamMainIndex()
        {
            // Preset 4, which SetParam maps to 40 degrees.
            return 4;
        }

        public override void SetParam(int index)
        {
            Angle = index * 10;
        }

        public override string GetParamName(int language, int index)
        {
            // Sets Angle as a side effect before building the name.
            SetParam(index);
            return LP.Text(language, LanguageItem.Angle) + " = " + Angle.ToString();
        }

        public RotateByAngle()
        {
            Init();
        }

        /// <summary>
        /// Angle 逆时针旋转角度
        /// </summary>
        public float Angle
        {
            get { return angle; }
            // The remainder keeps the sign, so 725 becomes 5, -370 becomes -10 and 360 becomes 0.
            set { angle = value % 360; }
        }

        public InterpolationMode Method
        {
            get { return method; }
            set { method = value; }
        }

        public bool KeepSize
        {
            get { return keepSize; }
            set { keepSize = value; }
        }

        public bool Transparent
        {
            get { return transparent; }
            set { transparent = value; }
        }

        public Color FillColor
        {
            get { return fillColor; }
            set { fillColor = value; }
        }

        public unsafe override Bitmap Apply(Bitmap srcImg)
        {
            int w1 = srcImg.Width;
            int h1 = srcImg.Height;
            // Zero, including any multiple of 360 reduced by the setter, returns a plain copy with
            // no resampling or resizing.
            if (angle == 0)
            {
                return MyImage.Clone(srcImg);
            }

            // The angle is negated because the loops below map output pixels back to the source,
            // which needs the inverse rotation.
            double dt = -angle * Math.PI / 180;
            double ct = Math.Cos(dt);
            double st = Math.Sin(dt);

            double w2, h2;
            int w, h;
            // Half sizes of the source; they are the rotation centre and also shift sampled points
            // back into source coordinates.
            double ax = w1 / 2d;
            double ay = h1 / 2d;
            if (keepSize)
            {
                // With KeepSize the output has the source's half extents, so rotated corners are
                // cropped.
                w2 = ax;
                h2 = ay;
                w = w1;
                h = h1;
            }
            else
            {
                // These are the rotated corners of the quarter rectangle from the centre to (ax,
                // ay). Because the full rectangle is symmetric about the centre, their spread is
                // half the rotated bounding box, ax*|cos| + ay*|sin|. For a 200x100 image at 90
                // degrees, ax = 100 and ay = 50 give w2 = 50 and h2 = 100.
                double x0 = ax * ct;
                double y0 = ax * st;
                double x1 = ax * ct - ay * st;
                double y1 = ax * st + ay * ct;
                double x2 = -ay * st;
                double y2 = ay * ct;
                double x3 = 0;
                double y3 = 0;

                w2 = Math.Max(Math.Max(x0, x1), Math.Max(x2, x3)) - Math.Min(Math.Min(x0, x1), Math.Min(x2, x3));
                h2 = Math.Max(Math.Max(y0, y1), Math.Max(y2, y3)) - Math.Min(Math.Min(y0, y1), Math.Min(y2, y3));

                // Rounds the doubled half extents to the nearest pixel, so the 200x100 example
                // becomes 100x200.
                w = (int)(w2 * 2 + 0.5);
                h = (int)(h2 * 2 + 0.5);
            }

            Color fc;
            if (transparent) fc = Color.FromArgb(0, 255, 255, 255);
            else fc = this.fillColor;
            // The canvas colour does not survive, because the loops below write every output pixel
            // either with a sample or with the fill bytes.
            Bitmap product = MyImage.NewImage(w, h, fc, srcImg.HorizontalResolution, srcImg.VerticalResolution);

            // Both bitmaps are locked as 32bpp ARGB, so each pixel is 4 bytes in B, G, R, A order;
            // that is why channel 2 is red and channel 0 is blue throughout.
            BitmapData srcData = srcImg.LockBits(new Rectangle(0, 0, w1, h1), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            BitmapData productData = product.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

            // The source is addressed by row, so it needs the full stride; the output pointer
            // walks pixel by pixel, so it only needs the padding left at the end of each row.
            int srcOffset = srcData.Stride;
            int productOffset = productData.Stride - w * 4;

            byte fillR, fillG, fillB, fillA;
            if (transparent)
            {
                fillR = 0;
                fillG = 0;
                fillB = 0;
                fillA = 0;
            }
            else
            {
                fillR = fillColor.R;
                fillG = fillColor.G;
                fillB = fillColor.B;
                fillA = fillColor.A;
            }

            byte* src = (byte*)(srcData.Scan0.ToPointer());
            byte* product1 = (byte*)(productData.Scan0.ToPointer());

            switch (method)
            {
                default:
                case InterpolationMode.Bilinear:
                    {
                        int hh = h1 - 1;
                        int ww = w1 - 1;
                        // Output coordinates start at minus the half extents, which puts (0, 0) at
                        // the output centre, and they step by one pixel.
                        double y = -h2;
                        for (int i = 0; i < h; i++)
                        {
                            double x = -w2;
                            for (int j = 0; j < w; j++)
                            {
                                // Inverse rotation of the centred output point, shifted by the
                                // source half sizes into source pixel coordinates.
                                float u = (float)(ct * x + st * y + ax);
                                float v = (float)(-st * x + ct * y + ay);
                                int x1 = (int)u;
                                int y1 = (int)v;
                                // The test is made on truncated coordinates, so a point a fraction
                                // of a pixel left of or above the edge still counts as inside row
                                // or column 0.
                                if (x1 < 0 || y1 < 0 || x1 >= w1 || y1 >= h1)
                                {
                                    product1[2] = fillR;
                                    product1[1] = fillG;
                                    product1[0] = fillB;
                                    product1[3] = fillA;
                                }
                                else
                                {
                                    // On the last column or row the neighbour is the pixel itself,
                                    // so the 2x2 neighbourhood never reads outside the source.
                                    int x2 = x1 == ww ? x1 : x1 + 1;
                                    int y2 = y1 == hh ? y1 : y1 + 1;

                                    float ox = u - x1;
                                    // Truncation goes toward zero, so u in (-1, 0) gives x1 = 0
                                    // with a negative fraction; clamping it makes such points take
                                    // the edge pixel.
                                    if (ox < 0) ox = 0f;
                                    float ox1 = 1 - ox;

                                    float oy = v - y1;
                                    if (oy < 0) oy = 0f;
                                    float oy1 = 1 - oy;

                                    byte* p00 = src + y1 * srcOffset;
                                    byte* p01 = p00;

                                    byte* p10 = src + y2 * srcOffset;
                                    byte* p11 = p10;
                                    p00 += x1 * 4;
                                    p01 += x2 * 4;
                                    p10 += x1 * 4;
                                    p11 += x2 * 4;

                                    byte vv;
                                    byte vv1;

                                    // Each channel blends horizontally on both rows, truncating to
                                    // a byte, and then blends vertically. With ox = 0.25, p00 =
                                    // 100 and p01 = 200, vv = 0.75 * 100 + 0.25 * 200 = 125.
                                    vv = (byte)(ox1 * p00[2] + ox * p01[2]);
                                    vv1 = (byte)(ox1 * p10[2] + ox * p11[2]);
                                    product1[2] = (byte)(oy1 * vv + oy * vv1);

                                    vv = (byte)(ox1 * p00[1] + ox * p01[1]);
                                    vv1 = (byte)(ox1 * p10[1] + ox * p11[1]);
                                    product1[1] = (byte)(oy1 * vv + oy * vv1);

                                    vv = (byte)(ox1 * p00[0] + ox * p01[0]);
                                    vv1 = (byte)(ox1 * p10[0] + ox * p11[0]);
                                    product1[0] = (byte)(oy1 * vv + oy * vv1);

                                    vv = (byte)(ox1 * p00[3] + ox * p01[3]);
                                    vv1 = (byte)(ox1 * p10[3] + ox * p11[3]);
                                    product1[3] = (byte)(oy1 * vv + oy * vv1);
                                }

                                x++;
                                product1 += 4;
                            }
                            y++;
                            product1 += productOffset;
                        }
                    }
                    break;

                case InterpolationMode.HighQualityBicubic:
                case InterpolationMode.Bicubic:
                    {
                        int hh = h1 - 1;
                        int ww = w1 - 1;

                        double y = -h2;
                        for (int i = 0; i < h; i++)
                        {
                            double x = -w2;
                            for (int j = 0; j < w; j++)
                            {
                                float u = (float)(ct * x + st * y + ax);
                                float v = (float)(-st * x + ct * y + ay);
                                int x1 = (int)u;
                                int y1 = (int)v;
                                if (x1 < 0 || y1 < 0 || x1 >= w1 || y1 >= h1)
                                {
                                    product1[2] = fillR;
                                    product1[1] = fillG;
                                    product1[0] = fillB;
                                    product1[3] = fillA;
                                }
                                else
                                {
                                    float ox = u - x1;
                                    float oy = v - y1;

                                    float r = 0f;
                                    float g = 0f;
                                    float b = 0f;
                                    float a = 0f;

                                    // Sums a 4x4 neighbourhood, rows y1-1..y1+2 and columns
                                    // x1-1..x1+2, each weighted by the product of the vertical and
                                    // horizontal kernel values.
                                    for (int ii = -1; ii < 3; ii++)
                                    {
                                        float ku = Interpolation.BiCubicKernel(oy - ii);
                                        int jj = y1 + ii;
                                        // Neighbour rows and columns past the edge are clamped to
                                        // the border, which repeats the edge pixels.
                                        if (jj < 0) jj = 0;
                                        if (jj > hh) jj = hh;

                                        for (int k = -1; k < 3; k++)
                                        {
                                            float uu = ku * Interpolation.BiCubicKernel(k - ox);
                                            int xx = x1 + k;
                                            if (xx < 0) xx = 0;
                                            if (xx > ww) xx = ww;

                                            byte* P3 = src + jj * srcOffset + xx * 4;

                                            r += uu * P3[2];
                                            g += uu * P3[1];
                                            b += uu * P3[0];
                                            a += uu * P3[3];
                                        }
                                    }

                                    // The weighted sums are cast straight to bytes, with no
                                    // rounding step.
                                    product1[2] = (byte)r;
                                    product1[1] = (byte)g;
                                    product1[0] = (byte)b;
                                    product1[3] = (byte)a;

                                }
                                x++;
                                product1 += 4;
                            }
                            y++;
                            product1 += productOffset;
                        }
                    }
                    break;

                case InterpolationMode.NearestNeighbor:
                    {
                        double y = -h2;

                        for (int i = 0; i < h; i++)
                        {
                            double x = -w2;
                            for (int j = 0; j < w; j++)
                            {
                                // Truncating toward zero selects the pixel that contains the
                                // mapped point for non-negative coordinates.
                                int x1 = (int)(ct * x + st * y + ax);
                                int y1 = (int)(-st * x + ct * y + ay);

                                if (x1 < 0 || y1 < 0 || x1 >= w1 || y1 >= h1)
                                {
                                    product1[2] = fillR;
                                    product1[1] = fillG;
                                    product1[0] = fillB;
                                    product1[3] = fillA;
                                }
                                else
                                {

                                    byte* p1 = src + y1 * srcOffset + x1 * 4;

                                    product1[2] = p1[2];
                                    product1[1] = p1[1];
                                    product1[0] = p1[0];
                                    product1[3] = p1[3];
                                }
                                x++;
                                product1 += 4;
                            }
                            y++;
                            product1 += productOffset;
                        }
                    }
                    break;
            }

            // Both bitmaps must be unlocked before the new bitmap is returned and used.
            product.UnlockBits(productData);
            srcImg.UnlockBits(srcData);
            return product;

        }
    }
}
