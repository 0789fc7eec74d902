using System;
using System.Drawing;
using System.Windows.Forms;
using AdobeColorPicker;
using EventHandler = System.EventHandler;

namespace RenleZa.Controls
{
	/// <summary>
	/// A colour button and an eyedropper side by side. The colour button opens the colour picker
	/// dialog; the eyedropper lets the user click anywhere on the screen to take that colour.
	/// </summary>
	public class ColorAndPicker : UserControl
	{
		private ButtonColor btnColor = new ButtonColor();
		private ButtonPick btnPick = new ButtonPick();
		private StaticVariables staticVariables;
		private bool picking;

		public event EventHandler ColorChanged;

		public ColorAndPicker()
		{
			this.Size = new Size(62, 30);
			btnColor.Location = new Point(0, 1);
			btnPick.Location = new Point(32, 1);
			btnColor.Click += new EventHandler(btnColor_Click);
			btnPick.Click += new EventHandler(btnPick_Click);
			this.Controls.Add(btnColor);
			this.Controls.Add(btnPick);
		}

		public void Init(StaticVariables staticVariables)
		{
			this.staticVariables = staticVariables;
		}

		public Color Color
		{
			get { return btnColor.BackColor; }
			set
			{
				if (btnColor.BackColor == value) return;
				btnColor.BackColor = value;
				if (ColorChanged != null) ColorChanged(this, EventArgs.Empty);
			}
		}

		public bool ColorButtonVisible
		{
			get { return btnColor.Visible; }
			set { btnColor.Visible = value; }
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			using (ColorPickerForm form = new ColorPickerForm(Color, staticVariables))
			{
				if (form.ShowDialog() == DialogResult.OK) Color = form.PrimaryColor;
			}
		}

		private void btnPick_Click(object sender, EventArgs e)
		{
			picking = true;
			this.Capture = true;
			this.Cursor = Cursors.Cross;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!picking) return;
			// Any button ends pick mode; only the left one takes the colour.
			picking = false;
			this.Capture = false;
			this.Cursor = Cursors.Default;
			if (e.Button == MouseButtons.Left) Color = ScreenColor(PointToScreen(e.Location));
		}

		internal static Color ScreenColor(Point p)
		{
			using (Bitmap bm = new Bitmap(1, 1))
			{
				using (Graphics g = Graphics.FromImage(bm))
					g.CopyFromScreen(p, Point.Empty, new Size(1, 1));
				return Color.FromArgb(255, bm.GetPixel(0, 0));
			}
		}
	}
}
