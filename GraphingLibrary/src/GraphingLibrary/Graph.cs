/*
 * Wraps an ExpressionPlotter as a layer filter that draws onto a clone of the input bitmap,
 * leaving the source image unchanged.
 */
namespace GraphingLibrary
{
    using RenleZa;
    using System;
    using System.Drawing;

    public class Graph : Filter
    {
        private ExpressionPlotter expPlotter = null;

        public Graph(ExpressionPlotter expPlotter)
        {
            this.expPlotter = expPlotter;
            this.Init();
        }

        public override IFilter Clone()
        {
            // The clone shares the same plotter instance.
            return new Graph(this.expPlotter);
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            Bitmap bitmap = (Bitmap)srcImg.Clone();
            try
            {
                if (this.expPlotter != null)
                    this.expPlotter.Apply(bitmap);
                // Keeps the copy's resolution equal to the source's.
                bitmap.SetResolution(srcImg.HorizontalResolution, srcImg.VerticalResolution);
            }
            catch (Exception exception)
            {
                // Errors are shown, not rethrown, so the copy is still returned, possibly only
                // partly drawn.
                MyMsgBox.ErrorBox(null, exception, FormMain.staticVariables);
            }
            return bitmap;
        }

        public override void Init()
        {
            this.effectType = EffectType.Layer;
        }
    }
}
