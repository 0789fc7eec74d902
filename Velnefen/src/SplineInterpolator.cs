/*
 * Interpolates y for any x from points kept sorted by x, either piecewise linearly or with a
 * natural cubic spline. PreCompute derives the spline's second derivatives once and caches them in
 * y2 until Add changes the points.
 */
using System;
using System.Collections.Generic;

namespace RenleZa {
    public class SplineInterpolator {
	   private SortedList<double, double> points = new SortedList<double, double>();
	   private double[] y2;
	   private bool curve = true;
	   public SplineInterpolator(bool curve) {
		  this.curve = curve;
	   }
	   public int Count {
		  get {
			 return points.Count;
		  }
	   }
	   public void Add(double x, double y) {
		  // Adding a point at an existing x replaces its y.
		  points[x] = y;
		  y2 = null;
	   }
	   public void Clear() {
		  points.Clear();
	   }
	   public double Interpolate(double x) {
		  if (!curve) {
			 // Scans segments from the right for the first one starting at or below x. An x left
			 // of the first point, or fewer than two points, gives 0; an x beyond the last point
			 // extrapolates the last segment. Points (0,0) and (10,100) give 25 at x = 2.5.
			 for (int i = points.Count - 2; i >= 0; --i) {
				if (x >= points.Keys[i] && i + 1 < points.Count) {
				    return points.Values[i] + (points.Values[i + 1] - points.Values[i]) * (x - points.Keys[i]) / (points.Keys[i+1] - points.Keys[i]);
				}
			 }
			 return 0;
		  } else {
			 if (y2 == null) {
				PreCompute();
			 }
			 IList<double> xs = points.Keys;
			 IList<double> ys = points.Values;
			 int n = ys.Count;
			 int klo = 0;
			 int khi = n - 1;
			 int k;
			 // Binary search for the segment that brackets x; outside the range, the first or last
			 // segment is used.
			 while (khi - klo > 1) {
				k = (khi + klo) >> 1;
				if (xs[k] > x) {
				    khi = k;
				} else {
				    klo = k;
				}
			 }
			 double h = xs[khi] - xs[klo];
			 double a = (xs[khi] - x) / h;
			 double b = (x - xs[klo]) / h;
			 return a * ys[klo] + b * ys[khi] + ((a * a * a - a) * y2[klo] + (b * b * b - b) * y2[khi]) * (h * h) / 6;
		  }
	   }
	   private void PreCompute() {
		  int n = points.Count;
		  double[] u = new double[n];
		  double p, sig;
		  IList<double> xs = points.Keys;
		  IList<double> ys = points.Values;
		  y2 = new double[n];
		  // Zero second derivatives at both ends make the spline natural, so with only two points
		  // it reduces to a straight line.
		  u[0] = 0;
		  y2[0] = 0;
		  // Forward sweep of the tridiagonal system; the loop after it does the back-substitution.
		  for (int i = 1; i < n - 1; ++i) {
			 double d = xs[i + 1] - xs[i - 1];
			 sig = (xs[i] - xs[i - 1]) / d;
			 p = sig * y2[i - 1] + 2.0;
			 y2[i] = (sig - 1) / p;
			 double r = (ys[i + 1] - ys[i]) / (xs[i + 1] - xs[i]) - (ys[i] - ys[i - 1]) / (xs[i] - xs[i - 1]);
			 u[i] = (6 * r / d - sig * u[i - 1]) / p;
		  }
		  y2[n - 1] = 0;
		  for (int k = n - 2; k >= 0; --k) {
			 y2[k] = y2[k] * y2[k + 1] + u[k];
		  }
	   }
    }
}
