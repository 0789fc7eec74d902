/*
 * A dialog that edits a Watermark filter and shows the result in a Preview control. Each control
 * handler writes its value into the shared filter and then calls RefreshFilter, which re-renders
 * the preview. The updating flag silences those handlers while code sets controls itself, as the
 * Filter setter, the random-values handler and UpdateWaterMark do. The handlers read filter
 * without a null check, so the Filter setter must run before the user acts. Typed text reaches the
 * filter through a one-second debounce timer. Image mode enables Tile and Align, while text mode
 * forces Align.
 */
using RenleZa;
using PopArtLibrary;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Velnefen {
	/// <summary>
	/// Summary description for WatermarkForm.
	/// </summary>
	public class WatermarkForm: Form {
		/// <summary>
		/// Every handler that reads this assumes the Filter setter has run first.
		/// </summary>
		Watermark filter;
		/// <summary>
		/// True while code is setting controls, so their change handlers do not write back into the
		/// filter or trigger extra preview refreshes.
		/// </summary>
		bool updating;
		/// <summary>
		/// Created lazily by the random-values handler or the text button, then reused. The
		/// random-values handler gives it filter.textTool itself, while btnText_Click gives it a
		/// copy.
		/// </summary>
		TextForm textForm;


		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>

		private Panel panel1;
		private Button cancelButton;
		private Button okButton;
		private MyTrackbar trackIntensity;
		private GroupBox groupBox1;
		private Label lblOpen;
		private RenleZa.Controls.ButtonFolder btnOpen;
		private MyTrackbar trackAngle;
		private CheckBox chkRelief;
		private Preview preview;
		private Panel panelTexture;
		private RadioButton radioTile;
		private RadioButton radioAlign;
		private ComboBox cmbAnchor;
		private RadioButton radioText;
		private RadioButton radioImage;
		private TextBox txtText;
		private GroupBox groupText;
		private GroupBox groupImage;
		private ImageList imageList1;
		private Button btnText;
		private Label lblFormat;
		private PreviewPicture picTexture;
		private Panel panel2;
		private Panel panelAlignment;
		/// <summary>
		/// Its 1000 ms interval is both the tick period and the quiet time the Tick handler waits
		/// for. Text changes start it, and the Tick handler or the Filter setter stops it.
		/// </summary>
		private Timer timerTextBox1;
		private IContainer components;
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WatermarkForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.groupText = new System.Windows.Forms.GroupBox();
			this.btnText = new System.Windows.Forms.Button();
			this.lblFormat = new System.Windows.Forms.Label();
			this.txtText = new System.Windows.Forms.TextBox();
			this.groupImage = new System.Windows.Forms.GroupBox();
			this.panelTexture = new System.Windows.Forms.Panel();
			this.picTexture = new RenleZa.PreviewPicture();
			this.btnOpen = new RenleZa.Controls.ButtonFolder();
			this.lblOpen = new System.Windows.Forms.Label();
			this.panelAlignment = new System.Windows.Forms.Panel();
			this.radioText = new System.Windows.Forms.RadioButton();
			this.radioImage = new System.Windows.Forms.RadioButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cmbAnchor = new System.Windows.Forms.ComboBox();
			this.radioAlign = new System.Windows.Forms.RadioButton();
			this.trackAngle = new RenleZa.MyTrackbar();
			this.chkRelief = new System.Windows.Forms.CheckBox();
			this.trackIntensity = new RenleZa.MyTrackbar();
			this.radioTile = new System.Windows.Forms.RadioButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.panel2 = new System.Windows.Forms.Panel();
			this.preview = new RenleZa.Preview();
			this.timerTextBox1 = new System.Windows.Forms.Timer(this.components);
			this.panel1.SuspendLayout();
			this.groupText.SuspendLayout();
			this.groupImage.SuspendLayout();
			this.panelTexture.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.btnOpen)).BeginInit();
			this.panelAlignment.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupText);
			this.panel1.Controls.Add(this.groupImage);
			this.panel1.Controls.Add(this.panelAlignment);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(749, 318);
			this.panel1.TabIndex = 1;
			// 
			// groupText
			// 
			this.groupText.Controls.Add(this.btnText);
			this.groupText.Controls.Add(this.lblFormat);
			this.groupText.Controls.Add(this.txtText);
			this.groupText.Location = new System.Drawing.Point(379, 129);
			this.groupText.Name = "groupText";
			this.groupText.Size = new System.Drawing.Size(360, 143);
			this.groupText.TabIndex = 75;
			this.groupText.TabStop = false;
			// 
			// btnText
			// 
			this.btnText.BackColor = System.Drawing.SystemColors.Control;
			this.btnText.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnText.Image = ((System.Drawing.Image)(resources.GetObject("btnText.Image")));
			this.btnText.Location = new System.Drawing.Point(10, 18);
			this.btnText.Name = "btnText";
			this.btnText.Size = new System.Drawing.Size(28, 28);
			this.btnText.TabIndex = 71;
			this.btnText.UseVisualStyleBackColor = true;
			this.btnText.Click += new System.EventHandler(this.btnText_Click);
			// 
			// lblFormat
			// 
			this.lblFormat.AutoSize = true;
			this.lblFormat.Location = new System.Drawing.Point(43, 23);
			this.lblFormat.Name = "lblFormat";
			this.lblFormat.Size = new System.Drawing.Size(87, 20);
			this.lblFormat.TabIndex = 72;
			this.lblFormat.Text = "Format Text";
			// 
			// txtText
			// 
			this.txtText.Location = new System.Drawing.Point(10, 51);
			this.txtText.Multiline = true;
			this.txtText.Name = "txtText";
			this.txtText.Size = new System.Drawing.Size(340, 83);
			this.txtText.TabIndex = 75;
			this.txtText.Text = "Watermark";
			this.txtText.TextChanged += new System.EventHandler(this.txtText_TextChanged);
			// 
			// groupImage
			// 
			this.groupImage.Controls.Add(this.panelTexture);
			this.groupImage.Controls.Add(this.btnOpen);
			this.groupImage.Controls.Add(this.lblOpen);
			this.groupImage.Location = new System.Drawing.Point(10, 129);
			this.groupImage.Name = "groupImage";
			this.groupImage.Size = new System.Drawing.Size(360, 143);
			this.groupImage.TabIndex = 74;
			this.groupImage.TabStop = false;
			// 
			// panelTexture
			// 
			this.panelTexture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelTexture.Controls.Add(this.picTexture);
			this.panelTexture.Location = new System.Drawing.Point(10, 18);
			this.panelTexture.Name = "panelTexture";
			this.panelTexture.Size = new System.Drawing.Size(120, 116);
			this.panelTexture.TabIndex = 70;
			// 
			// picTexture
			// 
			this.picTexture.Image = null;
			this.picTexture.Location = new System.Drawing.Point(19, 18);
			this.picTexture.Name = "picTexture";
			this.picTexture.Size = new System.Drawing.Size(77, 74);
			this.picTexture.TabIndex = 0;
			// 
			// btnOpen
			// 
			this.btnOpen.Location = new System.Drawing.Point(139, 18);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(34, 33);
			this.btnOpen.TabIndex = 71;
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// lblOpen
			// 
			this.lblOpen.AutoSize = true;
			this.lblOpen.Location = new System.Drawing.Point(173, 23);
			this.lblOpen.Name = "lblOpen";
			this.lblOpen.Size = new System.Drawing.Size(45, 20);
			this.lblOpen.TabIndex = 60;
			this.lblOpen.Text = "Open";
			// 
			// panelAlignment
			// 
			this.panelAlignment.Controls.Add(this.radioText);
			this.panelAlignment.Controls.Add(this.radioImage);
			this.panelAlignment.Location = new System.Drawing.Point(10, 97);
			this.panelAlignment.Name = "panelAlignment";
			this.panelAlignment.Size = new System.Drawing.Size(460, 32);
			this.panelAlignment.TabIndex = 73;
			// 
			// radioText
			// 
			this.radioText.AutoSize = true;
			this.radioText.Checked = true;
			this.radioText.Location = new System.Drawing.Point(370, 5);
			this.radioText.Name = "radioText";
			this.radioText.Size = new System.Drawing.Size(57, 24);
			this.radioText.TabIndex = 74;
			this.radioText.TabStop = true;
			this.radioText.Text = "Text";
			this.radioText.UseVisualStyleBackColor = true;
			this.radioText.CheckedChanged += new System.EventHandler(this.radioText_CheckedChanged);
			// 
			// radioImage
			// 
			this.radioImage.AutoSize = true;
			this.radioImage.Location = new System.Drawing.Point(5, 5);
			this.radioImage.Name = "radioImage";
			this.radioImage.Size = new System.Drawing.Size(72, 24);
			this.radioImage.TabIndex = 73;
			this.radioImage.Text = "Image";
			this.radioImage.UseVisualStyleBackColor = true;
			this.radioImage.CheckedChanged += new System.EventHandler(this.radioImage_CheckedChanged);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(379, 282);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(96, 26);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(278, 282);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(96, 26);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cmbAnchor);
			this.groupBox1.Controls.Add(this.radioAlign);
			this.groupBox1.Controls.Add(this.trackAngle);
			this.groupBox1.Controls.Add(this.chkRelief);
			this.groupBox1.Controls.Add(this.trackIntensity);
			this.groupBox1.Controls.Add(this.radioTile);
			this.groupBox1.Location = new System.Drawing.Point(10, 5);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(729, 87);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			// 
			// cmbAnchor
			// 
			this.cmbAnchor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAnchor.Items.AddRange(new object[] {
            "Top Left",
            "Top",
            "Top Right",
            "Left",
            "Middle",
            "Right",
            "Bottom Left",
            "Bottom",
            "Bottom Right"});
			this.cmbAnchor.Location = new System.Drawing.Point(571, 51);
			this.cmbAnchor.Name = "cmbAnchor";
			this.cmbAnchor.Size = new System.Drawing.Size(149, 28);
			this.cmbAnchor.TabIndex = 72;
			this.cmbAnchor.SelectedIndexChanged += new System.EventHandler(this.cmbAnchor_SelectedIndexChanged);
			// 
			// radioAlign
			// 
			this.radioAlign.AutoSize = true;
			this.radioAlign.Checked = true;
			this.radioAlign.Location = new System.Drawing.Point(451, 55);
			this.radioAlign.Name = "radioAlign";
			this.radioAlign.Size = new System.Drawing.Size(65, 24);
			this.radioAlign.TabIndex = 71;
			this.radioAlign.TabStop = true;
			this.radioAlign.Text = "Align";
			this.radioAlign.UseVisualStyleBackColor = true;
			// 
			// trackAngle
			// 
			this.trackAngle.BackColor = System.Drawing.SystemColors.Control;
			this.trackAngle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackAngle.GradientColor1 = System.Drawing.Color.Black;
			this.trackAngle.GradientColor2 = System.Drawing.Color.White;
			this.trackAngle.Location = new System.Drawing.Point(10, 51);
			this.trackAngle.Name = "trackAngle";
			this.trackAngle.Size = new System.Drawing.Size(345, 28);
			this.trackAngle.TabIndex = 64;
			this.trackAngle.SliderMouseUp += new System.EventHandler(this.trackAngle_SliderMouseUp);
			// 
			// chkRelief
			// 
			this.chkRelief.Checked = true;
			this.chkRelief.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkRelief.Location = new System.Drawing.Point(370, 23);
			this.chkRelief.Name = "chkRelief";
			this.chkRelief.Size = new System.Drawing.Size(72, 23);
			this.chkRelief.TabIndex = 67;
			this.chkRelief.Text = "Relief";
			this.chkRelief.CheckedChanged += new System.EventHandler(this.chkRelief_CheckedChanged);
			// 
			// trackIntensity
			// 
			this.trackIntensity.BackColor = System.Drawing.SystemColors.Control;
			this.trackIntensity.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackIntensity.GradientColor1 = System.Drawing.Color.Black;
			this.trackIntensity.GradientColor2 = System.Drawing.Color.White;
			this.trackIntensity.Location = new System.Drawing.Point(10, 18);
			this.trackIntensity.Name = "trackIntensity";
			this.trackIntensity.Size = new System.Drawing.Size(345, 28);
			this.trackIntensity.TabIndex = 1;
			this.trackIntensity.SliderMouseUp += new System.EventHandler(this.trackIntensity_SliderMouseUp);
			// 
			// radioTile
			// 
			this.radioTile.AutoSize = true;
			this.radioTile.Location = new System.Drawing.Point(451, 23);
			this.radioTile.Name = "radioTile";
			this.radioTile.Size = new System.Drawing.Size(54, 24);
			this.radioTile.TabIndex = 70;
			this.radioTile.Text = "Tile";
			this.radioTile.UseVisualStyleBackColor = true;
			this.radioTile.CheckedChanged += new System.EventHandler(this.radioTile_CheckedChanged);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			this.imageList1.Images.SetKeyName(5, "");
			this.imageList1.Images.SetKeyName(6, "");
			this.imageList1.Images.SetKeyName(7, "");
			this.imageList1.Images.SetKeyName(8, "");
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.panel1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 267);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(823, 316);
			this.panel2.TabIndex = 67;
			// 
			// preview
			// 
			this.preview.Cursor = System.Windows.Forms.Cursors.Default;
			this.preview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.preview.Filter = null;
			this.preview.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.preview.Image = null;
			this.preview.Location = new System.Drawing.Point(0, 0);
			this.preview.Name = "preview";
			this.preview.Size = new System.Drawing.Size(823, 267);
			this.preview.TabIndex = 3;
			this.preview.Help += new System.EventHandler(this.preview_Help);
			this.preview.RandomValues += new System.EventHandler(this.preview_RandomValues);
			this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
			// 
			// timerTextBox1
			// 
			this.timerTextBox1.Interval = 1000;
			this.timerTextBox1.Tick += new System.EventHandler(this.timerTextBox1_Tick);
			// 
			// WatermarkForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.ClientSize = new System.Drawing.Size(823, 583);
			this.Controls.Add(this.preview);
			this.Controls.Add(this.panel2);
			this.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.Name = "WatermarkForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Watermark";
			this.Load += new System.EventHandler(this.WatermarkForm_Load);
			this.Resize += new System.EventHandler(this.WatermarkForm_Resize);
			this.panel1.ResumeLayout(false);
			this.groupText.ResumeLayout(false);
			this.groupText.PerformLayout();
			this.groupImage.ResumeLayout(false);
			this.groupImage.PerformLayout();
			this.panelTexture.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.btnOpen)).EndInit();
			this.panelAlignment.ResumeLayout(false);
			this.panelAlignment.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public WatermarkForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			new SortTabIndex().Sort(this);

			Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.Watermark_185_ID);

			Utility.SetWindowSize(this, false);

			// Intensity ranges 0 to 255 and angle 0 to 360 degrees. Both are applied after
			// InitializeComponent so the Filter setter's values fit.
			trackIntensity.Minimum = 0;
			trackIntensity.Maximum = 255;

			trackAngle.Minimum = 0;
			trackAngle.Maximum = 360;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Stays -1 until Init copies the shared language setting; every LP lookup in Init uses it.
		/// </summary>
		int language = -1;
		public void Init() {
			language = ToolTipForm.staticVariables.language;
			cancelButton.Text = LP.Text(language, LanguageItem.CancelItem);
			preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, true);

			trackIntensity.Init(language, (LanguageItem)360);
			trackAngle.Init(language, (LanguageItem)135);
			chkRelief.Text = LP.Text(language, (LanguageItem)510);
			lblOpen.Text = LP.Text(language, (LanguageItem)435);
			radioTile.Text = LP.Text(language, LanguageItem.TileItem);
			radioAlign.Text = LP.Text(language, (LanguageItem)1035);
			radioImage.Text = LP.Text(language, (LanguageItem)352);
			radioText.Text = LP.Text(language, (LanguageItem)602);
			lblFormat.Text = LP.Text(language, (LanguageItem)309);

			// The window title is the localized name of the watermark effect.
			Text = LP.Name(language, EffectType.Watermark_185_ID);

			// Replacing the items and selection would otherwise raise SelectedIndexChanged before
			// a filter is assigned.
			updating = true;
			try {
				cmbAnchor.Items.Clear();
				cmbAnchor.Items.AddRange(new object[] {
					LP.Text(language, LanguageItem.TopLeftItem),
					LP.Text(language, LanguageItem.TopItem),
					LP.Text(language, LanguageItem.TopRightItem),
					LP.Text(language, LanguageItem.LeftItem),
					LP.Text(language, LanguageItem.MiddleItem),
					LP.Text(language, LanguageItem.RightItem),
					LP.Text(language, LanguageItem.BottomLeftItem),
					LP.Text(language, LanguageItem.BottomItem),
					LP.Text(language, LanguageItem.BottomRightItem)
				});
				// Index 4 is the middle entry of the nine anchors, which are listed row by row
				// from top left. The list order must match the Anchor index used by the filter.
				cmbAnchor.SelectedIndex = 4;
			} catch {
			}
			// Reached even when filling the list fails, because the empty catch swallows the
			// error.
			updating = false;
		}
		public Bitmap Image {
			set {
				// Only the preview gets the bitmap; the filter and the texture thumbnail are not
				// touched.
				preview.Image = value;
			}
		}
		public IFilter Filter {
			get {
				return filter;
			}
			// Any value that is not a Watermark throws here. The catch reports it and leaves the
			// form partly updated.
			set {
				updating = true;
				try {
					filter = (Watermark)value;

					// With updating set, the Relief, Tile and anchor handlers return early while
					// these controls are assigned, so nothing is written back into the filter.
					trackIntensity.Value = filter.Amount;
					trackAngle.Value = filter.Angle;
					chkRelief.Checked = filter.Relief;

					radioTile.Checked = filter.Tile;
					radioAlign.Checked = !filter.Tile;
					// Anchor must be 0 to 8 to match the nine combo items. Any other value makes
					// ComboBox throw ArgumentOutOfRangeException, and the steps after this line
					// are skipped.
					cmbAnchor.SelectedIndex = filter.Anchor;

					// These assignments raise CheckedChanged, but UpdateWaterMark returns early
					// because updating is set. That is why the mode logic is repeated inline
					// below.
					radioImage.Checked = filter.UseImage;
					radioText.Checked = !filter.UseImage;
					if (filter.UseImage) {
						radioTile.Enabled = radioAlign.Enabled = true;
					} else {
						// In text mode Tile is forced off in both the filter and the control, and
						// both radios are disabled, so a text watermark is always anchored.
						filter.Tile = radioTile.Checked = false;
						radioAlign.Checked = true;
						radioTile.Enabled = radioAlign.Enabled = false;
					}

					// Setting the text raises TextChanged, which ignores the updating flag and
					// starts the timer. Stopping the timer drops that redundant refresh.
					txtText.Text = filter.textTool.Text;
					timerTextBox1.Stop();

					// With no filter image, picTexture keeps whatever it showed before.
					if (filter.Image != null) {
						Utility.FitPicture(panelTexture, picTexture, filter.Image, 0);
					}

					// Assigned last, so the preview receives the filter only after every control
					// and the mode rules are in place.
					preview.Filter = filter;
				} catch (Exception ex) {
					MyMsgBox.ErrorBoxDev(this, ex);
				}
				// Also cleared after a caught error, so the handlers are not left disabled.
				updating = false;
			}
		}
		/// <summary>
		/// Centers panel1 horizontally inside panel2, e.g. (823 - 749) / 2 = 37. Skipped while
		/// minimized, when the client size no longer reflects the layout.
		/// </summary>
		private void ResizeForm() {
			if (WindowState == FormWindowState.Minimized) {
				return;
			}
			// Can go negative when panel2 is narrower. For a width of 700, (700 - 749) / 2 gives
			// -24 with integer division.
			panel1.Left = (panel2.Width - panel1.Width) / 2;
		}
		private void WatermarkForm_Resize(object sender, EventArgs e) {
			ResizeForm();
		}
		/// <summary>
		/// Centers the panel once before any resize happens.
		/// </summary>
		private void WatermarkForm_Load(object sender, EventArgs e) {
			ResizeForm();
		}

		private void preview_RandomValues(object sender, EventArgs e) {
			updating = true;
			try {
				// A new time-seeded generator is created on each call.
				Random rand = new Random();

				// Relief always ends up on. With updating set, chkRelief's handler does not fire.
				filter.relief = chkRelief.Checked = true;
				trackIntensity.Value = Utility.Rand(rand, 10, 51);
				// The filter copies the slider's Value after it is set, so both hold the same
				// number.
				filter.Amount = trackIntensity.Value;
				trackAngle.Value = Utility.Rand(rand, 361);
				filter.Angle = trackAngle.Value;

				// Text settings are randomized only in text mode. The typed text is copied in
				// first so the randomizer keeps it.
				if (!filter.UseImage) {
					if (textForm == null) {
						textForm = new TextForm(ToolTipForm.staticVariables);
					}
					filter.textTool.Text = txtText.Text;
					textForm.Filter = filter.textTool;
					textForm.RandomValues(true);
				}

				// A single re-render after all the random values are applied.
				RefreshFilter();
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			updating = false;
		}
		private void preview_RefreshForm(object sender, EventArgs e) {
			// Raised by the preview to ask the form to repaint itself.
			Refresh();
		}

		private void btnOpen_Click(object sender, EventArgs e) {
			if (updating) {
				return;
			}
			try {
				string filename = Utility.OpenFile("");
				// An empty name means the open dialog was cancelled.
				if (filename != "") {
					// Repaints the form before the possibly slow file load.
					Refresh();
					Bitmap bmp = MyImage.FromFile(filename);
					// A load failure shows an error and leaves filter.Image unchanged.
					if (bmp == null) {
						MyMsgBox.ErrorBoxOpen(this, filename, ToolTipForm.staticVariables);
					} else {
						filter.Image = bmp;
						if (filter.Image != null) {
							Utility.FitPicture(panelTexture, picTexture, filter.Image, 0);
						}
						RefreshFilter();
					}
				}
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void chkRelief_CheckedChanged(object sender, EventArgs e) {
			if (updating) {
				return;
			}
			try {
				// Uses the Relief property, which is also what the Filter setter reads back.
				filter.Relief = chkRelief.Checked;
				RefreshFilter();
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		/// <summary>
		/// Skips the re-render when the slider was released at the value already applied.
		/// </summary>
		private void trackIntensity_SliderMouseUp(object sender, EventArgs e) {
			if (updating || filter.Amount == trackIntensity.Value) {
				return;
			}
			try {
				filter.Amount = trackIntensity.Value;
				RefreshFilter();
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void trackAngle_SliderMouseUp(object sender, EventArgs e) {
			if (updating || filter.Angle == trackAngle.Value) {
				return;
			}
			try {
				// Like intensity, this applies only on release and only when the value differs
				// from the filter.
				filter.Angle = trackAngle.Value;
				RefreshFilter();
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		/// <summary>
		/// The dialog edits a copy, so Cancel leaves filter.textTool unchanged. The copy is
		/// disposed afterwards whichever button was pressed.
		/// </summary>
		private void btnText_Click(object sender, EventArgs e) {
			try {
				if (textForm == null) {
					textForm = new TextForm(ToolTipForm.staticVariables);
				}
				// Typed text not yet applied by the timer is copied in first, so the dialog starts
				// from what the user sees.
				filter.textTool.Text = txtText.Text;
				textForm.Init();
				textForm.Image = preview.Image;
				// The dialog works on this copy. On OK a second copy is taken from
				// textForm.Filter.
				TextTool filterText = new TextTool(filter.textTool);
				textForm.Filter = filterText;
				if (textForm.ShowDialog() == DialogResult.OK) {
					// The old tool is disposed before replacing it with a fresh copy of the dialog
					// result, so the filter never shares the dialog's instance.
					filter.textTool.Dispose();
					filter.textTool = null;
					filter.textTool = new TextTool(textForm.Filter);
					// If the text differs, this raises TextChanged. In text mode a later tick then
					// writes the same text back and refreshes again.
					txtText.Text = filter.textTool.Text;
					try {
						RefreshFilter();
					} catch (Exception ex) {
						MyMsgBox.ErrorBoxDev(this, ex);
					}
				}
				if (filterText != null) {
					filterText.Dispose();
					filterText = null;
				}
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		private void cmbAnchor_SelectedIndexChanged(object sender, EventArgs e) {
			if (updating) {
				return;
			}
			try {
				// The index goes straight to the filter, so the combo order is the anchor order.
				filter.Anchor = cmbAnchor.SelectedIndex;
				RefreshFilter();
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}
		private void radioTile_CheckedChanged(object sender, EventArgs e) {
			if (updating) {
				return;
			}
			try {
				// radioAlign has no handler of its own. Choosing Align unchecks Tile in the same
				// group box, which raises this event with Checked false.
				filter.Tile = radioTile.Checked;
				RefreshFilter();
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		/// <summary>
		/// Switching modes raises CheckedChanged on both radios. Only the newly checked one acts,
		/// so the preview refreshes once.
		/// </summary>
		private void radioText_CheckedChanged(object sender, EventArgs e) {
			// radioText and radioImage share panelAlignment, so checking one unchecks the other.
			if (radioText.Checked) {
				UpdateWaterMark();
			}
		}
		private void radioImage_CheckedChanged(object sender, EventArgs e) {
			if (radioImage.Checked) {
				UpdateWaterMark();
			}
		}
		/// <summary>
		/// This sets the flag itself, so the radio changes made below do not re-enter the Tile
		/// handler.
		/// </summary>
		private void UpdateWaterMark() {
			if (updating) {
				return;
			}
			updating = true;
			try {
				// The mode is taken from radioImage, because both radios end up calling this
				// method.
				filter.UseImage = radioImage.Checked;
				if (radioImage.Checked) {
					radioTile.Enabled = radioAlign.Enabled = true;
				} else {
					// Mirrors the text-mode branch of the Filter setter.
					filter.Tile = radioTile.Checked = false;
					radioAlign.Checked = true;
					radioTile.Enabled = radioAlign.Enabled = false;
				}
				RefreshFilter();
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(this, ex);
			}
			updating = false;
		}
		private void preview_Help(object sender, EventArgs e) {
			// Opens the help for this effect's ID.
			FormMain.ShowHelp(EffectType.Watermark_185_ID);
		}

		/// <summary>
		/// Time of the most recent keystroke, used to debounce text changes for the preview.
		/// </summary>
		DateTime dateTime = DateTime.Now;
		private void txtText_TextChanged(object sender, EventArgs e) {
			// In image mode typing does not reach the filter until the text button, random values
			// or the Filter setter copy the box.
			if (radioText.Checked) {
				dateTime = DateTime.Now; // Gets the time the user pressed a key
				timerTextBox1.Start();
			}
		}
		/// <summary>
		/// Calling Start on a running timer does not restart its interval, so a tick can come soon
		/// after a keystroke. The check waits a full interval of quiet before refreshing. Example:
		/// a key at 0.0 s starts the timer, another key comes at 0.8 s, the tick at 1.0 s is
		/// skipped because 0.8 + 1.0 &gt; 1.0, and the tick at 2.0 s applies the text.
		/// </summary>
		private void timerTextBox1_Tick(object sender, EventArgs e) {
			DateTime current = DateTime.Now;
			// Passes only when the last keystroke is more than one interval old.
			if (dateTime.AddMilliseconds(timerTextBox1.Interval) < current) {
				timerTextBox1.Stop();
				dateTime = current;
				// This is where debounced text enters the filter.
				filter.textTool.Text = txtText.Text;
				RefreshFilter();
			}
		}
		private void RefreshFilter() {
			// Every edit in this form re-renders through this single call to the preview.
			preview.RefreshFilter();
		}
	}
}
