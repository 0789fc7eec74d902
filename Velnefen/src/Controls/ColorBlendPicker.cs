/*
 * Draws a gradient-stop strip and lets the user edit it with the mouse. The first and last colors
 * are swatches at the two ends. Each inner stop from 1 to count-2 is a narrow swatch with an arrow
 * above it and a tick on a 0–100 ruler below it. MouseDown hit-tests an arrow and stores its index
 * in trackMode, MouseMove drags that stop, and MouseUp ends the drag. A click without a drag
 * either nudges the nearest stop or opens the shared color dialog. The colors and positions arrays
 * are parallel, and only the first count entries are used.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;
using System.Resources;
using RenleZa;

namespace Velnefen.Controls
{
	public class ColorBlendPicker : System.Windows.Forms.Control
	{
		private const int MAX_COUNT = 20;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Index of the stop most recently moved or recolored.
		/// </summary>
		private int p1=0;

		private System.Drawing.Bitmap arrow;
		public event System.EventHandler ColorChanged;
		public event System.EventHandler PositionChanged;
		/// <summary>
		/// Number of stops in use; the last one is drawn at the right end whatever its position
		/// value.
		/// </summary>
		private int count=10;

		private System.Drawing.Color[] colors=new System.Drawing.Color[ColorBlendPicker.MAX_COUNT];
		public float[] positions=new float[ColorBlendPicker.MAX_COUNT];
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblPosition;
		private System.Drawing.Font font6=Fonts.GetMicrosoftSansSerifFont(6.75f);
		/// <summary>
		/// -1 when idle; otherwise the index of the stop being dragged, which MouseMove updates
		/// when the stop swaps with a neighbour.
		/// </summary>
		private int trackMode=-1;
		/// <summary>
		/// Index the swapped neighbour landed on during the current move, or -1 if no swap
		/// happened.
		/// </summary>
		private int p2=-1;
		/// <summary>
		/// One dialog instance is reused for every color edit and is primed with the clicked color
		/// before each showing.
		/// </summary>
		AdobeColorPicker.frmColorPicker dlg=new AdobeColorPicker.frmColorPicker(Color.Black);
		public ColorBlendPicker()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			SortTabIndex sort=new SortTabIndex();
			sort.Sort(this);
			// DoubleBuffer
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
				ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// Unused slots get alternating white and light gray, so raising W shows
			// distinguishable stops.
			for (int i=0;i<ColorBlendPicker.MAX_COUNT;i++)
			{
				colors[i]=(i%2==0 ? Color.White : Color.LightGray);
			}
			arrow=MyImage.FromResource("Velnefen.Resources.Slider.arrow.png");
		}
		/// <summary>
		/// Values outside 1..MAX_COUNT are ignored without error.
		/// </summary>
		[DefaultValue(10)]
		public int W
		{
			set
			{
				if (value>0 && value<=ColorBlendPicker.MAX_COUNT)
				{
					count=value;
					Invalidate();
				}
			}
			get
			{
				return count;
			}
		}
		public int P1
		{
			get
			{
				return p1;
			}
		}
		public int P2
		{
			get
			{
				return p2;
			}
		}
		/// <summary>
		/// Stores the color fully opaque; an out-of-range index is ignored. This method does not
		/// repaint.
		/// </summary>
		public void SetColor(int index,Color color,float position)
		{
			if (index>=0 && index<ColorBlendPicker.MAX_COUNT)
			{
				colors[index]=Color.FromArgb(255,color);
				positions[index]=position;
			}
		}
		/// <summary>
		/// Out-of-range indexes return white rather than throwing.
		/// </summary>
		public Color GetColor(int index)
		{
			if (index>=0 && index<ColorBlendPicker.MAX_COUNT)
			{
				return Color.FromArgb(255,colors[index]);
			}
			return Color.White;
		}
		public float GetPosition(int index)
		{
			if (index>=0 && index<ColorBlendPicker.MAX_COUNT)
			{
				return positions[index];
			}
			return 0;
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (arrow!=null)
				{
					arrow.Dispose();
				}
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblPosition = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.lblPosition);
			this.panel1.Location = new System.Drawing.Point(64, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(28, 20);
			this.panel1.TabIndex = 0;
			this.panel1.Visible = false;
			// 
			// lblPosition
			// 
			this.lblPosition.AutoSize = true;
			this.lblPosition.Location = new System.Drawing.Point(3, 3);
			this.lblPosition.Name = "lblPosition";
			this.lblPosition.Size = new System.Drawing.Size(20, 13);
			this.lblPosition.TabIndex = 0;
			this.lblPosition.Text = "0.00";
			// 
			// ColorBlendPicker
			// 
			this.Controls.Add(this.panel1);
			this.Name = "ColorBlendPicker";
			this.Size = new System.Drawing.Size(392, 52);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ColorBlendPicker_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ColorBlendPicker_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ColorBlendPicker_MouseUp);
			this.SizeChanged += new System.EventHandler(this.ColorBlendPicker_SizeChanged);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			try
			{
				Graphics g=pe.Graphics;
				Rectangle bounds=this.ClientRectangle;
				float ay=arrow.Height;
				float ax=arrow.Width;
				// height1 is the swatch band's height, and also the side of each square end swatch
				// and the inset of the track from both edges.
				float x=0,height1=bounds.Height-2*ay;
				g.FillRectangle(Brushes.White,this.ClientRectangle.X,this.ClientRectangle.Y+ay+height1,this.Width-1,height1);
				SolidBrush b1=new SolidBrush(Color.White);
				b1.Color=colors[0];
				g.FillRectangle(b1,this.ClientRectangle.X,this.ClientRectangle.Y+ay,height1,height1);
				b1.Color=colors[count-1];
				g.FillRectangle(b1,this.ClientRectangle.Right-height1,this.ClientRectangle.Y+ay,height1,height1);
				Pen outlinePen=new Pen(Color.FromArgb(127,157,185));
				g.DrawString("0",font6,Brushes.Black,bounds.X+1,bounds.Bottom-ay+1);
				g.DrawString("100",font6,Brushes.Black,bounds.Right-ColorBlendPicker.MAX_COUNT,bounds.Bottom-ay+1);
				// 21 ticks split the track into twentieths. Even ticks are half an arrow tall, odd
				// ones a quarter, and the middle one is full height with a "50" label.
				for (int ix=0;ix<=ColorBlendPicker.MAX_COUNT;ix++)
				{
					x=bounds.X+height1+ix*(bounds.Width-2*height1)/20;
					if (ix%2==0)
					{
						if (ix==10)
						{
							g.DrawLine(Pens.Black,x,bounds.Bottom-2*ay/2,x,bounds.Bottom);
							g.DrawString("50",font6,Brushes.Black,x+1,bounds.Bottom-ay+1);
						}
						else
						{
							g.DrawLine(Pens.Black,x,bounds.Bottom-ay/2,x,bounds.Bottom);
						}
					}
					else
					{
						g.DrawLine(Pens.Black,x,bounds.Bottom-ay/4,x,bounds.Bottom);
					}
				}
				// Maps position p to x = left + height1 + (width − 2·height1)·p. For example, with
				// a 392-px control and height1 of 32, p = 0.5 gives 32 + 164 = 196.
				for (int ix=1;ix<count-1;ix++)
				{
					x=bounds.X+height1+(bounds.Width-2*height1)*positions[ix];
					b1.Color=colors[ix];
					g.FillRectangle(b1,x-5,ClientRectangle.Y+ay,10,height1);
					if (ix>0 && ix<count-1)
					{
						g.DrawImage(arrow,(int)(x-ax/2),ClientRectangle.Y,arrow.Width,arrow.Height);
						g.DrawLine(Pens.OrangeRed,x,bounds.Bottom-ay,x,bounds.Bottom);
					}
				}
				g.DrawRectangle(outlinePen,ClientRectangle.X,ClientRectangle.Y+ay,ClientRectangle.Width-1,height1);
				g.DrawRectangle(outlinePen,ClientRectangle.X,ClientRectangle.Y+ay,ClientRectangle.Width-1,
					ClientRectangle.Height-ay-1);
				outlinePen.Dispose();
				b1.Dispose();
			}
			catch (Exception e)
			{
				MyMessageBox.ErrorBoxDev(this,e);
			}
		}
		private void ColorBlendPicker_SizeChanged(object sender, System.EventArgs e)
		{
			this.Invalidate();
		}
		/// <summary>
		/// Uses only clicks in the arrow band or the ruler band. With two stops there is no inner
		/// stop, and with three stop 1 is the only choice. Otherwise it returns the inner stop with
		/// the smallest horizontal distance to the click.
		/// </summary>
		private int GetNearest(int eX,int eY)
		{
			Rectangle bounds=this.ClientRectangle;
			float ay=arrow.Height;
			float ax=arrow.Width;
			try
			{
				if (eY<ay || eY>bounds.Bottom-ay)
				{
					if (this.count==2)
						return -1;
					if (this.count==3)
						return 1;

					float x=0;
					float width1=bounds.Height-2*ay;
					int index1=-1;
					int min=1000000;
					for (int i=1;i<count-1;i++)
					{
						x=bounds.X+width1+(bounds.Width-2*width1)*positions[i];
						if (Math.Abs(x-eX)<min)
						{
							index1=i;
							min=(int)Math.Abs(x-eX);
						}
					}
					return index1;
				}
			}
			catch (Exception ex)
			{
				MyMessageBox.ErrorBoxDev(this,ex);
			}
			return -1;
		}
		/// <summary>
		/// Returns the first inner stop whose arrow-wide column contains the click, so when arrows
		/// overlap the lower index wins.
		/// </summary>
		private int GetIndex(int eX,int eY)
		{
			Rectangle bounds=this.ClientRectangle;
			float ay=arrow.Height;
			float ax=arrow.Width;
			try
			{
				if (eY<ay || eY>bounds.Bottom-ay)
				{
					float x=0;
					float width1=bounds.Height-2*ay;
					for (int i=1;i<count-1;i++)
					{
						x=bounds.X+width1+(bounds.Width-2*width1)*positions[i];
						if (eX>=x-ax/2 && eX<=x+ax/2)
						{
							return i;
						}
					}
				}
			}
			catch (Exception e)
			{
				MyMessageBox.ErrorBoxDev(this,e);
			}
			return -1;
		}

		/// <summary>
		/// Does real work only when no drag was in progress.
		/// </summary>
		private void ColorBlendPicker_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Rectangle bounds=this.ClientRectangle;
			float ay=arrow.Height;
			float ax=arrow.Width;
			try
			{
				if (trackMode==-1)
				{
					if (e.Y<ay || e.Y>bounds.Bottom-ay)
					{
						int index=GetNearest(e.X,e.Y);
						if (index!=-1)
						{
							p1=index;
							float width1=bounds.Height-2*ay;
							float x=bounds.X+width1+(bounds.Width-2*width1)*positions[p1];
							float position1=positions[p1];
							if (e.X>x)
							{
								// Moves the stop one pixel toward the click. On a 328-px track, a
								// stop at 0.5 clicked on its right becomes about 0.50305.
								position1=(x+1-bounds.X-width1)/(bounds.Width-2*width1);
							}
							else
							{
								position1=(x-1-bounds.X-width1)/(bounds.Width-2*width1);
							}
							// Returning here skips the reset at the end of the method, which is
							// harmless because trackMode is already -1 on this path.
							if (positions[p1]==position1)
								return;
							positions[p1]=position1;
							Invalidate();
							Util.RaiseEvent(this,PositionChanged);
						}
					}
					else
					{
						// In the swatch band, an end swatch is hit within height1 of its edge, and
						// an inner one within the 10-px rectangle OnPaint drew for it.
						float width=bounds.Height-2*ay;
						int index=-1;
						if (e.X>=bounds.X && e.X<=bounds.X+width)
						{
							index=0;
						}
						else if (e.X>=bounds.Right-width && e.X<=bounds.Right)
						{
							index=count-1;
						}
						else
						{
							for (int i=1;i<count-1;i++)
							{
								float x=bounds.X+width+(bounds.Width-2*width)*positions[i];
								if (e.X>=x-5 && e.X<=x+5)
								{
									index=i;
									break;
								}
							}
						}
						if (index>=0 && index<count)
						{
							p1=index;
							dlg.PrimaryColor=colors[p1];
							try
							{
								if (dlg.ShowDialog()==DialogResult.OK)
								{
									colors[p1]=dlg.PrimaryColor;
									Invalidate();
									Util.RaiseEvent(this,ColorChanged);
								}
							}
							catch(Exception ex)
							{
								MyMessageBox.ErrorBoxDev(this,ex);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				MyMessageBox.ErrorBoxDev(this,ex);
			}
			// Every drag ends here: tracking stops, capture is released and the position label is
			// hidden.
			trackMode=-1;
			this.Capture=false;
			this.panel1.Visible=false;
		}

		private void ColorBlendPicker_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Rectangle bounds=this.ClientRectangle;
			float ay=arrow.Height;
			float ax=arrow.Width;
			try
			{
				p2=-1;
				if (trackMode==-1)
				{
					int index=GetIndex(e.X,e.Y);
					if (index==-1)
					{
						this.Cursor=System.Windows.Forms.Cursors.Default;
					}
					else
					{
						this.Cursor=System.Windows.Forms.Cursors.Hand;
					}
				}
				else
				{
					// Only inner stops can be dragged, and only while the pointer is horizontally
					// inside the control. The new fraction is clamped to 0..1.
					if (trackMode>0 && trackMode<count-1 && e.X>bounds.X && e.X<bounds.Right)
					{
						p1=trackMode;
						float width1=bounds.Height-2*ay;
						float position1=Math.Min(1,Math.Max(0,(e.X-bounds.X-width1)/(bounds.Width-2*width1)));
						// If the drag passes a neighbour, the two colors swap and the dragged
						// color takes over the neighbour's index, keeping positions ordered. For
						// example, stops 1 at 0.3 and 2 at 0.5, with 2 dragged to 0.25, leave
						// index 1 at 0.25 holding the dragged color and index 2 at 0.3. Only one
						// swap happens per move event.
						if (p1>1 && position1<positions[p1-1])
						{
							Color tempColor=colors[p1-1];
							colors[p1-1]=colors[p1];
							colors[p1]=tempColor;
							positions[p1]=positions[p1-1];
							trackMode--;
							p1--;
							p2=p1+1;
							Util.RaiseEvent(this,ColorChanged);
						}
						else if (p1<count-2 && position1>positions[p1+1])
						{
							Color tempColor=colors[p1+1];
							colors[p1+1]=colors[p1];
							colors[p1]=tempColor;
							positions[p1]=positions[p1+1];
							trackMode++;
							p1++;
							p2=p1-1;
							Util.RaiseEvent(this,ColorChanged);
						}
						if (positions[p1]==position1)
							return;
						positions[p1]=position1;
						lblPosition.Text=((int)(position1*100)).ToString();
						// The label sits 16 px right of the pointer, or to its left past 0.9, so
						// it stays inside the control.
						this.panel1.Location=new Point(position1>0.9f ? e.X-panel1.Width-16 : e.X+16,ClientRectangle.Y);
						// Refresh repaints synchronously so the stop follows the pointer during
						// the drag.
						this.Refresh();
						Util.RaiseEvent(this,PositionChanged);
					}
				}
			}
			catch (Exception ex)
			{
				MyMessageBox.ErrorBoxDev(this,ex);
			}
		}

		private void ColorBlendPicker_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.trackMode=this.GetIndex(e.X,e.Y);
			if (trackMode==-1)
			{
				this.Cursor=System.Windows.Forms.Cursors.Default;
				this.panel1.Visible=false;
			}
			else
			{
				// Capturing the mouse keeps MouseMove and MouseUp arriving when the pointer leaves
				// the control mid-drag.
				this.Capture=true;
				this.Cursor=System.Windows.Forms.Cursors.Hand;
				lblPosition.Text=((int)(positions[trackMode]*100)).ToString();
				this.panel1.Location=new Point(positions[trackMode]>0.9f ? e.X-panel1.Width-16 : e.X+16,ClientRectangle.Y);
				this.panel1.Visible=true;
			}
		}
	}
}
