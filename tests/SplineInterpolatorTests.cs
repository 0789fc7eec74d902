/*
 * Checks that a curved spline passes exactly through its control points and that, in straight
 * mode, the interpolator interpolates linearly, replaces a point added at a key it already has,
 * and holds the first value below the first key.
 */
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>The curves of Curves and CurvesForm map tones through these control points.</summary>
    public class SplineInterpolatorTests
    {
        [Fact]
        public void CurvePassesThroughItsControlPoints()
        {
            SplineInterpolator s = new SplineInterpolator(true);
            s.Add(0, 0);
            s.Add(128, 200);
            s.Add(255, 255);
            Assert.Equal(200, s.Interpolate(128), 6);
            Assert.Equal(255, s.Interpolate(255), 6);
        }

        [Fact]
        public void StraightSegmentsInterpolateLinearlyAndReplaceARepeatedKey()
        {
            SplineInterpolator s = new SplineInterpolator(false);
            s.Add(0, 0);
            s.Add(100, 50);
            // The second point at key 100 replaces (100, 50), so the segment runs from (0, 0) to
            // (100, 100) and 25 maps to 25.
            s.Add(100, 100);
            Assert.Equal(2, s.Count);
            Assert.Equal(25, s.Interpolate(25), 6);
            Assert.Equal(0, s.Interpolate(-10), 6);
        }
    }
}
