/*
 * A dialog that edits one tessellation filter: a preview fills the left side, and the docked right
 * panel holds a slider, check boxes, three colour buttons, a list and a 40x40 grid editor.
 * Assigning Filter fills every control from the filter's info, with updating raised so the
 * resulting change events are not applied. Later control events push each change through
 * info.Set*Parameter together with the preview. Grid edits are batched by a timer and copied back
 * whole. The eyedropper buttons capture the mouse, MouseMove shows a magnifier with the screen
 * pixel, and MouseDown writes that pixel into a colour button, whose BackColorChanged handler
 * forwards it to the filter.
 */
using AdobeColorPicker;
using RenleZa;
using PopArtLibrary;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Velnefen
{
	// .......................................................................

	public class TessellationForm : Form
	{
		/// <summary>
		/// Stays -1 until Init copies the shared language; the Filter setter passes this value to
		/// LP.Text, filter.Name and every Init*Parameter call, so Init is called before Filter is
		/// assigned if those texts should follow the shared setting.
		/// </summary>
		private int language = -1;
		/// <summary>
		/// One picker dialog, created with the form, serves all three colour buttons through
		/// button_Click.
		/// </summary>
		private ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);
		/// <summary>
		/// Time of the most recent grid edit; the timer tick applies the grid only once this is
		/// more than 500 ms old.
		/// </summary>
		private DateTime dateTime = DateTime.Now;

		private IFilter filter;
		/// <summary>
		/// Taken from the filter in the Filter setter; every Set*Parameter handler below
		/// dereferences it, so those handlers need Filter to have been assigned first.
		/// </summary>
		private FilterInfo info;
		private Cursor cursorColorPick;

		/// <summary>
		/// Eyedropper modes set by btnPick1 and btnPick3 and cleared together by the next MouseDown
		/// on the form.
		/// </summary>
		private bool pickColor1;
		private bool pickColor3;

		/// <summary>
		/// Passed to every Set*Parameter call and to Util.SetColor, and checked by the timer tick.
		/// </summary>
		private bool updating;

		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private Preview preview;
		private RenleZa.MyTrackbar trackBar1;
		private Panel panel1;
		private Button button2;
		private Label lblColor1;
		private RenleZa.Controls.ButtonPick btnPick1;
		private Button button1;
		private CheckBox checkBox1;
		private ComboBox cmbList1;
		private Label lblList1;
		private TessellationControl tessellationControl1;
		private PictureBox picInvert;
		private PictureBox picBW;
		/// <summary>
		/// No Interval is set, so the Windows Forms default of 100 ms applies.
		/// </summary>
		private System.Windows.Forms.Timer timerTessellationControl;
		private CheckBox checkBox2;
		private Button button3;
		private RenleZa.Controls.ButtonPick btnPick3;
		private Label lblColor3;
		private RenleZa.Controls.ButtonPaintBucket btnPaintBucket;
		private RenleZa.Controls.ButtonPencil btnPencil;
		private Panel panel2;
		private RenleZa.Controls.ColorPick colorPick;
		private IContainer components;

		/// <summary>
		/// These three wrappers let the mouse handlers open a device context for the whole display,
		/// read one pixel and release the context.
		/// </summary>
		public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }

		public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }

		public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }

		// =========================================================

		public TessellationForm()
		{
			InitializeComponent();
			// Tab order is reassigned after the designer has placed the controls.
			new RenleZa.SortTabIndex().Sort(this);
			// The magnifier is raised above the preview and the side panel so it can float over
			// either while a colour is being picked.
			colorPick.BringToFront();
			RenleZa.Utility.SetWindowSize(this, true);

			cursorColorPick = RenleZa.Settings.CURSOR_COLORPICKER;
			colorPick.Visible = false;
		}

		// =========================================================

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Creates the controls and wires every handler in this class; each event the handlers rely
		/// on is hooked here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TessellationForm));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cmbList1 = new System.Windows.Forms.ComboBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.lblList1 = new System.Windows.Forms.Label();
			this.lblColor1 = new System.Windows.Forms.Label();
			this.btnPick1 = new RenleZa.Controls.ButtonPick();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnPaintBucket = new RenleZa.Controls.ButtonPaintBucket();
			this.btnPencil = new RenleZa.Controls.ButtonPencil();
			this.button3 = new System.Windows.Forms.Button();
			this.btnPick3 = new RenleZa.Controls.ButtonPick();
			this.lblColor3 = new System.Windows.Forms.Label();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.picInvert = new System.Windows.Forms.PictureBox();
			this.picBW = new System.Windows.Forms.PictureBox();
			this.tessellationControl1 = new PopArtLibrary.TessellationControl(this.components);
			this.trackBar1 = new RenleZa.MyTrackbar();
			this.timerTessellationControl = new System.Windows.Forms.Timer(this.components);
			this.preview = new RenleZa.Preview();
			this.colorPick = new RenleZa.Controls.ColorPick();
			((System.ComponentModel.ISupportInitialize)(this.btnPick1)).BeginInit();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnPaintBucket)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnPencil)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnPick3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picInvert)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picBW)).BeginInit();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(112, 8);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(8, 8);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			// 
			// cmbList1
			// 
			this.cmbList1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbList1.Location = new System.Drawing.Point(8, 496);
			this.cmbList1.Name = "cmbList1";
			this.cmbList1.Size = new System.Drawing.Size(81, 28);
			this.cmbList1.TabIndex = 76;
			this.cmbList1.SelectedIndexChanged += new System.EventHandler(this.cmbList1_SelectedIndexChanged);
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new System.Drawing.Point(8, 568);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(101, 24);
			this.checkBox1.TabIndex = 94;
			this.checkBox1.Text = "checkBox1";
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// lblList1
			// 
			this.lblList1.AutoSize = true;
			this.lblList1.Location = new System.Drawing.Point(8, 468);
			this.lblList1.Name = "lblList1";
			this.lblList1.Size = new System.Drawing.Size(56, 20);
			this.lblList1.TabIndex = 75;
			this.lblList1.Text = "lblList1";
			// 
			// lblColor1
			// 
			this.lblColor1.AutoSize = true;
			this.lblColor1.Location = new System.Drawing.Point(86, 350);
			this.lblColor1.Name = "lblColor1";
			this.lblColor1.Size = new System.Drawing.Size(53, 20);
			this.lblColor1.TabIndex = 70;
			this.lblColor1.Text = "Color1";
			// 
			// btnPick1
			// 
			this.btnPick1.Location = new System.Drawing.Point(88, 380);
			this.btnPick1.Margin = new System.Windows.Forms.Padding(4);
			this.btnPick1.Name = "btnPick1";
			this.btnPick1.Size = new System.Drawing.Size(28, 28);
			this.btnPick1.TabIndex = 71;
			this.btnPick1.Click += new System.EventHandler(this.btnPick1_Click);
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.White;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button1.Location = new System.Drawing.Point(8, 348);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(40, 40);
			this.button1.TabIndex = 69;
			this.button1.UseVisualStyleBackColor = true;
			this.button1.BackColorChanged += new System.EventHandler(this.button1_BackColorChanged);
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.Color.White;
			this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button2.Location = new System.Drawing.Point(36, 372);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(40, 40);
			this.button2.TabIndex = 82;
			this.button2.UseVisualStyleBackColor = true;
			this.button2.BackColorChanged += new System.EventHandler(this.button2_BackColorChanged);
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.btnPaintBucket);
			this.panel1.Controls.Add(this.btnPencil);
			this.panel1.Controls.Add(this.button3);
			this.panel1.Controls.Add(this.btnPick3);
			this.panel1.Controls.Add(this.lblColor3);
			this.panel1.Controls.Add(this.checkBox2);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Controls.Add(this.picInvert);
			this.panel1.Controls.Add(this.picBW);
			this.panel1.Controls.Add(this.cmbList1);
			this.panel1.Controls.Add(this.tessellationControl1);
			this.panel1.Controls.Add(this.checkBox1);
			this.panel1.Controls.Add(this.lblList1);
			this.panel1.Controls.Add(this.trackBar1);
			this.panel1.Controls.Add(this.lblColor1);
			this.panel1.Controls.Add(this.button2);
			this.panel1.Controls.Add(this.btnPick1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(658, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(348, 649);
			this.panel1.TabIndex = 8;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.okButton);
			this.panel2.Controls.Add(this.cancelButton);
			this.panel2.Location = new System.Drawing.Point(64, 600);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(220, 44);
			this.panel2.TabIndex = 110;
			// 
			// btnPaintBucket
			// 
			this.btnPaintBucket.Location = new System.Drawing.Point(160, 380);
			this.btnPaintBucket.Name = "btnPaintBucket";
			this.btnPaintBucket.Size = new System.Drawing.Size(28, 28);
			this.btnPaintBucket.TabIndex = 111;
			this.btnPaintBucket.Click += new System.EventHandler(this.btnPaintBucket_Click);
			// 
			// btnPencil
			// 
			this.btnPencil.Location = new System.Drawing.Point(124, 380);
			this.btnPencil.Name = "btnPencil";
			this.btnPencil.Size = new System.Drawing.Size(28, 28);
			this.btnPencil.TabIndex = 112;
			this.btnPencil.Click += new System.EventHandler(this.btnPencil_Click);
			// 
			// button3
			// 
			this.button3.AutoSize = true;
			this.button3.BackColor = System.Drawing.Color.White;
			this.button3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button3.Location = new System.Drawing.Point(156, 560);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(28, 28);
			this.button3.TabIndex = 105;
			this.button3.UseVisualStyleBackColor = true;
			this.button3.BackColorChanged += new System.EventHandler(this.button3_BackColorChanged);
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// btnPick3
			// 
			this.btnPick3.Location = new System.Drawing.Point(192, 560);
			this.btnPick3.Margin = new System.Windows.Forms.Padding(4);
			this.btnPick3.Name = "btnPick3";
			this.btnPick3.Size = new System.Drawing.Size(28, 28);
			this.btnPick3.TabIndex = 107;
			this.btnPick3.Click += new System.EventHandler(this.btnPick3_Click);
			// 
			// lblColor3
			// 
			this.lblColor3.AutoSize = true;
			this.lblColor3.Location = new System.Drawing.Point(228, 564);
			this.lblColor3.Name = "lblColor3";
			this.lblColor3.Size = new System.Drawing.Size(53, 20);
			this.lblColor3.TabIndex = 106;
			this.lblColor3.Text = "Color3";
			// 
			// checkBox2
			// 
			this.checkBox2.AutoSize = true;
			this.checkBox2.Location = new System.Drawing.Point(8, 536);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(101, 24);
			this.checkBox2.TabIndex = 104;
			this.checkBox2.Text = "checkBox2";
			this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
			// 
			// picInvert
			// 
			this.picInvert.Image = ((System.Drawing.Image)(resources.GetObject("picInvert.Image")));
			this.picInvert.Location = new System.Drawing.Point(56, 348);
			this.picInvert.Name = "picInvert";
			this.picInvert.Size = new System.Drawing.Size(16, 16);
			this.picInvert.TabIndex = 103;
			this.picInvert.TabStop = false;
			this.picInvert.Click += new System.EventHandler(this.picInvert_Click);
			// 
			// picBW
			// 
			this.picBW.Image = ((System.Drawing.Image)(resources.GetObject("picBW.Image")));
			this.picBW.Location = new System.Drawing.Point(8, 396);
			this.picBW.Name = "picBW";
			this.picBW.Size = new System.Drawing.Size(16, 16);
			this.picBW.TabIndex = 102;
			this.picBW.TabStop = false;
			this.picBW.Click += new System.EventHandler(this.picBW_Click);
			// 
			// tessellationControl1
			// 
			this.tessellationControl1.LeftColor = System.Drawing.Color.Black;
			this.tessellationControl1.Location = new System.Drawing.Point(8, 8);
			this.tessellationControl1.Name = "tessellationControl1";
			this.tessellationControl1.RightColor = System.Drawing.Color.White;
			this.tessellationControl1.Size = new System.Drawing.Size(332, 332);
			this.tessellationControl1.TabIndex = 100;
			this.tessellationControl1.Text = "squaresControl1";
			this.tessellationControl1.TileSize = 4;
			this.tessellationControl1.ValuesChanged += new System.EventHandler(this.tessellationControl1_ValuesChanged);
			// 
			// trackBar1
			// 
			this.trackBar1.BackColor = System.Drawing.SystemColors.Control;
			this.trackBar1.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.trackBar1.GradientColor1 = System.Drawing.Color.Black;
			this.trackBar1.GradientColor2 = System.Drawing.Color.White;
			this.trackBar1.Location = new System.Drawing.Point(8, 428);
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new System.Drawing.Size(332, 28);
			this.trackBar1.TabIndex = 1;
			this.trackBar1.ValueChanged += new System.EventHandler(this.trackBar1_ValueChanged);
			this.trackBar1.SliderMouseUp += new System.EventHandler(this.trackBar1_SliderMouseUp);
			// 
			// timerTessellationControl
			// 
			this.timerTessellationControl.Tick += new System.EventHandler(this.timerTessellationControl_Tick);
			// 
			// preview
			// 
			this.preview.Cursor = System.Windows.Forms.Cursors.Default;
			this.preview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.preview.Filter = null;
			this.preview.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.preview.Image = null;
			this.preview.Location = new System.Drawing.Point(0, 0);
			this.preview.Name = "preview";
			this.preview.Size = new System.Drawing.Size(658, 649);
			this.preview.TabIndex = 2;
			this.preview.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.preview_RefreshControls);
			this.preview.Help += new System.EventHandler(this.preview_Help);
			this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
			// 
			// colorPick
			// 
			this.colorPick.BackColor = System.Drawing.SystemColors.Control;
			this.colorPick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorPick.color = 0;
			this.colorPick.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.colorPick.Location = new System.Drawing.Point(44, 228);
			this.colorPick.Name = "colorPick";
			this.colorPick.Size = new System.Drawing.Size(292, 82);
			this.colorPick.TabIndex = 6;
			this.colorPick.Visible = false;
			// 
			// TessellationForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.ClientSize = new System.Drawing.Size(1006, 649);
			this.Controls.Add(this.colorPick);
			this.Controls.Add(this.preview);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.Name = "TessellationForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Tessellation";
			this.Load += new System.EventHandler(this.TessellationForm_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TessellationForm_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TessellationForm_MouseMove);
			this.Resize += new System.EventHandler(this.TessellationForm_Resize);
			((System.ComponentModel.ISupportInitialize)(this.btnPick1)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.btnPaintBucket)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnPencil)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnPick3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picInvert)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picBW)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private void TessellationForm_Resize(object sender, EventArgs e)
		{
			// Resize and Load both run ResizeForm, so the OK/Cancel panel stays placed after the
			// window size changes.
			ResizeForm();
		}

		public void Init()
		{
			language = ToolTipForm.staticVariables.language;
		}

		// --------------------------------------------

		public Bitmap Image
		{
			set
			{
				// Write-only; the image goes straight to the preview, which renders the filter
				// over it.
				preview.Image = value;
			}
		}

		// --------------------------------------------

		public IFilter Filter
		{
			// Reads back from the preview, not the field; the setter assigns both, so they match
			// once it has run.
			get { return preview.Filter; }
			set
			{
				filter = value;
				info = filter.GetFilterInfo();
				// While updating is true, the Set*Parameter calls made by control events during
				// setup are told to skip applying the change. This stops the preview from
				// re-running for every control that is filled in.
				updating = true;
				preview.Filter = filter;
				// Setting preview.Filter first means the preview is prepared with the new filter
				// in place.
				preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, true);
				cancelButton.Text = LP.Text(language, LanguageItem.Cancel);

				this.Text = filter.Name(language);

				// Each Init call fills its control from parameter number 1, 2 or 3 of info; the
				// number must match the one used by the matching Set call below.
				info.InitIntParameter(1, language, trackBar1);
				info.InitBoolParameter(1, language, checkBox1);
				info.InitBoolParameter(2, language, checkBox2);
				info.InitColorParameter(1, language, lblColor1, button1, btnPick1);
				// Colours 1 and 2 share lblColor1 and btnPick1, and the label is hidden after both
				// calls.
				info.InitColorParameter(2, language, lblColor1, button2, btnPick1);
				info.InitColorParameter(3, language, lblColor3, button3, btnPick3);
				lblColor1.Visible = false;
				info.InitListParameter(1, language, lblList1, cmbList1);

				// The cast throws if the assigned filter is not a Tessellation, and the exception
				// leaves updating stuck at true.
				Tessellation f = (Tessellation)Filter;
				int size = 40;
				// The grid editor is filled from the filter's 40x40 colour table. TileSize is
				// assigned inside the loop, but it does not change between iterations.
				for (int x = 0; x < size; x++)
				{
					for (int y = 0; y < size; y++)
					{
						tessellationControl1.TileSize = f.info.List1;
						tessellationControl1.colors[x, y] = f.info.GetColor1(x, y);
					}
				}
				// Hands the effect type to the grid editor.
				tessellationControl1.effectType = filter.GetEffectType();

				// Any grid change still pending from before this load is discarded, so the old
				// grid cannot overwrite the newly loaded filter.
				timerTessellationControl.Stop();
				updating = false;
			}
		}

		// --------------------------------------------

		private void ResizeForm()
		{
			if (WindowState == FormWindowState.Minimized)
			{
				return;
			}
			// Keeps the OK/Cancel panel centred horizontally and pinned to the bottom of the side
			// panel. This is skipped while the window is minimized.
			panel2.Left = (panel1.Width - panel2.Width) / 2;
			panel2.Top = panel1.Bottom - panel2.Height;
		}

		private void TessellationForm_Load(object sender, EventArgs e)
		{
			ResizeForm();
		}

		private void preview_RefreshForm(object sender, EventArgs e)
		{
			// The preview asks the whole form to repaint, not only itself.
			this.Refresh();
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			info.SetBoolParameter(this, preview, this.updating, 1, checkBox1.Checked);
		}

		private void checkBox2_CheckedChanged(object sender, EventArgs e)
		{
			info.SetBoolParameter(this, preview, this.updating, 2, checkBox2.Checked);
		}

		private void trackBar1_ValueChanged(object sender, EventArgs e)
		{
			// Sent on every slider change with true; SliderMouseUp repeats the same call with
			// false once the slider is released.
			info.SetIntParameter(this, preview, this.updating, 1, trackBar1.Value, true);
		}

		private void trackBar1_SliderMouseUp(object sender, EventArgs e)
		{
			info.SetIntParameter(this, preview, this.updating, 1, trackBar1.Value, false);
		}

		private void button1_Click(object sender, EventArgs e)
		{
			this.button_Click(button1);
		}

		private void button2_Click(object sender, EventArgs e)
		{
			this.button_Click(button2);
		}

		private void button3_Click(object sender, EventArgs e)
		{
			this.button_Click(button3);
		}
		private void button_Click(Button button)
		{
			// The shared picker edits the button's colour; a new BackColor then reaches that
			// button's BackColorChanged handler, which updates the filter.
			Util.SetColor(updating, colorPickerForm, button);
		}

		// -----------------------------

		private void btnPick1_Click(object sender, EventArgs e)
		{
			// The flag guards against a second click while a pick is already in progress.
			// MouseDown and MouseMove on the form do the actual sampling while the mouse is
			// captured.
			if (!pickColor1)
			{
				pickColor1 = true;
				Capture = true;
				Cursor = cursorColorPick;
			}
		}

		private void btnPick3_Click(object sender, EventArgs e)
		{
			// Same as btnPick1 but for colour 3; a pick in this mode sets only button3, whatever
			// mouse button is pressed.
			if (!pickColor3)
			{
				pickColor3 = true;
				Capture = true;
				Cursor = cursorColorPick;
			}
		}

		// --------------------------------------------

		private void button1_BackColorChanged(object sender, EventArgs e)
		{
			// Colour 1 and colour 2 also drive the editor's left and right drawing colours, so
			// swapping or resetting them updates the editor too.
			tessellationControl1.LeftColor = button1.BackColor;
			info.SetColorParameter(this, preview, this.updating, 1, button1.BackColor);
		}

		private void button2_BackColorChanged(object sender, EventArgs e)
		{
			tessellationControl1.RightColor = button2.BackColor;
			info.SetColorParameter(this, preview, this.updating, 2, button2.BackColor);
		}

		private void button3_BackColorChanged(object sender, EventArgs e)
		{
			// Colour 3 has no counterpart in the grid editor, so only the filter is updated.
			info.SetColorParameter(this, preview, this.updating, 3, button3.BackColor);
		}

		private void cmbList1_SelectedIndexChanged(object sender, EventArgs e)
		{
			info.SetListParameter(this, preview, this.updating, 1, cmbList1.SelectedIndex);
			// TileSize is read back from info after the list change, so the editor follows
			// whatever value the filter stores.
			tessellationControl1.TileSize = info.List1;
		}

		private void tessellationControl1_ValuesChanged(object sender, EventArgs e)
		{
			// Every edit pushes dateTime forward, and Start leaves an already running timer
			// running, so a burst of edits leads to a single copy.
			this.dateTime = DateTime.Now;
			this.timerTessellationControl.Start();
		}

		private void timerTessellationControl_Tick(object sender, EventArgs e)
		{
			try
			{
				// Example with the 100 ms interval: last edit at 0 ms, ticks at 100 to 500 ms fail
				// the strict comparison, and the tick near 600 ms applies the grid.
				DateTime dateTimeNow = DateTime.Now;
				// Edits in the grid are applied only after 500 ms with no further change: each
				// ValuesChanged resets dateTime, so the timer keeps ticking until the user pauses,
				// then copies the grid once and refreshes the preview.
				if (this.dateTime.AddMilliseconds(500) < dateTimeNow)
				{
					this.timerTessellationControl.Stop();
					this.dateTime = dateTimeNow;
					// The timer is stopped before this check, so an edit that lands while the
					// filter is being loaded is dropped, not applied later.
					if (this.updating)
					{
						return;
					}
					// Copies the full 40x40 grid back into the filter; this must match the size
					// read in the Filter setter.
					int size = 40;
					for (int x = 0; x < size; x++)
					{
						for (int y = 0; y < size; y++)
						{
							this.info.SetColor1(tessellationControl1.colors[x, y], x, y);
						}
					}
					preview.RefreshFilter();
				}
			}
			catch (Exception ex)
			{
				// An exception after Stop leaves the timer stopped, so a failed copy is not
				// retried until the next edit.
				RenleZa.MyMsgBox.ErrorBoxDev(ex);
			}
		}

		// ------------------------------------------------------------

		private void TessellationForm_MouseDown(object sender, MouseEventArgs e)
		{
			// Outside eyedropper mode, clicks on the form itself do nothing.
			if (!pickColor1 && !pickColor3)
			{
				return;
			}
			try
			{
				// get a device context for the entire screen
				IntPtr hDC = CreateDC("Display", null, null, (IntPtr)0);

				// convert form coordinates to screen coordinates
				Point location = PointToScreen(new Point(e.X, e.Y));

				// get pixel color at new screen coordinates
				int pixelColor = GetPixel(hDC, location.X, location.Y);

				// release the device context
				DeleteDC(hDC);

				// GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red sits in the low byte
				// and blue in bits 16-23. For example 0x00336699 gives R=0x99, G=0x66, B=0x33.
				// Alpha is left at its default.
				Color color = Color.FromArgb(
					pixelColor & 0xff,
					(pixelColor & 0x00ff00) >> 8,
					(pixelColor & 0xff0000) >> 16);
				// The eyedropper for colour 1 sets colour 1 with the left button and colour 2 with
				// any other button. Both colours share btnPick1.
				if (pickColor1)
				{
					if (e.Button == MouseButtons.Left)
					{
						button1.BackColor = color;
					}
					else
					{
						button2.BackColor = color;
					}
				}
				else if (pickColor3)
				{
					button3.BackColor = color;
				}
			}
			catch (Exception ex)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
			}
			// Picking always ends after one click, even if reading the pixel failed, so mouse
			// capture and the cursor are always released.
			pickColor1 = pickColor3 = false;
			Capture = false;
			Cursor = Cursors.Default;
			colorPick.Visible = false;
		}

		/// <summary>
		/// With Capture set, moves over child controls also arrive here, so the magnifier follows
		/// the cursor across the whole form.
		/// </summary>
		private void TessellationForm_MouseMove(object sender, MouseEventArgs e)
		{
			if (!pickColor1 && !pickColor3)
			{
				return;
			}
			try
			{
				// get a device context for the entire screen
				IntPtr hDC = CreateDC("Display", null, null, (IntPtr)0);

				// convert form coordinates to screen coordinates
				Point location = PointToScreen(new Point(e.X, e.Y));

				// get pixel color at new screen coordinates
				int pixelColor = GetPixel(hDC, location.X, location.Y);

				// release the device context
				DeleteDC(hDC);

				// The magnifier sits 16 px right of and below the cursor. Near the right or bottom
				// edge it flips to the other side, so it stays inside the client area.
				colorPick.Location = new Point(
					e.X + 16 > this.ClientRectangle.Width - colorPick.Width
					? e.X - colorPick.Width - 16
					: e.X + 16,
					e.Y + 16 > this.ClientRectangle.Height - colorPick.Height
					? e.Y - colorPick.Height - 20
					: e.Y + 16);
				// The magnifier receives the raw GetPixel value; only MouseDown converts it into a
				// Color.
				colorPick.color = pixelColor;
				colorPick.Visible = true;
			}
			catch (Exception ex)
			{
				RenleZa.MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		// ------------------------------------------------------------

		private void preview_Help(object sender, EventArgs e)
		{
			// Help is chosen by the filter's effect type.
			FormMain.ShowHelp(filter.GetEffectType());
		}

		private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			// Assigning the filter to itself runs the setter again, which reloads every control
			// and the grid from the current filter state.
			Filter = Filter;
		}

		private void picBW_Click(object sender, EventArgs e)
		{
			// Setting BackColor raises the BackColorChanged handlers. Those handlers push the
			// colours to the filter and the editor.
			button1.BackColor = Color.Black;
			button2.BackColor = Color.White;
		}

		private void picInvert_Click(object sender, EventArgs e)
		{
			// Swaps colour 1 and colour 2. Each assignment raises BackColorChanged, so the filter
			// is updated twice.
			Color color = button1.BackColor;
			button1.BackColor = button2.BackColor;
			button2.BackColor = color;
		}

		private void btnPencil_Click(object sender, EventArgs e)
		{
			// These two buttons only switch the editor's drawing tool; the grid contents reach the
			// filter through ValuesChanged and the timer.
			tessellationControl1.tool = Tools.PENCIL;
		}

		private void btnPaintBucket_Click(object sender, EventArgs e)
		{
			tessellationControl1.tool = Tools.BUCKET;
		}
	}
}
