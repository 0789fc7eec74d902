/*
 * A borderless, maximised black window with two modes, chosen by Slideshow before the form loads.
 * In document mode it draws the open document fitted to the screen over a background, with layers,
 * and it plays animations through timerPlay. timerPlay polls every 10 ms and advances a frame once
 * the current frame's duration has passed. In slideshow mode, Load collects the image files in
 * Folder. Paint then loads each one on demand into the images cache, parallel to files, and timer1
 * advances the index every Interval milliseconds. A manual step sets skip so that the next
 * automatic tick is absorbed. A click closes the window, and so does any key that is not a
 * slideshow navigation key.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Summary description for FormFullScreen.
	/// </summary>
	public class FormFullScreen : System.Windows.Forms.Form
	{
		private FormMain formMain;
		private Document doc;
		private Bitmap image;
		private bool slideshow;
		private string folder="";
		/// <summary>
		/// A lazily filled cache, parallel to files. An entry stays null until its slide is first
		/// painted, and returns to null when it is released.
		/// </summary>
		private Bitmap[] images;
		/// <summary>
		/// This may step out of range by one in either direction; Paint wraps it before use.
		/// </summary>
		private int index;
		private List<string> files=new List<string>();
		/// <summary>
		/// Set by a manual step so that the next timer1 tick does not advance a second time right
		/// after the user moved.
		/// </summary>
		private bool skip;
		/// <summary>
		/// The moment the current animation frame started showing, compared against the frame's
		/// duration in timerPlay_Tick.
		/// </summary>
		private DateTime dateTime;
		LayerBackGround layerBackGround=new LayerBackGround();

		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Timer timerPlay;
		private System.ComponentModel.IContainer components;

		public FormFullScreen(FormMain formMain)
		{
			//
			// Required for Windows Form Designer support
			//

			InitializeComponent();
			new SortTabIndex().Sort(this);

			// If the main form has no document, doc and image stay null and Paint's document
			// branch draws nothing.
			try
			{
				this.formMain=formMain;
				if(formMain.doc!=null)
				{
					doc=formMain.doc;
					image=doc.lm.RasterImage;
				}
			}
			catch{}

			// With Opaque and UserPaint set, the system does not erase the background, so every
			// pixel is left to Paint. That is why Paint clears to black.
			SetStyle(ControlStyles.UserPaint | 
				ControlStyles.Opaque | 
				ControlStyles.ResizeRedraw |
				ControlStyles.AllPaintingInWmPaint | 
				ControlStyles.OptimizedDoubleBuffer, true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				DisposeImages();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Only slideshow bitmaps are released here. The document-mode image is never disposed by
		/// this form. Nulled entries are reloaded from file on the next paint, which lets a failed
		/// draw recover.
		/// </summary>
		private void DisposeImages()
		{
			if(slideshow)
			{
				for(int i=0; i<files.Count; i++)
				{
					if(images[i]!=null)
					{
						images[i].Dispose();
						images[i]=null;
					}
				}
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFullScreen));
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.timerPlay = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// timerPlay
			// 
			this.timerPlay.Interval = 10;
			this.timerPlay.Tick += new System.EventHandler(this.timerPlay_Tick);
			// 
			// FormFullScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ShowIcon = false;
			this.Name = "FormFullScreen";
			this.Text = "FormFullScreen";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.FormFullScreen_Load);
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.FormFullScreen_MouseWheel);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormFullScreen_Paint);
			this.Click += new System.EventHandler(this.FormFullScreen_Click);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormFullScreen_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Read in Load, so set it before the form is shown.
		/// </summary>
		public bool Slideshow
		{
			get
			{
				return slideshow;
			}
			set
			{
				slideshow=value;
			}
		}
		/// <summary>
		/// Milliseconds between automatic slides. The designer default is 1000.
		/// </summary>
		public int Interval
		{
			get
			{
				return timer1.Interval;
			}
			set
			{
				timer1.Interval=value;
			}
		}
		public string Folder
		{
			get
			{
				return folder;
			}
			set
			{
				folder=value;
			}
		}
		/// <summary>
		/// The starting slide. Values out of range are wrapped when painted.
		/// </summary>
		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index=value;
			}
		}

		/// <summary>
		/// Small images are centred unscaled. Larger ones are scaled down by the larger of the two
		/// ratios so that both sides fit. Example: a 1600x900 image in a 1280x1024 client gives fit
		/// = max(1.25, 0.879) = 1.25, so the rectangle is 1280x720 at (0, 152). An 800x600 image
		/// lands unscaled at (240, 212). Without an image, the whole client area is returned.
		/// </summary>
		private Rectangle GetRect()
		{
			Rectangle r=ClientRectangle;

            if (image != null)
            {
                int width = image.Width;
                int height = image.Height;

                if (width <= r.Width && height <= r.Height)
                {
                    return new Rectangle((r.Width - width) / 2, (r.Height - height) / 2, width, height);
                }

                double fit = Math.Max((double)width / r.Width, (double)height / r.Height);
                int w = (int)(width / fit);
                int h = (int)(height / fit);
                return new Rectangle((r.Width - w) / 2, (r.Height - h) / 2, w, h);
            }
            return r;
		}

		private void DrawImage(Graphics g)
		{
			try
			{
				if(image!=null)
				{
					g.DrawImage(image, GetRect(), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
				}
			}
			catch
			{
				// A draw failure releases the cached slides so they are reloaded afresh.
				DisposeImages();
			}
		}

		private void FormFullScreen_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				Graphics g=e.Graphics;
				// The state is saved so that Restore can undo whatever DrawLayers leaves set
				// before the margins are cleared.
				GraphicsState state=g.Save();
				if(!slideshow)
				{
					if(doc!=null)
					{
						Rectangle r=GetRect();
						// The background goes into the picture rectangle first, so transparent
						// areas of the image show it.
						layerBackGround.Draw(g, r, null, 0f);
						if(doc.lm.Visible(-1))
						{
							DrawImage(g);
						}
						if(doc.lm.nodeCount>0)
						{
							// The zoom is the displayed width as a percentage of the document
							// width, in integer division. Example: a 2000-pixel document shown
							// 1000 wide gives 50.
							doc.DrawLayers(g, r, new Point(0, 0), r.Width*100/doc.Width, false, true, false, true, false, true, true);
							g.Restore(state);
							// Client XOR picture rectangle is the area outside the picture.
							// Clipping to it and clearing it black blacks out the margins and
							// anything drawn past r.
							Region region=new Region(ClientRectangle);
							region.Xor(r);
							g.Clip=region;
							g.Clear(Color.Black);
						}
						else
						{
							doc.DrawWaterMark(g, r, false);
						}
						// Every repaint restarts the frame clock. Only a repaint with no time
						// passed leaves frame timing intact, and timerPlay_Tick resets dateTime
						// just before the repaint it causes.
						Play(true);
					}
				}
				else
				{
					g.Clear(Color.Black);
					if(files.Count>0)
					{
						// Wraps in both directions. With 5 files, index 5 becomes 0 and index -1
						// becomes 4.
						if(index>files.Count-1)
						{
							index=0;
						}
						else if(index<0)
						{
							index=files.Count-1;
						}

						if(images[index]==null)
						{
							images[index]=Util.FromFile(formMain, files[index]);
						}

						image=images[index];
						DrawImage(e.Graphics);
						// Images larger than 800*600 = 480,000 pixels are released right after
						// drawing. Only smaller slides stay cached; larger ones are reloaded from
						// file on each visit.
						if(images[index]!=null && images[index].Width*images[index].Height>800*600)
						{
							images[index].Dispose();
							images[index]=null;
						}
					}
				}
			}
			catch
			{
				DisposeImages();
			}
		}

		private void FormFullScreen_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(slideshow)
			{
				// Wheel up steps back and wheel down steps forward. A zero delta changes nothing
				// but still repaints.
				if(e.Delta>0)
				{
					index--;
				}
				else if(e.Delta<0)
				{
					index++;
				}
				skip=true;
				Invalidate();
			}
		}

		private void FormFullScreen_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(slideshow)
			{
				switch(e.KeyCode)
				{
					// Forward keys also re-enable timer1, so stepping resumes a paused show.
					case Keys.Space:
					case Keys.Right:
					case Keys.Up:
						index++;
						timer1.Enabled=true;
						skip=true;
						Invalidate();
						break;
					case Keys.P:
						// P toggles pause. On resume it advances at once; on pause it leaves the
						// current slide showing.
						timer1.Enabled=!timer1.Enabled;
						skip=true;
						if(timer1.Enabled)
						{
							index++;
							Invalidate();
						}
						break;
					case Keys.Left:
					case Keys.Down:
						index--;
						timer1.Enabled=true;
						skip=true;
						Invalidate();
						break;
					// Any key other than navigation or P ends the slideshow.
					default:
						Close();
						break;
				}
			}
			else
			{
				Close();
			}
		}

		private void FormFullScreen_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void FormFullScreen_Load(object sender, System.EventArgs e)
		{
			// timer1 runs only in slideshow mode. In document mode only timerPlay is used.
			timer1.Enabled=slideshow;
			if(slideshow)
			{
				// A blank folder leaves files empty, so Paint only clears to black. In that case
				// images stays null, which is safe because Paint checks files.Count before
				// indexing.
				if(folder.Trim().Length>0)
				{
					try
					{
						DirectoryInfo dir=new DirectoryInfo(folder);
						FileInfo[] fi=dir.GetFiles();
						foreach(FileInfo info in fi)
						{
							// ToUpper makes the extension match case-insensitive.
							string ext=info.Extension.ToUpper();
							if(
								ext==".PAS" || 
								ext==".PSD" || 
								ext==".BMP" || 
								ext==".DIB" || 
								ext==".ICO" || 
								ext==".JPG" || 
								ext==".JIF" || 
								ext==".JPE" || 
								ext==".JPEG" || 
								ext==".GIF" || 
								ext==".TIF" || 
								ext==".TIFF" || 
								ext==".PNG" || 
								ext==".WMF")
							{
								files.Add(info.FullName);
							}
						}

						if(files.Count==0)
						{
							// The array is still created with zero length after Close is
							// requested.
							MyMsgBox.ErrorBoxNoImages(this, folder, ToolTipForm.staticVariables);
							Close();
						}
						images=new Bitmap[files.Count];
					}
					catch(Exception ee)
					{
						// On an error the failure is reported and the window stays open.
						MyMsgBox.ErrorBoxDev(this, ee);
					}
				}
			}
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			if(slideshow && files.Count>0)
			{
				if(skip)
				{
					skip=false;
				}
				else
				{
					// Invalidate only queues a repaint, so the paint runs after the increment and
					// shows the next slide.
					Invalidate();
					index++;
				}
			}
		}
		public void Play(bool start)
		{
			try
			{
				// The timer starts only for a document that is an animation with frames. Otherwise
				// this call just stops it.
				if(start && doc!=null && doc.fm.frames!=null && doc.IsAnimation)
				{
					dateTime=DateTime.Now;
					timerPlay.Enabled=true;
				}
				else
				{
					timerPlay.Enabled=false;
				}
			}
			catch(Exception ee)
			{
				MyMsgBox.ErrorBoxDev(this, ee);
			}
		}

		private void timerPlay_Tick(object sender, System.EventArgs e)
		{
			// The timer stops itself once the document is gone or is no longer an animation.
			if(doc==null || doc.fm.frames==null || !doc.IsAnimation)
			{
				Play(false);
				return;
			}

			DateTime now=DateTime.Now;
			// Frame durations are in milliseconds. With the 10 ms tick, a 100 ms frame advances on
			// the first tick after more than 100 ms have passed.
			if(dateTime.AddMilliseconds(doc.fm.curFrame.duration)<now)
			{
				dateTime=now;
				doc.fm.AnimationIndex++;
				Invalidate();
			}
		}
	}
}
