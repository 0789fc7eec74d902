/*
 * Renders a text string as large capital letters that fill the picture, each glyph filled with the
 * original colour image and laid over a grayscale copy of it. Apply stretches the text across Int1
 * lines and draws three same-size layers: a blurred drop shadow, a coloured outline and the
 * textured letters. It keeps these layers in fields, so a later call with the same text, font,
 * line count, outline colour and size only redoes the grayscale base. SetParam and OpenCSV write
 * the info values that Apply reads.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using RenleZa;

namespace PopArtLibrary {
    public class TypoEffect : Filter {
        public override void Init() {
            effectType = EffectType.PhotoTextCreator;
            // The shadow layer is filled with near-opaque black and then blurred in Apply.
            shadowBrush.Color = Color.FromArgb(224, 0, 0, 0);
            // Apply reads the first int as the line count, the second as the Grayscale argument,
            // the colour as the outline colour and the string as the text.
            info.Initialize(
                effectType,
                false,
                false,
                true,
                new IntParameter[] {
                    new IntParameter( LanguageItem.RandomOffset, 2, 1, 100, LanguageItem.EffectSize, "" ),
                    new IntParameter( LanguageItem.Opacity, 75, 0, 100, LanguageItem.Intensity, "" ),
                },
                null,
                new ColorParameter[] {
                    new ColorParameter( LanguageItem.Texture, Color.White, LanguageItem.BackgroundColor1 ),
                },
                null );
            info.InitializeString( new StringParameter( LanguageItem.Font, "When Harry met Sally", LanguageItem.TextLarge ),
                Fonts.ArialFontFamilyName, 10, FontStyle.Regular );
        }

        public override void RandomValues() {
            info.RandomValues( rand );
            // Replaces the random line count chosen by info.RandomValues.
            info.Int1 = 1 + Utility.Rand( rand, 10 );
        }

        public override IFilter Clone() {
            return base.Clone( new TypoEffect() );
        }

        /// <summary>
        /// Shared by every glyph path built in Apply.
        /// </summary>
        StringFormat format = new StringFormat();
        Bitmap blurImg = null;
        Bitmap textImg = null;
        Bitmap outlineImg = null;
        public TypoEffect() {
            Init();
        }
        public override void Dispose() {
            DeleteCache();
        }
        public override void OpenCSV( string file ) {
            try {
                if ( !Utility.ValidString( file ) ) return;
                string[] vals = filterIO.Split( file );
                int i = 0;
                // Values are read in a fixed order: line count, grayscale amount, font family,
                // outline colour, text. If parsing fails, the fields already assigned keep their
                // new values and the error is only reported.
                info.Int1 = int.Parse( vals[i++] );
                info.Int2 = int.Parse( vals[i++] );
                FamilyName = vals[i++];
                Color1 = FilterIO.StringToColor( vals[i++] );
                // Turns "<pipe/>" tokens in the stored text back into "|" characters.
                info.String1 = vals[i++].Replace( "<pipe/>", "|" );
            }
            catch ( Exception exc ) {
                MyMsgBox.ErrorBoxDev( exc );
            }
        }
        public string FamilyName {
            get {
                // An empty family name falls back to Arial.
                if ( info.FamilyName.Length > 0 ) {
                    return info.FamilyName;
                }
                else {
                    return Fonts.ArialFontFamilyName;
                }
            }
            set {
                info.FamilyName = value;
            }
        }
        public override int GetParamCount() {
            return 20;
        }
        /// <summary>
        /// The 20 presets pair a line count of 1 to 4 (index / 5 + 1) with a grayscale amount of 0
        /// to 100 in steps of 25. For example, index 12 gives 3 lines and 50.
        /// </summary>
        public override void SetParam( int index ) {
            DeleteCache();
            if ( index < 5 ) {
                info.Int1 = 1;
                info.Int2 = 25 * ( index );
            }
            else if ( index < 10 ) {
                info.Int1 = 2;
                info.Int2 = 25 * ( index - 5 );
            }
            else if ( index < 15 ) {
                info.Int1 = 3;
                info.Int2 = 25 * ( index - 10 );
            }
            else {
                info.Int1 = 4;
                info.Int2 = 25 * ( index - 15 );
            }
        }
        public override string GetParamName( int language, int index ) {
            // Naming a preset applies it to info and clears the cached layers as a side effect.
            SetParam( index );
            return info.TextInt12( language );
        }
        /// <summary>
        /// Gives a relative width for one character: 12 for W and M, 4 for "1", the double quote
        /// and space, 2 for narrow punctuation and I, and 8 for all others.
        /// </summary>
        int GetUnits( string s ) {
            string smallChars = "I!,.|:;'";
            string hyphen = "1\" ";
            if ( s == "W" || s == "M" ) {
                return 12;
            }
            else if ( hyphen.IndexOf( s ) >= 0 ) {
                return 4;
            }
            else if ( smallChars.IndexOf( s ) >= 0 ) {
                return 2;
            }
            else {
                return 8;
            }
        }
        /// <summary>
        /// Width of one unit from the last layer build. It is kept so that the shadow offset stays
        /// right when the cached layers are reused.
        /// </summary>
        float w = 0;
        // The text, font, line count, outline colour and image size the cached layers were drawn with.
        string cacheKey = null;
        /// <summary>
        /// The cached layers are rebuilt only when one of them is missing; Apply runs this when
        /// the text, font, line count, outline colour or image size differ from the cache's.
        /// </summary>
        public void DeleteCache() {
            Utility.DisposeImage( ref blurImg );
            Utility.DisposeImage( ref outlineImg );
            Utility.DisposeImage( ref textImg );
        }
        public override Bitmap Apply( Bitmap srcImg ) {
            int width = srcImg.Width;
            int height = srcImg.Height;
            int lines = info.Int1;
            string text = info.String1;
            // Int2 is left out of the key because it only affects the grayscale base, which is
            // rebuilt on every call.
            string key = text + "|" + info.FamilyName + "|" + lines + "|" + info.Color1.ToArgb() + "|" + width + "x" + height;
            if ( key != cacheKey ) {
                DeleteCache();
                cacheKey = key;
            }
            Bitmap srcGray = ( new Grayscale( info.Int2 ) ).Apply( srcImg );
            ( new GammaCorrection( 140 ) ).Apply( ref srcGray );
            #region Cache
            if ( blurImg == null || textImg == null || outlineImg == null ) {
                Font font = null;
                try {
                    font = Fonts.GetFont( info.FamilyName, 11, FontStyle.Bold, GraphicsUnit.Point, null );
                }
                catch ( Exception err ) {
                    MyMsgBox.ErrorBoxDev( err );
                }
                // With no text or no font, only the grayscale base is returned and the layers stay
                // empty, so the next call tries again.
                if ( text.Length == 0 || font == null ) {
                    return srcGray;
                }
                DeleteCache();
                blurImg = MyImage.NewImage( srcImg );
                Graphics shadowGraphics = Graphics.FromImage( blurImg );
                shadowGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                shadowGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                textImg = MyImage.NewImage( srcImg );
                Graphics textGraphics = Graphics.FromImage( textImg );
                textGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                textGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                outlineImg = MyImage.NewImage( srcImg );
                Graphics outlineGraphics = Graphics.FromImage( outlineImg );
                outlineGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                outlineGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                #region Size
                // Before the gap between letters is added, each character counts as GetUnits
                // units, and each non-space character adds one more. For example, "HI" gives
                // (8+1)+(2+1)=12 units.
                text = text.ToUpper();
                int totalUnits = 0;
                for ( int i = 0; i < text.Length; i++ ) {
                    string chr = text.Substring( i, 1 );
                    totalUnits += GetUnits( chr ) + ( chr != " " ? 1 : 0 );
                }
                // The unit width is chosen so the full text, spread over all lines, fills the
                // width. For "HI" on 1 line of 200 px, w = 200/12 ≈ 16.7.
                w = (float)lines * width / totalUnits;
                float h = Math.Max( 4, (float)height / lines );
                float[] ws = new float[lines];
                for ( int line = 0; line < lines; line++ ) {
                    ws[line] = w;
                }
                int count = 0;
                int lineCount = 0;
                for ( int i = 0; i < text.Length; i++ ) {
                    string chr = text.Substring( i, 1 );
                    int units = GetUnits( chr );
                    // Wraps once the next character's midpoint would pass the right edge. The last
                    // line never wraps, so any extra text overflows it.
                    if ( count * w + units * w / 2 > width && lineCount < lines - 1 ) {
                        // A finished line is stretched to fill the width, but never beyond 1.25
                        // times the base unit width.
                        ws[lineCount] = Math.Min( w * 5 / 4, (float)width / count );
                        lineCount++;
                        count = 0;
                    }
                    // The last character adds no trailing gap, so the last line's stretch is based
                    // on its exact width.
                    if ( i == text.Length - 1 ) {
                        count += units;
                        ws[lineCount] = Math.Min( w * 5 / 4, (float)width / count );
                    }
                    else {
                        count += units + ( chr != " " ? 1 : 0 );
                    }
                }
                #endregion
                // Fills the letters with the untouched colour source, so they show the photo while
                // the background is gray.
                TextureBrush brush = new TextureBrush( srcImg );
                // The outline uses Color1 at half alpha and is at least 3 px wide.
                Pen pen = new Pen( Color.FromArgb( 128, info.Color1.R, info.Color1.G, info.Color1.B ), Math.Max( 3, w / 3 ) );
                pen.LineJoin = LineJoin.Round;
                count = 0;
                lineCount = 0;
                float x = 0;
                float y = 0;
                for ( int i = 0; i < text.Length; i++ ) {
                    string chr = text.Substring( i, 1 );
                    int units = GetUnits( chr );
                    // This repeats the wrap test from the sizing pass, so glyphs break onto the
                    // same lines that ws was computed for.
                    if ( count * w + units * w / 2 > width && lineCount < lines - 1 ) {
                        count = 0;
                        // Each line starts one pixel above the previous line's bottom, so adjacent
                        // lines overlap slightly.
                        y += h - 1;
                        lineCount++;
                    }
                    x = count * ws[lineCount];
                    // Whitespace only advances the position and draws nothing.
                    if ( String.IsNullOrEmpty( chr.Trim() ) ) {
                        count += units;
                        continue;
                    }
                    using ( GraphicsPath gpTemp0 = MyGraphics.GetNormalizedGraphicsPath( chr, font, format, 1000 ) ) {
                        // The glyph is fitted to a box units × the line's unit width wide and one
                        // line high, so each letter is stretched to fill its cell.
                        using ( GraphicsPath gp = ShapeProvider.GetGraphicsPath( gpTemp0, x, y, ws[lineCount] * units, h, 0, false, false, true ) ) {
                            if ( gp != null ) {
                                shadowGraphics.FillPath( shadowBrush, gp );
                                textGraphics.FillPath( brush, gp );
                                outlineGraphics.DrawPath( pen, gp );
                            }
                        }
                    }
                    count += units + 1;
                }
                shadowGraphics.Dispose();
                shadowGraphics = null;
                textGraphics.Dispose();
                textGraphics = null;
                outlineGraphics.Dispose();
                outlineGraphics = null;
                ( new GaussianBlur( 50 ) ).Apply( ref blurImg );
                brush.Dispose();
                brush = null;
                pen.Dispose();
                pen = null;
                font.Dispose();
                font = null;
            }
            #endregion
            Graphics finalGraphics = Graphics.FromImage( srcGray );
            // The shadow is offset down and right by about half and a quarter of a unit width,
            // with minimums of 4 and 2 px. The outline and then the textured letters are drawn on
            // top.
            finalGraphics.DrawImage( blurImg, Math.Max( 4, (int)w / 2 ), Math.Max( 2, (int)w / 4 ) );
            finalGraphics.DrawImage( outlineImg, 0, 0 );
            finalGraphics.DrawImage( textImg, 0, 0 );
            finalGraphics.Dispose();
            finalGraphics = null;
            return srcGray;
        }
    }
}
