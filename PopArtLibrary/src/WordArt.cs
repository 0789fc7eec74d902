/*
 * Draws text through the WordArtBase ApplyText step, optionally shaped by a clip-art outline. When
 * Bool6 is set, the chosen shape is rendered as a black-on-white mask and used as the source, and
 * it is also painted onto the background in Color5. Bool4 inverts that source first, and Bool5
 * makes the background transparent instead of Color6.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using RenleZa;

namespace PopArtLibrary {
    public class WordArt : WordArtBase {
        public override void Init() {
            effectType = EffectType.WordArt;
            base.InitParams( Color.FromArgb( 255, 102, 0 ), Color.FromArgb( 153, 15, 30 ), Color.FromArgb( 0, 128, 0 ), Color.FromArgb( 22, 68, 153 ), Color.White );
            ClipArtLight.InitClipArt( gp );
            // The shape parameter's range is set from the number of loaded clip-art paths.
            info.intPar[3] = new IntParameter( LanguageItem.Shape, 0, 0, gp.Count - 1, LanguageItem.FileImageSource, "" );
        }
        public override IFilter Clone() {
            // The clone is given the same shape list object.
            return base.Clone( new WordArt( gp ) );
        }
        public WordArt() {
            Init();
        }
        public WordArt( List<GraphicsPath> clipart ) {
            gp = clipart;
            Init();
        }
        public override Bitmap Apply( Bitmap srcImg ) {
            Bitmap textImg = null;
            Bitmap bgImg = MyImage.NewImage( srcImg, info.Bool5 ? MyImage.TransparentColor : info.Color6 );
            Bitmap srcTemp = srcImg;
            if ( info.Bool6 ) {
                // The shape is inset by a margin of one fortieth of width plus height. For
                // example, a 400×300 image gets a 17 px margin.
                int margin = ( srcImg.Width + srcImg.Height ) / 40;
                GraphicsPath gp1 = ShapeProvider.GetGraphicsPath( gp[info.Int4], margin, margin, srcImg.Width - 2 * margin, srcImg.Height - 2 * margin, 0, false, false, false );
                srcTemp = MyImage.NewImage( srcImg, Color.White );
                using ( Graphics g = Graphics.FromImage( srcTemp ) ) {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.FillPath( Brushes.Black, gp1 );
                }
                if ( !info.Bool5 ) {
                    using ( Graphics g = Graphics.FromImage( bgImg ) ) {
                        using ( SolidBrush brush = new SolidBrush( info.Color5 ) ) {
                            g.SmoothingMode = SmoothingMode.AntiAlias;
                            g.FillPath( brush, gp1 );
                        }
                    }
                }
            }
            if ( info.Bool4 ) {
                Bitmap tempInverted = ( new Invert() ).Apply( srcTemp );
                textImg = ApplyText( srcImg, tempInverted, bgImg );
                Utility.DisposeImage( ref tempInverted );
            }
            else {
                textImg = ApplyText( srcImg, srcTemp, bgImg );
            }
            // Only the mask created here is disposed; the caller's bitmap is not.
            if ( !srcTemp.Equals( srcImg ) ) Utility.DisposeImage( ref srcTemp );
            return textImg;
        }
    }
}
