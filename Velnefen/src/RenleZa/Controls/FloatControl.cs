using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa.Controls
{
	/// <summary>
	/// Input box for a number with two decimals, kept between the bounds of SetMinMax.
	/// </summary>
	public class FloatControl : UserControl
	{
		private NumericUpDown numeric = new NumericUpDown();

		public event EventHandler ValueChanged;

		public FloatControl()
		{
			numeric.DecimalPlaces = 2;
			numeric.Dock = DockStyle.Fill;
			numeric.ValueChanged += new EventHandler(numeric_ValueChanged);
			this.Controls.Add(numeric);
			this.Size = new Size(100, numeric.PreferredHeight);
		}

		public void SetMinMax(int minimum, int maximum)
		{
			numeric.Minimum = minimum;
			numeric.Maximum = maximum;
		}

		public float Value
		{
			get { return (float)numeric.Value; }
			set { numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, (decimal)value)); }
		}

		private void numeric_ValueChanged(object sender, EventArgs e)
		{
			if (ValueChanged != null) ValueChanged(this, e);
		}
	}
}
