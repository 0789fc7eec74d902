/*
 * Lets the user pick a colour in a dialog, keeping an RGB colour and a separate
 * hue/saturation/brightness triple in step. Mouse input on the square and strip turns positions
 * from 0 to 1 into a colour through ColorAt for the current draw style. SetColor stores the
 * colour, recomputes HSV when asked, and calls UpdateControls, which refreshes the number boxes,
 * hex text and new-colour panel and then redraws both bitmaps through RenderSquare. Position is
 * the inverse of ColorAt, so the markers and the redrawn square follow the stored colour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AdobeColorPicker
{
	/// <summary>
	/// Colour picker dialog: a strip for one component (chosen by eDrawStyle: hue, saturation,
	/// brightness, red, green or blue) and a square for the other two, RGB and hex input, and the
	/// old and new colour side by side. PrimaryColor is the colour chosen.
	/// </summary>
	public class frmColorPicker : Form
	{
		private const int SIZE = 256;
		private PictureBox picSquare = new PictureBox();
		private PictureBox picStrip = new PictureBox();
		private Panel panelOld = new Panel();
		private Panel panelNew = new Panel();
		private RadioButton[] radios = new RadioButton[6];
		private NumericUpDown[] numRGB = new NumericUpDown[3];
		private TextBox txtHex = new TextBox();
		protected Button btnOK = new Button();
		protected Button btnCancel = new Button();

		private eDrawStyle drawStyle = eDrawStyle.Hue;
		private Color color = Color.Black;
		// Hue 0..360, saturation and brightness 0..1; kept apart from color so that the hue
		// survives grey colours.
		private float h, s, v;
		/// <summary>
		/// True while UpdateControls writes the number boxes. Without it, setting the red box would
		/// fire numRGB_ValueChanged and call SetColor with the old green and blue values, mixing
		/// old and new colours.
		/// </summary>
		private bool updating;

		public frmColorPicker(Color color)
		{
			InitializeComponent();
			PrimaryColor = color;
		}

		#region Designer
		private void InitializeComponent()
		{
			this.SuspendLayout();
			picSquare.Location = new Point(8, 8);
			picSquare.Size = new Size(SIZE, SIZE);
			picSquare.BorderStyle = BorderStyle.FixedSingle;
			picSquare.SizeMode = PictureBoxSizeMode.StretchImage;
			picSquare.MouseDown += new MouseEventHandler(picSquare_Mouse);
			picSquare.MouseMove += new MouseEventHandler(picSquare_Mouse);
			picSquare.Paint += new PaintEventHandler(picSquare_Paint);
			picStrip.Location = new Point(272, 8);
			picStrip.Size = new Size(24, SIZE);
			picStrip.BorderStyle = BorderStyle.FixedSingle;
			picStrip.SizeMode = PictureBoxSizeMode.StretchImage;
			picStrip.MouseDown += new MouseEventHandler(picStrip_Mouse);
			picStrip.MouseMove += new MouseEventHandler(picStrip_Mouse);
			picStrip.Paint += new PaintEventHandler(picStrip_Paint);
			panelNew.Location = new Point(310, 8);
			panelNew.Size = new Size(70, 30);
			panelOld.Location = new Point(310, 38);
			panelOld.Size = new Size(70, 30);
			this.Controls.AddRange(new Control[] { picSquare, picStrip, panelNew, panelOld });

			string[] names = new string[] { "H", "S", "B", "R", "G", "B" };
			for (int i = 0; i < radios.Length; i++)
			{
				radios[i] = new RadioButton();
				radios[i].Text = names[i];
				radios[i].Tag = (eDrawStyle)i;
				radios[i].Location = new Point(310, 80 + i * 24);
				radios[i].Size = new Size(40, 22);
				radios[i].CheckedChanged += new System.EventHandler(radio_CheckedChanged);
				this.Controls.Add(radios[i]);
			}
			for (int i = 0; i < numRGB.Length; i++)
			{
				numRGB[i] = new NumericUpDown();
				numRGB[i].Maximum = 255;
				numRGB[i].Location = new Point(352, 152 + i * 24);
				numRGB[i].Size = new Size(56, 22);
				numRGB[i].ValueChanged += new System.EventHandler(numRGB_ValueChanged);
				this.Controls.Add(numRGB[i]);
			}
			txtHex.Location = new Point(310, 232);
			txtHex.Size = new Size(98, 22);
			txtHex.Leave += new System.EventHandler(txtHex_Leave);
			this.Controls.Add(txtHex);

			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(130, 274);
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(214, 274);
			this.Controls.Add(btnOK);
			this.Controls.Add(btnCancel);
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(420, 308);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Color";
			radios[0].Checked = true;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Setting it also makes it the "old" colour shown for comparison.
		/// </summary>
		public Color PrimaryColor
		{
			get { return color; }
			set
			{
				// Alpha is forced to 255, so the picker only handles opaque colours.
				panelOld.BackColor = Color.FromArgb(255, value);
				SetColor(Color.FromArgb(255, value), true);
			}
		}

		#region Colour model
		private void SetColor(Color c, bool newHsv)
		{
			color = c;
			if (newHsv)
			{
				float max = Math.Max(c.R, Math.Max(c.G, c.B)) / 255f;
				float min = Math.Min(c.R, Math.Min(c.G, c.B)) / 255f;
				v = max;
				s = max == 0 ? 0 : (max - min) / max;
				// Hue is only recomputed for chromatic colours. A grey such as (128,128,128) gives
				// s = 0, v ≈ 0.5 and keeps the previous hue.
				if (max != min) h = c.GetHue();
			}
			UpdateControls();
		}

		/// <summary>
		/// Converts HSV to RGB through chroma c = v*s. For example, h = 120, s = 1, v = 1 gives hh
		/// = 2, x = 0, and so green (0,255,0).
		/// </summary>
		private static Color FromHsv(float h, float s, float v)
		{
			float c = v * s;
			float hh = (h % 360) / 60f;
			float x = c * (1 - Math.Abs(hh % 2 - 1));
			float r = 0, g = 0, b = 0;
			if (hh < 1) { r = c; g = x; }
			else if (hh < 2) { r = x; g = c; }
			else if (hh < 3) { g = c; b = x; }
			else if (hh < 4) { g = x; b = c; }
			else if (hh < 5) { r = x; b = c; }
			else { r = c; b = x; }
			float m = v - c;
			return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
		}

		/// <summary>
		/// The current colour as strip, x and y positions (0..1) of the current draw style.
		/// </summary>
		private float[] Position()
		{
			switch (drawStyle)
			{
				// The y position is inverted, so the top of the square is full brightness in Hue
				// style.
				case eDrawStyle.Hue: return new float[] { h / 360f, s, 1 - v };
				case eDrawStyle.Saturation: return new float[] { s, h / 360f, 1 - v };
				case eDrawStyle.Brightness: return new float[] { v, h / 360f, 1 - s };
				case eDrawStyle.Red: return new float[] { color.R / 255f, color.B / 255f, 1 - color.G / 255f };
				case eDrawStyle.Green: return new float[] { color.G / 255f, color.B / 255f, 1 - color.R / 255f };
				default: return new float[] { color.B / 255f, color.R / 255f, 1 - color.G / 255f };
			}
		}

		/// <summary>
		/// The colour at strip, x and y (0..1) of the current draw style; with apply it becomes
		/// the current colour.
		/// </summary>
		private Color ColorAt(float strip, float x, float y, bool apply)
		{
			// Clamping lets mouse drags outside the boxes pin the colour at the edge.
			strip = Math.Max(0, Math.Min(1, strip));
			x = Math.Max(0, Math.Min(1, x));
			y = Math.Max(0, Math.Min(1, y));
			float hh = h, ss = s, vv = v;
			Color c;
			switch (drawStyle)
			{
				// Hue is scaled to at most 359.9, so it stays below 360.
				case eDrawStyle.Hue: hh = strip * 359.9f; ss = x; vv = 1 - y; break;
				case eDrawStyle.Saturation: ss = strip; hh = x * 359.9f; vv = 1 - y; break;
				case eDrawStyle.Brightness: vv = strip; hh = x * 359.9f; ss = 1 - y; break;
			}
			switch (drawStyle)
			{
				case eDrawStyle.Red: c = Color.FromArgb((int)(strip * 255), (int)((1 - y) * 255), (int)(x * 255)); break;
				case eDrawStyle.Green: c = Color.FromArgb((int)((1 - y) * 255), (int)(strip * 255), (int)(x * 255)); break;
				case eDrawStyle.Blue: c = Color.FromArgb((int)(x * 255), (int)((1 - y) * 255), (int)(strip * 255)); break;
				default: c = FromHsv(hh, ss, vv); break;
			}
			if (apply)
			{
				bool hsb = drawStyle == eDrawStyle.Hue || drawStyle == eDrawStyle.Saturation || drawStyle == eDrawStyle.Brightness;
				// HSB styles store the chosen triple directly and skip recomputation, so a hue
				// picked at zero saturation is kept. RGB styles let SetColor derive HSV from the
				// colour.
				if (hsb) { h = hh; s = ss; v = vv; }
				SetColor(c, !hsb);
			}
			return c;
		}
		#endregion

		#region Paint and input
		private void UpdateControls()
		{
			updating = true;
			numRGB[0].Value = color.R;
			numRGB[1].Value = color.G;
			numRGB[2].Value = color.B;
			txtHex.Text = color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
			panelNew.BackColor = color;
			updating = false;
			RenderSquare();
		}

		private void RenderSquare()
		{
			float strip = Position()[0];
			const int n = 64;
			// The square is a 64×64 bitmap and the strip is 1×64; StretchImage scales them to the
			// picture boxes.
			Bitmap square = new Bitmap(n, n);
			for (int x = 0; x < n; x++)
				for (int y = 0; y < n; y++)
					square.SetPixel(x, y, ColorAt(strip, x / (n - 1f), y / (n - 1f), false));
			Bitmap bar = new Bitmap(1, n);
			float[] p = Position();
			for (int y = 0; y < n; y++)
				bar.SetPixel(0, y, ColorAt(1 - y / (n - 1f), p[1], p[2], false));
			Image old1 = picSquare.Image, old2 = picStrip.Image;
			picSquare.Image = square;
			picStrip.Image = bar;
			// The old bitmaps are disposed only after the new ones are assigned.
			if (old1 != null) old1.Dispose();
			if (old2 != null) old2.Dispose();
		}

		private void picSquare_Paint(object sender, PaintEventArgs e)
		{
			float[] p = Position();
			int x = (int)(p[1] * (picSquare.Width - 1)), y = (int)(p[2] * (picSquare.Height - 1));
			e.Graphics.DrawEllipse(Pens.White, x - 5, y - 5, 10, 10);
			e.Graphics.DrawEllipse(Pens.Black, x - 6, y - 6, 12, 12);
		}

		private void picStrip_Paint(object sender, PaintEventArgs e)
		{
			int y = (int)((1 - Position()[0]) * (picStrip.Height - 1));
			e.Graphics.DrawRectangle(Pens.Black, 0, y - 2, picStrip.Width - 1, 4);
		}

		private void picSquare_Mouse(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			ColorAt(Position()[0], e.X / (float)(picSquare.Width - 1), e.Y / (float)(picSquare.Height - 1), true);
		}

		private void picStrip_Mouse(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			float[] p = Position();
			ColorAt(1 - e.Y / (float)(picStrip.Height - 1), p[1], p[2], true);
		}

		private void radio_CheckedChanged(object sender, System.EventArgs e)
		{
			RadioButton radio = (RadioButton)sender;
			// CheckedChanged also fires on the radio being unchecked; only the newly checked one
			// changes the style.
			if (!radio.Checked) return;
			drawStyle = (eDrawStyle)radio.Tag;
			RenderSquare();
		}

		private void numRGB_ValueChanged(object sender, System.EventArgs e)
		{
			if (updating) return;
			SetColor(Color.FromArgb((int)numRGB[0].Value, (int)numRGB[1].Value, (int)numRGB[2].Value), true);
		}

		private void txtHex_Leave(object sender, System.EventArgs e)
		{
			int rgb;
			// Color.FromArgb(int) takes alpha from the top byte, so it is replaced by 255. For
			// example, "#FF8000" gives (255,128,0). Text that does not parse, including values too
			// long for an int, is overwritten with the current colour.
			if (int.TryParse(txtHex.Text.Trim().TrimStart('#'), System.Globalization.NumberStyles.HexNumber, null, out rgb))
				SetColor(Color.FromArgb(255, Color.FromArgb(rgb)), true);
			else
				UpdateControls();
		}
		#endregion
	}
}
