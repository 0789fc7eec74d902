/*
 * Edits the settings of a Galatea filter and previews the result on a source bitmap. The caller
 * sets Image, which keeps the original and shows a clone, and sets Filter, which copies the
 * filter's settings into the controls while the updating flag is raised so their change events do
 * not re-render. The Shown event renders the first preview. After that, each control handler
 * returns early while updating is set, and otherwise calls RefreshFilter. RefreshFilter copies the
 * control state into the filter, applies the filter to orgImg to produce dstImg, and fits the
 * result in the preview. A screen color-pick mode captures the mouse and reads display pixels
 * through GDI to set the second color.
 */
using AdobeColorPicker;
using RenleZa;
using RenleZa.Controls;
using PopArtLibrary;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Velnefen {
	public class GalateaForm: Form {
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// Init reloads the control texts only when the stored language differs from this value, so
		/// -1 means no texts have been loaded yet.
		/// </summary>
		private int language = -1;
		private RenleZa.Controls.ColorPick colorPick;
		/// <summary>
		/// Raised while code writes into controls; every handler checks it and returns, so
		/// programmatic changes neither render nor write half-set values back into the filter.
		/// </summary>
		bool updating = false;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private RenleZa.PreviewControl previewControl;
		private System.Windows.Forms.RadioButton radioCurrentImage;
		/// <summary>
		/// One picker dialog, reused for every color button click through Util.SetColor.
		/// </summary>
		private ColorPickerForm colorPickerForm =
			new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);
		public System.Windows.Forms.Button btnColor2;
		private System.Windows.Forms.RadioButton radioGradient;
		private System.Windows.Forms.RadioButton radioColor;
		private System.Windows.Forms.RadioButton radioImage;
		private System.Windows.Forms.RadioButton radioTransparent;
		private Cursor cursorColorPick;
		/// <summary>
		/// True while screen pick mode is active for the second color; both mouse handlers do
		/// nothing while it is false.
		/// </summary>
		private bool pickColor2 = false;
		Galatea filter;
		/// <summary>
		/// orgImg is the source passed in and is only read here; dstImg holds the latest rendered
		/// result, which the preview shows and Image returns.
		/// </summary>
		Bitmap orgImg = null;
		Bitmap dstImg = null;
		/// <summary>
		/// Holds the loaded background picture that the filter's TextureBrush is built on; it is
		/// disposed only when OpenFile replaces it.
		/// </summary>
		Bitmap bgImg = null;
		/// <summary>
		/// Last chosen path, passed back to the open dialog; an empty string means no file was
		/// chosen.
		/// </summary>
		string file = "";
		RenleZa.Controls.ButtonFolder btnOpen;
		RenleZa.Controls.ButtonPick btnPick2;
		private Random rand = new Random();
		private MCGradientControl mcGradientControl;
		private System.Windows.Forms.GroupBox groupBackground;
		private System.Windows.Forms.RadioButton radioDaliStyle;
		public System.Windows.Forms.CheckBox chkCubes;
		private System.Windows.Forms.Button btnOKExportAsLayers;
		public System.Windows.Forms.CheckBox chkDaliStyle;

		/// <summary>
		/// Thin wrappers over the GDI device-context calls that the color-pick mouse handlers use
		/// to read a screen pixel.
		/// </summary>
		public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }

		public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }

		public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }

		public GalateaForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Reorders the tab indices of all child controls after the designer has created them.
			SortTabIndex sortTabIndex = new SortTabIndex();
			sortTabIndex.Sort(this);

			// Keeps the floating color readout above the preview; it stays hidden until pick mode
			// moves the mouse.
			colorPick.BringToFront();

			Utility.SetWindowSize(this, false);

			cursorColorPick = Settings.CURSOR_COLORPICKER;

			colorPick.Visible = false;

			previewControl.SizeMode = PictureBoxSizeMode.StretchImage;
		}

		/// <summary>
		///   Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		///   Required method for Designer support - do not modify
		///   the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.panel1 = new System.Windows.Forms.Panel();
			this.chkCubes = new System.Windows.Forms.CheckBox();
			this.groupBackground = new System.Windows.Forms.GroupBox();
			this.radioDaliStyle = new System.Windows.Forms.RadioButton();
			this.radioCurrentImage = new System.Windows.Forms.RadioButton();
			this.btnOpen = new RenleZa.Controls.ButtonFolder();
			this.btnPick2 = new RenleZa.Controls.ButtonPick();
			this.radioTransparent = new System.Windows.Forms.RadioButton();
			this.mcGradientControl = new RenleZa.Controls.MCGradientControl();
			this.btnColor2 = new System.Windows.Forms.Button();
			this.radioImage = new System.Windows.Forms.RadioButton();
			this.radioGradient = new System.Windows.Forms.RadioButton();
			this.radioColor = new System.Windows.Forms.RadioButton();
			this.chkDaliStyle = new System.Windows.Forms.CheckBox();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnOKExportAsLayers = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.previewControl = new RenleZa.PreviewControl();
			this.colorPick = new RenleZa.Controls.ColorPick();
			this.panel1.SuspendLayout();
			this.groupBackground.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnOpen)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnPick2)).BeginInit();
			this.panelButtons.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.chkCubes);
			this.panel1.Controls.Add(this.groupBackground);
			this.panel1.Controls.Add(this.chkDaliStyle);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(556, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(282, 574);
			this.panel1.TabIndex = 1;
			// 
			// chkCubes
			// 
			this.chkCubes.AutoSize = true;
			this.chkCubes.Location = new System.Drawing.Point(8, 44);
			this.chkCubes.Name = "chkCubes";
			this.chkCubes.Size = new System.Drawing.Size(71, 24);
			this.chkCubes.TabIndex = 186;
			this.chkCubes.Text = "Cubes";
			this.chkCubes.CheckedChanged += new System.EventHandler(this.chkCubes_CheckedChanged);
			// 
			// groupBackground
			// 
			this.groupBackground.Controls.Add(this.radioDaliStyle);
			this.groupBackground.Controls.Add(this.radioCurrentImage);
			this.groupBackground.Controls.Add(this.btnOpen);
			this.groupBackground.Controls.Add(this.btnPick2);
			this.groupBackground.Controls.Add(this.radioTransparent);
			this.groupBackground.Controls.Add(this.mcGradientControl);
			this.groupBackground.Controls.Add(this.btnColor2);
			this.groupBackground.Controls.Add(this.radioImage);
			this.groupBackground.Controls.Add(this.radioGradient);
			this.groupBackground.Controls.Add(this.radioColor);
			this.groupBackground.Location = new System.Drawing.Point(8, 80);
			this.groupBackground.Name = "groupBackground";
			this.groupBackground.Size = new System.Drawing.Size(264, 221);
			this.groupBackground.TabIndex = 185;
			this.groupBackground.TabStop = false;
			this.groupBackground.Text = "Background";
			// 
			// radioDaliStyle
			// 
			this.radioDaliStyle.AutoSize = true;
			this.radioDaliStyle.Checked = true;
			this.radioDaliStyle.Location = new System.Drawing.Point(12, 28);
			this.radioDaliStyle.Name = "radioDaliStyle";
			this.radioDaliStyle.Size = new System.Drawing.Size(155, 24);
			this.radioDaliStyle.TabIndex = 174;
			this.radioDaliStyle.TabStop = true;
			this.radioDaliStyle.Text = "Salvador Dalí Style";
			this.radioDaliStyle.UseVisualStyleBackColor = true;
			this.radioDaliStyle.CheckedChanged += new System.EventHandler(this.radioDaliStyle_CheckedChanged);
			// 
			// radioCurrentImage
			// 
			this.radioCurrentImage.AutoSize = true;
			this.radioCurrentImage.Location = new System.Drawing.Point(12, 60);
			this.radioCurrentImage.Name = "radioCurrentImage";
			this.radioCurrentImage.Size = new System.Drawing.Size(124, 24);
			this.radioCurrentImage.TabIndex = 173;
			this.radioCurrentImage.Text = "Current Image";
			this.radioCurrentImage.UseVisualStyleBackColor = true;
			this.radioCurrentImage.CheckedChanged += new System.EventHandler(this.radioCurrentImage_CheckedChanged);
			// 
			// btnOpen
			// 
			this.btnOpen.Location = new System.Drawing.Point(192, 184);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(28, 28);
			this.btnOpen.TabIndex = 175;
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// btnPick2
			// 
			this.btnPick2.Location = new System.Drawing.Point(228, 120);
			this.btnPick2.Name = "btnPick2";
			this.btnPick2.Size = new System.Drawing.Size(28, 28);
			this.btnPick2.TabIndex = 8;
			this.btnPick2.Click += new System.EventHandler(this.btnPick2_Click);
			// 
			// radioTransparent
			// 
			this.radioTransparent.AutoSize = true;
			this.radioTransparent.Location = new System.Drawing.Point(12, 92);
			this.radioTransparent.Name = "radioTransparent";
			this.radioTransparent.Size = new System.Drawing.Size(107, 24);
			this.radioTransparent.TabIndex = 2;
			this.radioTransparent.Text = "Transparent";
			this.radioTransparent.UseVisualStyleBackColor = true;
			this.radioTransparent.CheckedChanged += new System.EventHandler(this.radioTransparent_CheckedChanged);
			// 
			// mcGradientControl
			// 
			this.mcGradientControl.Location = new System.Drawing.Point(192, 152);
			this.mcGradientControl.Name = "mcGradientControl";
			this.mcGradientControl.Size = new System.Drawing.Size(28, 28);
			this.mcGradientControl.TabIndex = 9;
			this.mcGradientControl.MCGradientChanged += new System.EventHandler(this.mcGradientControl_MCGradientChanged);
			// 
			// btnColor2
			// 
			this.btnColor2.BackColor = System.Drawing.Color.White;
			this.btnColor2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnColor2.Location = new System.Drawing.Point(192, 120);
			this.btnColor2.Name = "btnColor2";
			this.btnColor2.Size = new System.Drawing.Size(28, 28);
			this.btnColor2.TabIndex = 7;
			this.btnColor2.UseVisualStyleBackColor = true;
			this.btnColor2.BackColorChanged += new System.EventHandler(this.btnColor2_BackColorChanged);
			this.btnColor2.Click += new System.EventHandler(this.btnColor2_Click);
			// 
			// radioImage
			// 
			this.radioImage.AutoSize = true;
			this.radioImage.Location = new System.Drawing.Point(12, 188);
			this.radioImage.Name = "radioImage";
			this.radioImage.Size = new System.Drawing.Size(72, 24);
			this.radioImage.TabIndex = 4;
			this.radioImage.Text = "Image";
			this.radioImage.UseVisualStyleBackColor = true;
			this.radioImage.CheckedChanged += new System.EventHandler(this.radioImage_CheckedChanged);
			// 
			// radioGradient
			// 
			this.radioGradient.AutoSize = true;
			this.radioGradient.Location = new System.Drawing.Point(12, 156);
			this.radioGradient.Name = "radioGradient";
			this.radioGradient.Size = new System.Drawing.Size(87, 24);
			this.radioGradient.TabIndex = 3;
			this.radioGradient.Text = "Gradient";
			this.radioGradient.UseVisualStyleBackColor = true;
			this.radioGradient.CheckedChanged += new System.EventHandler(this.radioGradient_CheckedChanged);
			// 
			// radioColor
			// 
			this.radioColor.AutoSize = true;
			this.radioColor.Location = new System.Drawing.Point(12, 124);
			this.radioColor.Name = "radioColor";
			this.radioColor.Size = new System.Drawing.Size(66, 24);
			this.radioColor.TabIndex = 161;
			this.radioColor.Text = "Color";
			this.radioColor.UseVisualStyleBackColor = true;
			this.radioColor.CheckedChanged += new System.EventHandler(this.radioColor_CheckedChanged);
			// 
			// chkDaliStyle
			// 
			this.chkDaliStyle.AutoSize = true;
			this.chkDaliStyle.Checked = true;
			this.chkDaliStyle.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkDaliStyle.Location = new System.Drawing.Point(8, 12);
			this.chkDaliStyle.Name = "chkDaliStyle";
			this.chkDaliStyle.Size = new System.Drawing.Size(156, 24);
			this.chkDaliStyle.TabIndex = 184;
			this.chkDaliStyle.Text = "Salvador Dalí Style";
			this.chkDaliStyle.CheckedChanged += new System.EventHandler(this.chkDaliBackground_CheckedChanged);
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.panel2);
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelButtons.Location = new System.Drawing.Point(0, 530);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(556, 44);
			this.panelButtons.TabIndex = 138;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btnOKExportAsLayers);
			this.panel2.Controls.Add(this.btnCancel);
			this.panel2.Controls.Add(this.btnOK);
			this.panel2.Location = new System.Drawing.Point(60, 4);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(428, 36);
			this.panel2.TabIndex = 70;
			// 
			// btnOKExportAsLayers
			// 
			this.btnOKExportAsLayers.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnOKExportAsLayers.Location = new System.Drawing.Point(116, 4);
			this.btnOKExportAsLayers.Name = "btnOKExportAsLayers";
			this.btnOKExportAsLayers.Size = new System.Drawing.Size(200, 28);
			this.btnOKExportAsLayers.TabIndex = 116;
			this.btnOKExportAsLayers.Text = "OK + Export as Layers";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(320, 4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 28);
			this.btnCancel.TabIndex = 112;
			this.btnCancel.Text = "Cancel";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(8, 4);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(100, 28);
			this.btnOK.TabIndex = 111;
			this.btnOK.Text = "OK";
			// 
			// previewControl
			// 
			this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.previewControl.EventsOnly = false;
			this.previewControl.Filter = null;
			this.previewControl.Image = null;
			this.previewControl.Location = new System.Drawing.Point(0, 0);
			this.previewControl.Margin = new System.Windows.Forms.Padding(4);
			this.previewControl.Name = "previewControl";
			this.previewControl.ShowToolbar = true;
			this.previewControl.Size = new System.Drawing.Size(556, 530);
			this.previewControl.TabIndex = 139;
			this.previewControl.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.previewControl_RefreshControls);
			this.previewControl.RandomValues += new System.EventHandler(this.previewControl_RandomValues);
			this.previewControl.Help += new System.EventHandler(this.previewControl_Help);
			// 
			// colorPick
			// 
			this.colorPick.BackColor = System.Drawing.SystemColors.Control;
			this.colorPick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorPick.color = 0;
			this.colorPick.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.colorPick.Location = new System.Drawing.Point(116, 244);
			this.colorPick.Name = "colorPick";
			this.colorPick.Size = new System.Drawing.Size(292, 82);
			this.colorPick.TabIndex = 6;
			this.colorPick.Visible = false;
			// 
			// GalateaForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.ClientSize = new System.Drawing.Size(838, 574);
			this.Controls.Add(this.colorPick);
			this.Controls.Add(this.previewControl);
			this.Controls.Add(this.panelButtons);
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.Name = "GalateaForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Galatea of the Spheres";
			this.Shown += new System.EventHandler(this.GalateaForm_Shown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GalateaForm_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GalateaForm_MouseMove);
			this.Resize += new System.EventHandler(this.GalateaForm_Resize);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.groupBackground.ResumeLayout(false);
			this.groupBackground.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnOpen)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnPick2)).EndInit();
			this.panelButtons.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		void GalateaForm_Resize(object sender, EventArgs e) {
			// Centers the button strip; for example, a 556-pixel-wide strip and a 428-pixel-wide
			// panel2 give Left = 64.
			panel2.Left = (panelButtons.ClientRectangle.Width - panel2.Width) / 2;
			previewControl.FitPicture(dstImg, false);
		}

		/// <summary>
		/// Must run before the form is shown, because it connects the preview and gradient controls
		/// to the shared settings. Export as Layers is disabled for collages.
		/// </summary>
		public void Init() {
			StaticVariables staticVariables = ToolTipForm.staticVariables;
			previewControl.Init(staticVariables, FormMain.randomImagesForm);
			mcGradientControl.Init(staticVariables, FormMain.ShowHelp);
			btnOKExportAsLayers.Enabled = !staticVariables.isCollage;
			if(language != staticVariables.language) {
				language = staticVariables.language;
				btnOKExportAsLayers.Text = LP.Text( language, 283 );
				btnCancel.Text = LP.Text(language, 174);
				groupBackground.Text = LP.Text(language, 149);
				radioDaliStyle.Text = LP.Text( language, 1218 );
				radioCurrentImage.Text = LP.Text(language, 233);
				radioColor.Text = LP.Text(language, 205);
				radioTransparent.Text = LP.Text(language, 645);
				radioGradient.Text = LP.Text(language, 320);
				radioImage.Text = LP.Text(language, 352);
				chkDaliStyle.Text = LP.Text( language, 1218 );
				chkCubes.Text = LP.Text( language, 232 );
				Text = LP.Name(language, EffectType.Galatea);
			}
		}

		// Assume the property Image is not going to be used before the control becomes visible
		public Bitmap Image {
			get {
				// Renders on demand from the current control values, without adding a history
				// entry, when no valid result exists yet.
				if(!Utility.ValidBitmap(dstImg))
					RefreshFilter(true, false);
				return dstImg; 
			}
			set {
				orgImg = value;
				previewControl.Image = orgImg;
				try {
					// The unmodified clone serves as the initial result so the preview has a
					// picture before the first render; a null value throws here and is reported.
					dstImg = (Bitmap)orgImg.Clone();

					previewControl.FitPicture(dstImg, true, false, false);
				}
				catch(Exception ex) {
					MyMsgBox.ErrorBoxDev(this, ex);
				}
			} 
		}

		// Assume the property Filter is not going to be used before the control becomes visible
		public IFilter Filter {
			get {
				return filter;
			} 
			set {
				// Raised across the whole copy so that checking radios and boxes here does not
				// trigger renders; it is cleared after the catch, so an error cannot leave it set.
				updating = true;
				
				try {
					// A filter that is not a Galatea throws an InvalidCastException here, which is
					// caught and reported.
					filter = (Galatea)value;

					previewControl.Filter = filter;

					mcGradientControl.SetGradient(filter.MCGradient);

					btnColor2.BackColor = filter.Color2;

					// Exactly one radio button is checked for each background type; any unmatched
					// value falls back to Color.
					if(filter.Background == BackgroundType.DaliStyle)
						radioDaliStyle.Checked = true;
					else if(filter.Background == BackgroundType.CurrentImage)
						radioCurrentImage.Checked = true;
					else if(filter.Background == BackgroundType.Transparent)
						radioTransparent.Checked = true;
					else if(filter.Background == BackgroundType.Gradient)
						radioGradient.Checked = true;
					else if(filter.Background == BackgroundType.Image)
						radioImage.Checked = true;
					else
						radioColor.Checked = true;

					chkDaliStyle.Checked = filter.DaliStyle;
					chkCubes.Checked = filter.Cubes;
				}
				catch ( Exception ex ) {
					MyMsgBox.ErrorBoxDev( this, ex );
				}
				
				updating = false;
			}
		}
		
		private void btnColor2_Click(object sender, System.EventArgs e) {
			button_Click( btnColor2 );
		}
		
		private void button_Click( System.Windows.Forms.Button button ) {
			Util.SetColor( updating, colorPickerForm, button );
		}

		private void btnColor1_BackColorChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			RefreshFilter();
		}

		private void btnColor2_BackColorChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			// A new second color switches the background to Color. Checking the radio fires
			// radioColor_CheckedChanged, which renders, so each path renders exactly once.
			if(radioColor.Checked)
				RefreshFilter();
			else
				radioColor.Checked = true;
		}

		/// <summary>
		/// While pick mode holds mouse capture, clicks anywhere come here. A left click reads the
		/// pixel under the cursor, and any button ends pick mode.
		/// </summary>
		private void GalateaForm_MouseDown(object sender, MouseEventArgs e) {
			if(!pickColor2)
				return;

			if(e.Button == MouseButtons.Left) {
				try {
					IntPtr hdc = CreateDC("Display", null, null, IntPtr.Zero);
					
					Point point = PointToScreen(new Point( e.X, e.Y ));
					int pixel = GetPixel(hdc, point.X, point.Y);
					DeleteDC(hdc);

					// GetPixel returns a Win32 COLORREF with red in the low byte; for example,
					// 0x00FF8040 gives R=0x40, G=0x80, B=0xFF.
					Color color = Color.FromArgb( pixel & 0xFF,
						(pixel & 0xFF00) >> 8, (pixel & 0xFF0000) >> 16 );
	        			  
					if( pickColor2 )
						btnColor2.BackColor = color;
				}
				catch(Exception ex) {
					MyMsgBox.ErrorBoxDev(this, ex);
				}
			}

			pickColor2 = false;
			Capture = false;
			Cursor = Cursors.Default;
			colorPick.Visible = false;
		}

		/// <summary>
		/// Moves the readout 16 pixels from the cursor and flips it to the other side near the
		/// edge. For example, with a client width of 838, a readout width of 292 and e.X=600, 616
		/// &gt; 546, so X becomes 600-292-16 = 292.
		/// </summary>
		private void GalateaForm_MouseMove(object sender, MouseEventArgs e) {
			if(!pickColor2)
				return;

			try {
				IntPtr hdc = CreateDC( "Display", null, null, IntPtr.Zero );
				
				Point point = PointToScreen( new Point( e.X, e.Y ) );
				var pixel = GetPixel( hdc, point.X, point.Y );
				DeleteDC( hdc );

				colorPick.Location = new Point(
					( e.X + 16 > ClientRectangle.Width - colorPick.Width ) ? e.X - colorPick.Width - 16 : e.X + 16,
					( e.Y + 16 > ClientRectangle.Height - colorPick.Height ) ? e.Y - colorPick.Height - 20 : e.Y + 16 );

				// The raw COLORREF value is passed to the readout without unpacking it.
				colorPick.color = pixel;
				colorPick.Visible = true;
			}
			catch(Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		private void btnPick2_Click(object sender, EventArgs e) {
			btnPick_Click( ref pickColor2 );
		}

		/// <summary>
		/// Takes the flag by reference and starts pick mode only when it is off, so repeated clicks
		/// change nothing.
		/// </summary>
		private void btnPick_Click( ref bool pickColor ) {
			if(!pickColor) {
				pickColor = true;
				Capture = true;
				Cursor = cursorColorPick;
			}
		}

		private void trackCount_SliderMouseUp(object sender, System.EventArgs e) {
			if(updating)
				return;

			RefreshFilter();
		}

		private void GalateaForm_Shown(object sender, EventArgs e) {
			// The filter already matches the controls here, so the form renders without reading
			// the controls back and records the result in history.
			RefreshFilter(false, true);
		}

		private void radioDaliStyle_CheckedChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			if(radioDaliStyle.Checked)
				RefreshFilter();
		}

		private void radioCurrentImage_CheckedChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			if(radioCurrentImage.Checked)
				RefreshFilter();
		}

		private void radioColor_CheckedChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			if(radioColor.Checked)
				RefreshFilter();
		}

		private void radioTransparent_CheckedChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			if(radioTransparent.Checked) 
				RefreshFilter();
		}

		private void radioGradient_CheckedChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			if(radioGradient.Checked)
				RefreshFilter();
		}

		private void mcGradientControl_MCGradientChanged(object sender, EventArgs e) {
			if(updating)
				return;

			// Follows the same one-render pattern as btnColor2_BackColorChanged: it renders
			// directly or checks the radio so that the radio's handler renders.
			if(radioGradient.Checked)
				RefreshFilter();
			else
				radioGradient.Checked = true;
		}

		private void radioImage_CheckedChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			if(radioImage.Checked) {
				// With no texture loaded yet, selecting Image opens a file; on success, OpenFile
				// renders.
				if(filter.TextureBrush == null)
					OpenFile();
				else
				    RefreshFilter();
			}
		}
		
		private void chkDaliBackground_CheckedChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			RefreshFilter();
		}

		private void chkCubes_CheckedChanged(object sender, System.EventArgs e) {
			if(updating)
				return;

			RefreshFilter();
		}

		private void RefreshFilter() {
			RefreshFilter(true, true);
		}
		
		/// <summary>
		/// updateFilter=false renders from the filter's own settings, which callers use when the
		/// filter, not the controls, is the source of truth. Without orgImg or filter there is
		/// nothing to render.
		/// </summary>
		private void RefreshFilter(bool updateFilter, bool addToHistory) {
			if(orgImg == null || filter == null)
				return;
				
			Cursor = Cursors.WaitCursor;
			// Repaints now so the wait cursor shows before a possibly long Apply.
			this.Refresh();
			
			try {
				if(updateFilter) {
					filter.Color2 = btnColor2.BackColor;
					if(radioDaliStyle.Checked)
						filter.Background = BackgroundType.DaliStyle;
					else if(radioCurrentImage.Checked)
						filter.Background = BackgroundType.CurrentImage;
					else if(radioTransparent.Checked)
						filter.Background = BackgroundType.Transparent;
					else if(radioGradient.Checked)
						filter.Background = BackgroundType.Gradient;
					else if(radioImage.Checked)
						filter.Background = BackgroundType.Image;
					else
						filter.Background = BackgroundType.Color;
					filter.MCGradient = mcGradientControl.GetGradient();
					filter.DaliStyle = chkDaliStyle.Checked;
					filter.Cubes = chkCubes.Checked;
				}

				dstImg = filter.Apply(orgImg);
			}
			catch {
				// If Apply throws, the preview falls back to an unmodified copy of the source
				// instead of a stale or null result.
				dstImg = (Bitmap) orgImg.Clone();
			}

			previewControl.FitPicture(dstImg, true, false, addToHistory);

			// Writing Color2 back would otherwise fire btnColor2_BackColorChanged and start a
			// second render.
			updating = true;

			try {
				btnColor2.BackColor = filter.Color2;
			}
			catch(Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}

			updating = false;
			Cursor = Cursors.Default;
		}

		private void btnOpen_Click(object sender, EventArgs e) {
			OpenFile();
		}

		private void OpenFile() {
			try {
				// The previous path seeds the dialog; an empty result means the dialog was
				// cancelled.
				file = RenleZa.Utility.OpenFile( file );

				if(file != "") {
					this.Refresh();

					Bitmap image = MyImage.FromFile( file );

					if(image != null) {
						try {
							// The old background is disposed before it is replaced. bgImg must
							// stay alive while the TextureBrush built on it is in use.
							RenleZa.Utility.DisposeImage( ref bgImg );
							bgImg = image;
							filter.TextureBrush = new TextureBrush( bgImg );
						}
						catch(Exception ex) {
							MyMsgBox.ErrorBoxDev(this, ex);
						}

						// Renders only when a brush now exists, using the same
						// direct-or-check-radio pattern as the color handlers.
						if(filter.TextureBrush != null) {
							if(radioImage.Checked)
							    RefreshFilter();
							else
								radioImage.Checked = true;
						}
					}
				}
			}
			catch(Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		private void previewControl_RefreshControls(object sender, RefreshControlsEventArgs e) {
			// Reassigning the current filter pushes its settings, for example after the preview
			// restores a state, into the controls. The render then skips reading them back.
			Filter = Filter;
			RefreshFilter(false, e.AddToHistory);
		}

		private void previewControl_RandomValues(object sender, EventArgs e) {
			// Randomizes the filter, shows the new values in the controls, then renders from the
			// filter and records the result in history.
			filter.RandomValues();
			Filter = Filter;
			RefreshFilter(false, true);
		}

		private void previewControl_Help(object sender, EventArgs e) {
			FormMain.ShowHelp( EffectType.Galatea );
		}
	}
}
