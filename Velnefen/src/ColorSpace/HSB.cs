/*
 * Stores a color as three doubles named H, S and B; each property setter passes its value through
 * Utility.Clamp with the bounds 0 and 1.
 */
using System.Drawing.Imaging;
using Velnefen;
using RenleZa;

namespace ColorSpace
{
	public class HSB
	{
		double h;
		double s;
		double b;
		public HSB()
		{
			h=0;
			s=0;
			b=0;
		}
		/// <summary>
		/// Assigns through the properties, so these arguments are clamped too; the parameterless
		/// constructor writes zeros straight to the fields.
		/// </summary>
		public HSB(double h,double s,double b)
		{
			H=h;
			S=s;
			B=b;
		}
		public double H
		{
			set
			{
				h=Utility.Clamp(value,0d,1d);
			}
			get
			{
				return h;
			}
		}
		public double S
		{
			set
			{
				s=Utility.Clamp(value,0d,1d);
			}
			get
			{
				return s;
			}
		}
		public double B
		{
			set
			{
				b=Utility.Clamp(value,0d,1d);
			}
			get
			{
				return b;
			}
		}
	}
}
