/*
 * Draws one retro shape per DrawShape call by handing off to one of three held filters: colored
 * circles, retro pop circles or retro pop squares. info.List1 fixes the shape (0, 1, otherwise
 * squares) or, with 3 or 4, picks one by a random value per call, and 4 also randomises rotation.
 * The pen's integer and colour settings are copied onto the chosen filter before each draw, so
 * those filters keep the values of the last call.
 */
using System.Drawing;
using RenleZa;

namespace PopArtLibrary
{
    public class RetroPen : MagicPen
    {
        public override IFilter Clone()
		{
			return base.Clone(new RetroPen());
        }
		
		/// <summary>
		/// Created once and reused for every shape drawn.
		/// </summary>
		private ColoredCircles coloredCircles = new ColoredCircles();
		private RetroPopCircles retroPopCircles = new RetroPopCircles(EffectType.MagicPenRetroPopCircles);
		private RetroPopSquares retroPopSquares = new RetroPopSquares();

        public RetroPen()
        {
			Init();
        }

        public override void DrawShape(Graphics g, float x, float y, int w)
        {
            try {
				int num = Utility.Rand(rand, 3);
				// Rotation is random for List1 = 4 and otherwise taken from Bool1.
				bool rotate = info.List1 == 4 ? Utility.Rand(rand, 100) > 50 : info.Bool1;

				if (info.List1 == 0 || ((info.List1 == 3 || info.List1 == 4) && num == 0)) {
					coloredCircles.info.Int1 = info.Int1;
					coloredCircles.info.Int2 = info.Int2;
					coloredCircles.info.Int3 = info.Int3;
					coloredCircles.info.Bool1 = false;
					coloredCircles.info.Bool2 = rotate;
					coloredCircles.info.Color1 = info.Color1;
					coloredCircles.info.Color2 = info.Color2;
					coloredCircles.info.Color3 = info.Color3;
					coloredCircles.info.Color4 = info.Color4;
					coloredCircles.info.Color5 = info.Color5;
					coloredCircles.info.Color6 = info.Color6;
					// Shifting by half the width, with integer division, centres the shape on (x,
					// y).
					coloredCircles.DrawShape(g, null, x - w / 2, y - w / 2, w);
				}
				else if (info.List1 == 1 || ((info.List1 == 3 || info.List1 == 4) && num == 1)) {
					retroPopCircles.info.Int1 = info.Int1;
					retroPopCircles.info.Int2 = info.Int2;
					retroPopCircles.info.Int3 = info.Int3;
					retroPopCircles.info.Bool1 = false;
					retroPopCircles.info.Bool2 = rotate;
					retroPopCircles.info.Color1 = info.Color1;
					retroPopCircles.info.Color2 = info.Color2;
					retroPopCircles.info.Color3 = info.Color3;
					retroPopCircles.info.Color4 = info.Color4;
					retroPopCircles.info.Color5 = info.Color5;
					retroPopCircles.info.Color6 = info.Color6;
					retroPopCircles.DrawShape(g, null, x - w / 2, y - w / 2, w);
				}
				else {
					retroPopSquares.info.Int1 = info.Int1;
					retroPopSquares.info.Bool1 = false;
					// Squares take only Int1, and receive the rotation flag inverted in Bool3.
					retroPopSquares.info.Bool2 = true;
					retroPopSquares.info.Bool3 = !rotate;
					retroPopSquares.info.Color1 = info.Color1;
					retroPopSquares.info.Color2 = info.Color2;
					retroPopSquares.info.Color3 = info.Color3;
					retroPopSquares.info.Color4 = info.Color4;
					retroPopSquares.info.Color5 = info.Color5;
					retroPopSquares.info.Color6 = info.Color6;
					retroPopSquares.DrawShape(g, null, x - w / 2, y - w / 2, w);
				}
            }
            catch {
            }
        }
    }	
}
