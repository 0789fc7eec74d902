using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Velnefen;

namespace ColorSpace
{	
	/// <summary>
	/// Plain holder for hue, saturation and lightness; no range checks or conversions are done
	/// here.
	/// </summary>
	public class HSL
	{
		/// <summary>
		/// Constructor of HSL
		/// </summary>
		public HSL()
		{
			//
			//Initialize  attributes to default
			//
			_h=0.0;
			_s=0.0;
			_l=0.0;
		}

		/// <summary>
		/// Constructor of HSL
		/// </summary>
		public HSL(double h, double s, double l)
		{
			//
			//Initialize  attributes to given values
			//
			this.H = h;
			this.S = s;
			this.L = l;
		}
		/// <summary>
		/// Get or set the H attribute
		/// </summary>
		public double H
		{
			get
			{
				return _h;
			}
			set
			{
				_h = value;
			}
		}

		/// <summary>
		/// Get or set the S attribute
		/// </summary>
		public double S
		{
			get
			{
				return _s;
			}
			set
			{
				_s = value;
			}
		}

		/// <summary>
		/// Get or set the L attribute
		/// </summary>
		public double L
		{
			get
			{
				return _l;
			}
			set
			{
				_l = value;
			}
		}
		double _h;
		double _s;
		double _l;
	}


	
}
