using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Slider with its name on the left, the track in the middle (plain, gradient or threshold
	/// style) and the value on the right. ValueChanged fires on every change, SliderMouseUp when
	/// the user lets go of the slider (mouse up, key up or wheel).
	/// </summary>
	public class MyTrackbar : UserControl
	{
		private int minimum = 0;
		private int maximum = 100;
		private int value = 0;
		private string text = "";
		private int labelWidth = -1;
		private bool dragging;

		public Color GradientColor1 = Color.Black;
		public Color GradientColor2 = Color.White;

		public event EventHandler ValueChanged;
		public event EventHandler SliderMouseUp;

		public MyTrackbar()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor, true);
			this.Size = new Size(300, 28);
		}

		#region Properties
		public int Minimum
		{
			get { return minimum; }
			set { minimum = value; if (maximum < minimum) maximum = minimum; Value = this.value; Invalidate(); }
		}

		public int Maximum
		{
			get { return maximum; }
			set { maximum = value; if (minimum > maximum) minimum = maximum; Value = this.value; Invalidate(); }
		}

		public int Value
		{
			get { return value; }
			set
			{
				int v = Math.Max(minimum, Math.Min(maximum, value));
				if (v == this.value) return;
				this.value = v;
				Invalidate();
				if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
			}
		}

		private bool isGradient;
		public bool IsGradient
		{
			get { return isGradient; }
			set { isGradient = value; Invalidate(); }
		}

		private bool isThreshold;
		public bool IsThreshold
		{
			get { return isThreshold; }
			set { isThreshold = value; Invalidate(); }
		}

		private bool isSelected;
		public bool IsSelected
		{
			get { return isSelected; }
			set { isSelected = value; Invalidate(); }
		}

		private Color backGroundColor = Color.Empty;
		public Color BackGroundColor
		{
			get { return backGroundColor; }
			set { backGroundColor = value; Invalidate(); }
		}
		#endregion

		#region Init
		public void Init(int language, LanguageItem name)
		{
			SetText(LP.Text(language, name), null);
		}

		public void Init(int language, LanguageItem name, int minimum, int maximum, int value)
		{
			Init(LP.Text(language, name), minimum, maximum, value);
		}

		public void Init(int minimum, int maximum, int value)
		{
			Init("", minimum, maximum, value);
		}

		public void Init(string name, int minimum, int maximum, int value)
		{
			Init(name, minimum, maximum, value, null);
		}

		/// <summary>
		/// labels holds the names of all sliders shown together, so that their tracks start at the
		/// same x.
		/// </summary>
		public void Init(string name, int minimum, int maximum, int value, string[] labels)
		{
			this.minimum = Math.Min(minimum, maximum);
			this.maximum = maximum;
			this.value = this.minimum - 1;
			Value = value;
			SetText(name, labels);
		}

		private void SetText(string name, string[] labels)
		{
			this.text = name == null ? "" : name;
			labelWidth = -1;
			if (labels != null)
			{
				using (Graphics g = CreateGraphics())
				{
					foreach (string s in labels)
						if (s != null) labelWidth = Math.Max(labelWidth, (int)g.MeasureString(s, Font).Width + 6);
				}
			}
			Invalidate();
		}
		#endregion

		#region Layout and paint
		private Rectangle TrackRect()
		{
			int lw = labelWidth;
			if (lw < 0)
			{
				using (Graphics g = CreateGraphics())
					lw = text.Length == 0 ? 0 : (int)g.MeasureString(text, Font).Width + 6;
			}
			int vw = TextRenderer.MeasureText(Math.Max(Math.Abs(minimum), Math.Abs(maximum)).ToString() + "-", Font).Width + 4;
			return new Rectangle(lw + 6, Height / 2 - 4, Math.Max(10, Width - lw - vw - 12), 8);
		}

		private int ThumbX(Rectangle track)
		{
			if (maximum == minimum) return track.Left;
			return track.Left + (int)((long)(value - minimum) * track.Width / (maximum - minimum));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Color back = backGroundColor.IsEmpty ? BackColor : backGroundColor;
			if (back.A == 255) g.Clear(back);
			Rectangle track = TrackRect();
			Color fore = isSelected ? SystemColors.HighlightText : ForeColor;
			TextRenderer.DrawText(g, text, Font, new Rectangle(0, 0, track.Left, Height), fore, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			TextRenderer.DrawText(g, value.ToString(), Font, new Rectangle(track.Right + 4, 0, Width - track.Right - 4, Height), fore, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			int x = ThumbX(track);
			if (isGradient)
			{
				using (LinearGradientBrush b = new LinearGradientBrush(new Rectangle(track.X - 1, track.Y, track.Width + 2, track.Height), GradientColor1, GradientColor2, 0f))
					g.FillRectangle(b, track);
			}
			else if (isThreshold)
			{
				// Below the value black, above it white.
				g.FillRectangle(Brushes.Black, track.Left, track.Top, x - track.Left, track.Height);
				g.FillRectangle(Brushes.White, x, track.Top, track.Right - x, track.Height);
			}
			else
			{
				g.FillRectangle(SystemBrushes.ControlLight, track);
				g.FillRectangle(SystemBrushes.Highlight, track.Left, track.Top, x - track.Left, track.Height);
			}
			g.DrawRectangle(SystemPens.ControlDark, track);
			Point[] thumb = new Point[] { new Point(x - 5, track.Bottom + 6), new Point(x + 5, track.Bottom + 6), new Point(x, track.Top + 2) };
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.FillPolygon(Enabled ? (Focused ? SystemBrushes.Highlight : SystemBrushes.ControlDarkDark) : SystemBrushes.ControlDark, thumb);
		}
		#endregion

		#region Mouse and keys
		private void SetFromX(int x)
		{
			Rectangle track = TrackRect();
			if (track.Width <= 0) return;
			Value = minimum + (int)Math.Round((double)(x - track.Left) * (maximum - minimum) / track.Width);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left) return;
			Focus();
			dragging = true;
			SetFromX(e.X);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragging) SetFromX(e.X);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!dragging) return;
			dragging = false;
			if (SliderMouseUp != null) SliderMouseUp(this, EventArgs.Empty);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			Value += Math.Sign(e.Delta);
			if (SliderMouseUp != null) SliderMouseUp(this, EventArgs.Empty);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			int page = Math.Max(1, (maximum - minimum) / 10);
			switch (e.KeyCode)
			{
				case Keys.Left: case Keys.Down: Value--; break;
				case Keys.Right: case Keys.Up: Value++; break;
				case Keys.PageDown: Value -= page; break;
				case Keys.PageUp: Value += page; break;
				case Keys.Home: Value = minimum; break;
				case Keys.End: Value = maximum; break;
				default: return;
			}
			e.Handled = true;
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down ||
				e.KeyCode == Keys.PageDown || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
			{
				if (SliderMouseUp != null) SliderMouseUp(this, EventArgs.Empty);
			}
		}

		protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
		protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
		#endregion
	}
}
