/*
 * Paints a ruler strip for the document view, horizontal or vertical, with tick marks and labels
 * in pixels, inches or centimetres that follow the current zoom and scroll position. Each paint
 * reads the scale, the picture box's virtual location and the current node's selection from the
 * document. It shades the selection's extent orange and draws a marker line at Pos. Setting Doc,
 * RulerUnits, Pos or Horizontal triggers a repaint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using RenleZa;

namespace Velnefen {
	public class HRuler : Control {
		Document doc;
		bool horizontal = true;
		int pos;
		int rulerUnits;
		float scale = 100;
		bool selected = false;
		Point virtualLocation = new Point(0, 0);
		RectangleF selection = new RectangleF(0, 0, 0, 0);

		Font font8 = Fonts.GetSegoeUI(7.8f);
		Font font9 = Fonts.GetSegoeUI(9);
		Color bgColor = Color.FromArgb(255, 255, 255);
		Pen orangePen = new Pen(Settings.ORANGE, 1);
		Pen whitePen = new Pen(Color.White);
		readonly SolidBrush orangeBrush = new SolidBrush(Settings.ORANGE);
		System.ComponentModel.Container components = null;

		public HRuler() {
			InitializeComponent();

			(new SortTabIndex()).Sort(this);

			// With Opaque and UserPaint set, no background is painted for the control, so OnPaint
			// clears the whole area itself. Double buffering keeps redraws from flickering.
			SetStyle(ControlStyles.UserPaint |
					 ControlStyles.Opaque |
					 ControlStyles.ResizeRedraw |
					 ControlStyles.AllPaintingInWmPaint |
					 ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.Name = "HRuler";
			this.Size = new System.Drawing.Size(436, 24);
		}

		public int Language {
			set {
			}
		}

		[System.ComponentModel.Browsable(false)]
		public Document Doc {
			set {
				doc = value;
				Refresh();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public int RulerUnits {
			set {
				rulerUnits = value;
				Refresh();
			}
		}

		[System.ComponentModel.Browsable(false)]
		public int Pos {
			get {
				return pos;
			}
			set {
				pos = value;
				if (doc != null && doc.lm.layer != null) {
					selection = doc.lm.node.selection;
				}
				Refresh();
			}
		}

		public bool Horizontal {
			get {
				return horizontal;
			}
			set {
				horizontal = value;
				Refresh();
			}
		}

		protected override void OnPaint(PaintEventArgs pe) {
			Graphics g = pe.Graphics;
			try {
				float a, s;  // a = actual increment; s = increment shown on ruler (in user units)
				if (doc == null) {
					virtualLocation.X = 0;
					virtualLocation.Y = 0;
					scale = 100;
					selected = false;
				} else {
					MyPictureBox picMain = doc.form.picMain;
					virtualLocation = picMain.VirtualLocation;
					scale = doc.Scale;
					selected = doc.lm.node.selected;
					selection = doc.lm.node.selection;
				}
				// Above 100% the marker is as thick as one image pixel: 400 gives a 4-pixel pen.
				orangePen.Width = scale > 100 ? scale / 100 : 1;

				a = 10; // pixel
				s = 1;
				if (rulerUnits == 0) {
					#region "px"
					// From 1000% up, each tick is one image pixel (1000 gives a = 10). At the
					// listed zoom steps, s is chosen to keep a near 10: 300 gives s 3 and a 9, and
					// 60 gives s 15 and a 9. Otherwise ticks are 10 screen pixels apart and s =
					// 1000/scale, so 50% gives 20.
					if (scale >= 1000) {
						a = scale / 100;
						s = 1;
					} else if (scale == 300 || scale == 400 || scale == 600 || scale == 800) {
						// factor 
						if (scale == 300 || scale == 400) {
							s = 3;
						} else if (scale == 600 || scale == 800) {
							s = 2;
						}
						a = s * scale / 100;
					} else if (scale == 30 || scale == 60 || scale == 70 || scale == 80 || scale == 90) {
						// factor 
						if (scale == 30) {
							s = 30;
						} else if (scale == 60) {
							s = 15;
						} else {
							s = 10;
						}
						a = s * scale / 100;
					} else {
						a = 10; // pixel
						s = 1000 / scale;
					}
					#endregion
				} else if (rulerUnits == 1 || rulerUnits == 2) {
					#region "inch , cm"
					float dpi = 180; // inch
					if (doc != null) {
						dpi = horizontal ? doc.HorizontalResolution : doc.VerticalResolution;
					}
					// a is screen pixels per tenth of an inch, or per millimetre after the /2.54
					// for cm; dpi falls back to 180 without a document. Ticks that are too dense
					// are grouped by 100, 50, 25 or 10. At 72 dpi and 50%, a is 3.6, below 5, so
					// each tick becomes 36 pixels and 1 unit.
					a = dpi * scale / 1000;
					s = 0.1f;
					if (rulerUnits == 2) {
						a /= 2.54f;
					}
					if (a < 0.2) {
						a *= 100;
						s *= 100;
					} else if (a < 0.5) {
						a *= 50;
						s *= 50;
					} else if (a < 1) {
						a *= 25;
						s *= 25;
					} else if (a < 5) {
						a *= 10;
						s *= 10;
					}
					#endregion
				}


				g.Clear(bgColor);

				Rectangle r = ClientRectangle;

				if (horizontal) {
					// The first r.Height pixels form the corner square holding the unit label, so
					// all positions start after it.
					float left = r.Left + r.Height + virtualLocation.X + selection.X;
					if (selected) {
						g.FillRectangle(orangeBrush, left, r.Top, selection.Width, r.Height);
					}
					if (doc != null) {
						// Inside the orange band the marker is drawn white so it stays visible.
						if (selected && r.Left + r.Height + pos >= left && r.Left + r.Height + pos <= left + selection.Width) {
							whitePen.Width = orangePen.Width;
							g.DrawLine(whitePen, r.Left + r.Height + pos, r.Top, r.Left + r.Height + pos, r.Top + r.Height);
						} else {
							g.DrawLine(orangePen, r.Left + r.Height + pos, r.Top, r.Left + r.Height + pos, r.Top + r.Height);
						}
					}

					// x is the first tick's offset, and k keeps major ticks on multiples of 10
					// while scrolling. With X = -25 and a = 10, x = -5 (the C# remainder keeps the
					// sign), the first tick is tick 2 and k = -2. So j = 8 is tick 10 and gets a
					// full-height, labelled mark.
					float x = virtualLocation.X % a;
					int k = (int)((virtualLocation.X - x) / a) % 10;

					int count = (int)(r.Width / a);
					for (int j = 0; j < count; j++) {
						int hTick = r.Height / 4;
						if ((j - k) % 10 == 0) {
							hTick = r.Height;
						} else if ((j - k) % 5 == 0) {
							hTick = r.Height / 2;
						}

						left = (int)(r.Left - 1 + r.Height + x + j * a);
						g.DrawLine(Pens.Black, left, r.Top, left, r.Top + hTick);
						// Above 3000% every tick is labelled, not only every tenth.
						if ((j - k) % 10 == 0 || scale > 3000) {
							// Labels that would fall in the corner square are skipped.
							if (left > r.Height) {
								g.DrawString((((-virtualLocation.X + x) / a + j) * s).ToString("F0"), font8, Brushes.Black, left + 1, r.Top + r.Height / 4);
							}
						}
					}

					g.DrawString(rulerUnits == 0 ? "px" : rulerUnits == 1 ? "in" : "cm", font9, Brushes.Black, r.Left - (rulerUnits == 2 ? 1 : 0), r.Top + 1);
					g.DrawLine(Pens.Black, r.Left + r.Height - 1, r.Bottom - 1, r.Right, r.Bottom - 1);
				} else {
					// The vertical ruler has no corner square, and its labels are stacked one
					// character per 10 pixels.
					float top = r.Top + virtualLocation.Y + selection.Y;
					if (selected) {
						g.FillRectangle(orangeBrush, r.Left, top, r.Width, selection.Height);
					}
					if (doc != null) {
						if (selected && r.Top + pos >= top && r.Top + pos <= top + selection.Height) {
							whitePen.Width = orangePen.Width;
							g.DrawLine(whitePen, r.Left, r.Top + pos, r.Left + r.Width, r.Top + pos);
						} else {
							g.DrawLine(orangePen, r.Left, r.Top + pos, r.Left + r.Width, r.Top + pos);
						}
					}
					g.DrawLine(Pens.Black, r.Right - 1, r.Top, r.Right - 1, r.Bottom);

					float y = virtualLocation.Y % a;
					int k = (int)((virtualLocation.Y - y) / a) % 10;

					int count = (int)(r.Height / a);
					for (int j = 0; j < count; j++) {
						int hTick = r.Width / 4;
						if ((j - k) % 10 == 0) {
							hTick = r.Width;
						} else if ((j - k) % 5 == 0) {
							hTick = r.Width / 2;
						}

						top = (int)(r.Top - 1 + y + j * a);
						g.DrawLine(Pens.Black, r.Left, top, r.Left + hTick, top);
						if ((j - k) % 10 == 0 || (scale > 3000 && top > r.Height)) {
							String s1 = (((-virtualLocation.Y + y) / a + j) * s).ToString("F0");
							for (int i = 0; i < s1.Length; i++) {
								g.DrawString(s1.Substring(i, 1), font8, Brushes.Black, r.Left + r.Width * 11 / 24, top + i * 10);
							}
						}
					}
				}
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
	}
}
