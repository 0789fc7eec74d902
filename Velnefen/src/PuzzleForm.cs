/*
 * Lets the user edit the settings of a Puzzle filter and previews the result. The caller assigns
 * Image (the source bitmap) and Filter (which loads the filter's values into the controls), and
 * calls Init to apply the current language. Each user edit calls RefreshFilter unless the updating
 * flag is set. RefreshFilter copies every control value back into the filter, applies it to the
 * original bitmap and shows the result. While the color pick mode is on, the form captures the
 * mouse, shows a floating sample and copies the clicked screen pixel into btnColor. RefreshFilter
 * does nothing until both Image and Filter are set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AdobeColorPicker;
using RenleZa;
using RenleZa.Controls;
using PopArtLibrary;
using EventHandler = System.EventHandler;

namespace Velnefen
{
	public class PuzzleForm : Form
	{
		/// <summary>
		/// Starts at -1, so the first Init call whose language index differs from -1 replaces every
		/// caption with translated text.
		/// </summary>
		private int language = -1;

		/// <summary>
		/// Set while the Filter setter or RefreshFilter writes into the controls. The handlers
		/// check it so these writes do not each start a new render.
		/// </summary>
		private bool updating;

		private ColorPickerForm colorPickerForm = new ColorPickerForm(Color.Black, ToolTipForm.staticVariables);

		private Cursor cursorColorPick;

		/// <summary>
		/// True from a btnPick2 click until the next mouse down. While it is set, MouseMove shows
		/// pixel samples and MouseDown takes the color.
		/// </summary>
		private bool pickColor2;

		/// <summary>
		/// Null until the Filter setter runs; RefreshFilter returns early while it is null.
		/// </summary>
		private Puzzle filter;

		/// <summary>
		/// Source bitmap as assigned by the caller; each render reads it and writes into dstImg
		/// instead.
		/// </summary>
		private Bitmap orgImg;

		/// <summary>
		/// Latest rendered result, which the Image getter returns. It starts as a clone of orgImg,
		/// and a failed render resets it to a new clone.
		/// </summary>
		private Bitmap dstImg;

		/// <summary>
		/// Last path chosen for a background texture; it is passed back to Utility.OpenFile, and an
		/// empty result means nothing was chosen.
		/// </summary>
		private string file = "";

		/// <summary>
		/// Bitmap behind the filter's TextureBrush, held so the brush has its image; the previous
		/// one is disposed when a new file is loaded.
		/// </summary>
		private Bitmap bgImg;

		private System.Random rand = new Random();

		private ColorPick colorPick;

		private MyTrackbar trackCount;

		private Label lblHorizontalPieceCount;

		private Panel panelButtons;

		private Panel panel2;

		private Button btnCancel;

		private Button btnOK;

		private PreviewControl previewControl;

		private Button btnRefresh;

		private CheckBox chkRotate;

		private CheckBox chkGrayscale;

		public CheckBox chkWikipedia;

		private CheckBox chkRemovePieces;

		public CheckBox chkShadow;

		private TabControl tabControl;

		private TabPage tabPageGeneral;

		private TabPage tabPageBackground;

		private RadioButton radioCurrentImage;

		public ButtonColor btnColor;

		private RadioButton radioGradient;

		private RadioButton radioColor;

		private RadioButton radioImage;

		private RadioButton radioTransparent;

		private ButtonFolder btnOpen;

		private ButtonPick btnPick2;

		private MCGradientControl mcGradientControl;

		private MyTrackbar trackRemoveCount;

		private MyTrackbar trackScatterCount;

		private Label lblPercentage1;

		public CheckBox chkRemoveEdgePieces;

		public CheckBox chkFade;

		private ComboBox cmbPuzzleStyle;

		private Label lblStyle;

		private Button btnOKExportAsLayers;

		private Label lblPercentage2;

		/// <summary>
		/// Fill for the style shapes drawn in the style list; separate from the short-lived brush
		/// that paints each item's background.
		/// </summary>
		private SolidBrush solidBrush = new SolidBrush(Settings.BACKGROUND_COLOR);

		public PuzzleForm()
		{
			this.InitializeComponent();
			// Reorders tab stops after the designer layout; colorPick is then raised so the
			// floating sample draws over the preview.
			new SortTabIndex().Sort(this);
			this.colorPick.BringToFront();
			Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.PUZZLE);
			Utility.SetWindowSize(this, true);
			try
			{
				Utility.InitTabControl(this.tabControl);
				this.cursorColorPick = Settings.CURSOR_COLORPICKER;
				this.colorPick.Visible = false;
				this.previewControl.SizeMode = PictureBoxSizeMode.StretchImage;
				this.cmbPuzzleStyle.Items.Clear();
				// Replaces the designer's two items with one per style index. The item text is
				// never drawn; DrawItem draws a shape from e.Index, and SelectedIndex is stored as
				// info.List1.
				for (int i = 0; i < Puzzle.STYLE_COUNT; i++)
				{
					this.cmbPuzzleStyle.Items.Add(i.ToString());
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		/// <summary>
		/// Thin wrappers over GDI calls. The color pick handlers use them to open a display device
		/// context, read one screen pixel and release the context.
		/// </summary>
		public static IntPtr CreateDC(string strDriver, string strDevice, string strOutput, IntPtr pData) { return Gdi32.CreateDC(strDriver, strDevice, strOutput, pData); }

		public static bool DeleteDC(IntPtr hdc) { return Gdi32.DeleteDC(hdc); }

		public static int GetPixel(IntPtr hdc, int x, int y) { return Gdi32.GetPixel(hdc, x, y); }

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and positions the controls and wires their handlers. All three sliders run from 1
		/// to 50 and start at 2. OK, Cancel and OK + Export as Layers close the dialog through
		/// their DialogResult (OK, Cancel and Yes respectively).
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl = new TabControl();
			this.tabPageGeneral = new TabPage();
			this.lblStyle = new Label();
			this.cmbPuzzleStyle = new ComboBox();
			this.chkFade = new CheckBox();
			this.chkRemoveEdgePieces = new CheckBox();
			this.lblPercentage1 = new Label();
			this.lblPercentage2 = new Label();
			this.trackScatterCount = new MyTrackbar();
			this.trackRemoveCount = new MyTrackbar();
			this.lblHorizontalPieceCount = new Label();
			this.chkRotate = new CheckBox();
			this.chkGrayscale = new CheckBox();
			this.chkShadow = new CheckBox();
			this.chkWikipedia = new CheckBox();
			this.chkRemovePieces = new CheckBox();
			this.trackCount = new MyTrackbar();
			this.tabPageBackground = new TabPage();
			this.radioCurrentImage = new RadioButton();
			this.btnColor = new ButtonColor();
			this.radioGradient = new RadioButton();
			this.radioColor = new RadioButton();
			this.radioImage = new RadioButton();
			this.radioTransparent = new RadioButton();
			this.btnOpen = new ButtonFolder();
			this.btnPick2 = new ButtonPick();
			this.mcGradientControl = new MCGradientControl();
			this.btnRefresh = new Button();
			this.panelButtons = new Panel();
			this.panel2 = new Panel();
			this.btnOKExportAsLayers = new Button();
			this.btnCancel = new Button();
			this.btnOK = new Button();
			this.colorPick = new ColorPick();
			this.previewControl = new PreviewControl();
			this.tabControl.SuspendLayout();
			this.tabPageGeneral.SuspendLayout();
			this.tabPageBackground.SuspendLayout();
			((ISupportInitialize)this.btnColor).BeginInit();
			((ISupportInitialize)this.btnOpen).BeginInit();
			((ISupportInitialize)this.btnPick2).BeginInit();
			this.panelButtons.SuspendLayout();
			this.panel2.SuspendLayout();
			base.SuspendLayout();
			this.tabControl.Controls.Add(this.tabPageGeneral);
			this.tabControl.Controls.Add(this.tabPageBackground);
			this.tabControl.Dock = DockStyle.Right;
			this.tabControl.Location = new Point(676, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new Size(297, 619);
			this.tabControl.TabIndex = 171;
			this.tabPageGeneral.Controls.Add(this.lblStyle);
			this.tabPageGeneral.Controls.Add(this.cmbPuzzleStyle);
			this.tabPageGeneral.Controls.Add(this.chkFade);
			this.tabPageGeneral.Controls.Add(this.chkRemoveEdgePieces);
			this.tabPageGeneral.Controls.Add(this.lblPercentage1);
			this.tabPageGeneral.Controls.Add(this.lblPercentage2);
			this.tabPageGeneral.Controls.Add(this.trackScatterCount);
			this.tabPageGeneral.Controls.Add(this.trackRemoveCount);
			this.tabPageGeneral.Controls.Add(this.lblHorizontalPieceCount);
			this.tabPageGeneral.Controls.Add(this.chkRotate);
			this.tabPageGeneral.Controls.Add(this.chkGrayscale);
			this.tabPageGeneral.Controls.Add(this.chkShadow);
			this.tabPageGeneral.Controls.Add(this.chkWikipedia);
			this.tabPageGeneral.Controls.Add(this.chkRemovePieces);
			this.tabPageGeneral.Controls.Add(this.trackCount);
			this.tabPageGeneral.Location = new Point(4, 29);
			this.tabPageGeneral.Name = "tabPageGeneral";
			this.tabPageGeneral.Size = new Size(289, 586);
			this.tabPageGeneral.TabIndex = 2;
			this.tabPageGeneral.Text = "General";
			this.lblStyle.AutoSize = true;
			this.lblStyle.Location = new Point(8, 212);
			this.lblStyle.Name = "lblStyle";
			this.lblStyle.Size = new Size(41, 20);
			this.lblStyle.TabIndex = 187;
			this.lblStyle.Text = "Style";
			this.cmbPuzzleStyle.DrawMode = DrawMode.OwnerDrawFixed;
			this.cmbPuzzleStyle.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbPuzzleStyle.IntegralHeight = false;
			this.cmbPuzzleStyle.ItemHeight = 88;
			this.cmbPuzzleStyle.Items.AddRange(new object[]
			{
				"1",
				"2"
			});
			this.cmbPuzzleStyle.Location = new Point(8, 236);
			this.cmbPuzzleStyle.Name = "cmbPuzzleStyle";
			this.cmbPuzzleStyle.Size = new Size(139, 94);
			this.cmbPuzzleStyle.TabIndex = 186;
			this.cmbPuzzleStyle.DrawItem += new DrawItemEventHandler(this.cmbPuzzleStyle_DrawItem);
			this.cmbPuzzleStyle.SelectedIndexChanged += new EventHandler(this.cmbPuzzleStyle_SelectedIndexChanged);
			this.chkFade.AutoSize = true;
			this.chkFade.Location = new Point(8, 404);
			this.chkFade.Name = "chkFade";
			this.chkFade.Size = new Size(139, 24);
			this.chkFade.TabIndex = 185;
			this.chkFade.Text = "Fade into puzzle";
			this.chkFade.CheckedChanged += new EventHandler(this.chkFade_CheckedChanged);
			this.chkRemoveEdgePieces.AutoSize = true;
			this.chkRemoveEdgePieces.Checked = true;
			this.chkRemoveEdgePieces.CheckState = CheckState.Checked;
			this.chkRemoveEdgePieces.Location = new Point(8, 340);
			this.chkRemoveEdgePieces.Name = "chkRemoveEdgePieces";
			this.chkRemoveEdgePieces.Size = new Size(169, 24);
			this.chkRemoveEdgePieces.TabIndex = 184;
			this.chkRemoveEdgePieces.Text = "Remove edge pieces";
			this.chkRemoveEdgePieces.CheckedChanged += new EventHandler(this.chkRemoveEdgePieces_CheckedChanged);
			this.lblPercentage1.AutoSize = true;
			this.lblPercentage1.Location = new Point(260, 100);
			this.lblPercentage1.Name = "lblPercentage1";
			this.lblPercentage1.Size = new Size(21, 20);
			this.lblPercentage1.TabIndex = 183;
			this.lblPercentage1.Text = "%";
			this.lblPercentage2.AutoSize = true;
			this.lblPercentage2.Location = new Point(260, 176);
			this.lblPercentage2.Name = "lblPercentage2";
			this.lblPercentage2.Size = new Size(21, 20);
			this.lblPercentage2.TabIndex = 182;
			this.lblPercentage2.Text = "%";
			this.trackScatterCount.BackColor = SystemColors.Control;
			this.trackScatterCount.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.trackScatterCount.GradientColor1 = Color.Black;
			this.trackScatterCount.GradientColor2 = Color.White;
			this.trackScatterCount.Location = new Point(8, 172);
			this.trackScatterCount.Maximum = 50;
			this.trackScatterCount.Minimum = 1;
			this.trackScatterCount.Name = "trackScatterCount";
			this.trackScatterCount.Size = new Size(248, 28);
			this.trackScatterCount.TabIndex = 181;
			this.trackScatterCount.Value = 2;
			this.trackScatterCount.SliderMouseUp += new EventHandler(this.trackScatterCount_SliderMouseUp);
			this.trackRemoveCount.BackColor = SystemColors.Control;
			this.trackRemoveCount.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.trackRemoveCount.GradientColor1 = Color.Black;
			this.trackRemoveCount.GradientColor2 = Color.White;
			this.trackRemoveCount.Location = new Point(8, 104);
			this.trackRemoveCount.Maximum = 50;
			this.trackRemoveCount.Minimum = 1;
			this.trackRemoveCount.Name = "trackRemoveCount";
			this.trackRemoveCount.Size = new Size(248, 28);
			this.trackRemoveCount.TabIndex = 179;
			this.trackRemoveCount.Value = 2;
			this.trackRemoveCount.SliderMouseUp += new EventHandler(this.trackRemoveCount_SliderMouseUp);
			this.lblHorizontalPieceCount.AutoSize = true;
			this.lblHorizontalPieceCount.Location = new Point(8, 12);
			this.lblHorizontalPieceCount.Name = "lblHorizontalPieceCount";
			this.lblHorizontalPieceCount.Size = new Size(160, 20);
			this.lblHorizontalPieceCount.TabIndex = 127;
			this.lblHorizontalPieceCount.Text = "Horizontal piece count";
			this.chkRotate.AutoSize = true;
			this.chkRotate.Location = new Point(8, 144);
			this.chkRotate.Name = "chkRotate";
			this.chkRotate.Size = new Size(170, 24);
			this.chkRotate.TabIndex = 21;
			this.chkRotate.Text = "Scatter puzzle pieces";
			this.chkRotate.UseVisualStyleBackColor = true;
			this.chkRotate.CheckedChanged += new EventHandler(this.chkRotate_CheckedChanged);
			this.chkGrayscale.AutoSize = true;
			this.chkGrayscale.Location = new Point(8, 436);
			this.chkGrayscale.Name = "chkGrayscale";
			this.chkGrayscale.Size = new Size(94, 24);
			this.chkGrayscale.TabIndex = 22;
			this.chkGrayscale.Text = "Grayscale";
			this.chkGrayscale.UseVisualStyleBackColor = true;
			this.chkGrayscale.CheckedChanged += new EventHandler(this.chkGrayscale_CheckedChanged);
			this.chkShadow.AutoSize = true;
			this.chkShadow.Checked = true;
			this.chkShadow.CheckState = CheckState.Checked;
			this.chkShadow.Location = new Point(8, 372);
			this.chkShadow.Name = "chkShadow";
			this.chkShadow.Size = new Size(84, 24);
			this.chkShadow.TabIndex = 173;
			this.chkShadow.Text = "Shadow";
			this.chkShadow.CheckedChanged += new EventHandler(this.chkShadow_CheckedChanged);
			this.chkWikipedia.AutoSize = true;
			this.chkWikipedia.Location = new Point(8, 468);
			this.chkWikipedia.Name = "chkWikipedia";
			this.chkWikipedia.Size = new Size(136, 24);
			this.chkWikipedia.TabIndex = 23;
			this.chkWikipedia.Text = "Wikipedia Logo";
			this.chkWikipedia.CheckedChanged += new EventHandler(this.chkWikipedia_CheckedChanged);
			this.chkRemovePieces.AutoSize = true;
			this.chkRemovePieces.Location = new Point(8, 76);
			this.chkRemovePieces.Name = "chkRemovePieces";
			this.chkRemovePieces.Size = new Size(178, 24);
			this.chkRemovePieces.TabIndex = 170;
			this.chkRemovePieces.Text = "Remove puzzle pieces";
			this.chkRemovePieces.UseVisualStyleBackColor = true;
			this.chkRemovePieces.CheckedChanged += new EventHandler(this.chkRemovePieces_CheckedChanged);
			this.trackCount.BackColor = SystemColors.Control;
			this.trackCount.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.trackCount.GradientColor1 = Color.Black;
			this.trackCount.GradientColor2 = Color.White;
			this.trackCount.Location = new Point(8, 36);
			this.trackCount.Maximum = 50;
			this.trackCount.Minimum = 1;
			this.trackCount.Name = "trackCount";
			this.trackCount.Size = new Size(248, 28);
			this.trackCount.TabIndex = 11;
			this.trackCount.Value = 2;
			this.trackCount.SliderMouseUp += new EventHandler(this.trackCount_SliderMouseUp);
			this.tabPageBackground.Controls.Add(this.radioCurrentImage);
			this.tabPageBackground.Controls.Add(this.btnColor);
			this.tabPageBackground.Controls.Add(this.radioGradient);
			this.tabPageBackground.Controls.Add(this.radioColor);
			this.tabPageBackground.Controls.Add(this.radioImage);
			this.tabPageBackground.Controls.Add(this.radioTransparent);
			this.tabPageBackground.Controls.Add(this.btnOpen);
			this.tabPageBackground.Controls.Add(this.btnPick2);
			this.tabPageBackground.Controls.Add(this.mcGradientControl);
			this.tabPageBackground.Location = new Point(4, 25);
			this.tabPageBackground.Name = "tabPageBackground";
			this.tabPageBackground.Padding = new Padding(3);
			this.tabPageBackground.Size = new Size(289, 590);
			this.tabPageBackground.TabIndex = 1;
			this.tabPageBackground.Text = "Background";
			this.radioCurrentImage.AutoSize = true;
			this.radioCurrentImage.Location = new Point(8, 12);
			this.radioCurrentImage.Name = "radioCurrentImage";
			this.radioCurrentImage.Size = new Size(124, 24);
			this.radioCurrentImage.TabIndex = 173;
			this.radioCurrentImage.Text = "Current Image";
			this.radioCurrentImage.UseVisualStyleBackColor = true;
			this.radioCurrentImage.CheckedChanged += new EventHandler(this.radioCurrentImage_CheckedChanged);
			this.btnColor.BackColor = Color.White;
			this.btnColor.Location = new Point(216, 76);
			this.btnColor.Name = "btnColor";
			this.btnColor.Size = new Size(28, 28);
			this.btnColor.TabIndex = 174;
			this.btnColor.BackColorChanged += new EventHandler(this.btnColor_BackColorChanged);
			this.btnColor.Click += new EventHandler(this.btnColor_Click);
			this.radioGradient.AutoSize = true;
			this.radioGradient.Location = new Point(8, 108);
			this.radioGradient.Name = "radioGradient";
			this.radioGradient.Size = new Size(87, 24);
			this.radioGradient.TabIndex = 3;
			this.radioGradient.Text = "Gradient";
			this.radioGradient.UseVisualStyleBackColor = true;
			this.radioGradient.CheckedChanged += new EventHandler(this.radioGradient_CheckedChanged);
			this.radioColor.AutoSize = true;
			this.radioColor.Checked = true;
			this.radioColor.Location = new Point(8, 76);
			this.radioColor.Name = "radioColor";
			this.radioColor.Size = new Size(66, 24);
			this.radioColor.TabIndex = 161;
			this.radioColor.TabStop = true;
			this.radioColor.Text = "Color";
			this.radioColor.UseVisualStyleBackColor = true;
			this.radioColor.CheckedChanged += new EventHandler(this.radioColor_CheckedChanged);
			this.radioImage.AutoSize = true;
			this.radioImage.Location = new Point(8, 140);
			this.radioImage.Name = "radioImage";
			this.radioImage.Size = new Size(72, 24);
			this.radioImage.TabIndex = 4;
			this.radioImage.Text = "Image";
			this.radioImage.UseVisualStyleBackColor = true;
			this.radioImage.CheckedChanged += new EventHandler(this.radioImage_CheckedChanged);
			this.radioTransparent.AutoSize = true;
			this.radioTransparent.Location = new Point(8, 44);
			this.radioTransparent.Name = "radioTransparent";
			this.radioTransparent.Size = new Size(107, 24);
			this.radioTransparent.TabIndex = 2;
			this.radioTransparent.Text = "Transparent";
			this.radioTransparent.UseVisualStyleBackColor = true;
			this.radioTransparent.CheckedChanged += new EventHandler(this.radioTransparent_CheckedChanged);
			this.btnOpen.Location = new Point(216, 140);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new Size(28, 28);
			this.btnOpen.TabIndex = 174;
			this.btnOpen.Click += new EventHandler(this.btnOpen_Click);
			this.btnPick2.Location = new Point(248, 76);
			this.btnPick2.Name = "btnPick2";
			this.btnPick2.Size = new Size(28, 28);
			this.btnPick2.TabIndex = 8;
			this.btnPick2.Click += new EventHandler(this.btnPick2_Click);
			this.mcGradientControl.Location = new Point(216, 108);
			this.mcGradientControl.Name = "mcGradientControl";
			this.mcGradientControl.Size = new Size(28, 28);
			this.mcGradientControl.TabIndex = 9;
			this.mcGradientControl.MCGradientChanged += new EventHandler(this.mcGradientControl_MCGradientChanged);
			this.btnRefresh.Location = new Point(421, 8);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new Size(100, 28);
			this.btnRefresh.TabIndex = 101;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new EventHandler(this.btnRefresh_Click);
			this.panelButtons.Controls.Add(this.panel2);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Location = new Point(0, 576);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new Size(676, 43);
			this.panelButtons.TabIndex = 138;
			this.panel2.Controls.Add(this.btnOKExportAsLayers);
			this.panel2.Controls.Add(this.btnRefresh);
			this.panel2.Controls.Add(this.btnCancel);
			this.panel2.Controls.Add(this.btnOK);
			this.panel2.Location = new Point(60, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(527, 43);
			this.panel2.TabIndex = 70;
			this.btnOKExportAsLayers.DialogResult = DialogResult.Yes;
			this.btnOKExportAsLayers.Location = new Point(113, 8);
			this.btnOKExportAsLayers.Name = "btnOKExportAsLayers";
			this.btnOKExportAsLayers.Size = new Size(200, 28);
			this.btnOKExportAsLayers.TabIndex = 115;
			this.btnOKExportAsLayers.Text = "OK + Export as Layers";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(317, 8);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(100, 28);
			this.btnCancel.TabIndex = 112;
			this.btnCancel.Text = "Cancel";
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(8, 8);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(100, 28);
			this.btnOK.TabIndex = 111;
			this.btnOK.Text = "OK";
			this.colorPick.BackColor = SystemColors.Control;
			this.colorPick.BorderStyle = BorderStyle.FixedSingle;
			this.colorPick.color = 0;
			this.colorPick.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.colorPick.Location = new Point(252, 248);
			this.colorPick.Name = "colorPick";
			this.colorPick.Size = new Size(292, 82);
			this.colorPick.TabIndex = 6;
			this.colorPick.Visible = false;
			this.previewControl.Dock = DockStyle.Fill;
			this.previewControl.EventsOnly = false;
			this.previewControl.Filter = null;
			this.previewControl.Image = null;
			this.previewControl.Location = new Point(0, 0);
			this.previewControl.Margin = new Padding(4);
			this.previewControl.Name = "previewControl";
			this.previewControl.ShowToolbar = true;
			this.previewControl.Size = new Size(676, 576);
			this.previewControl.TabIndex = 139;
			this.previewControl.RefreshControls += new RefreshControlsEventHandler(this.previewControl_RefreshControls);
			this.previewControl.RandomValues += new EventHandler(this.previewControl_RandomValues);
			this.previewControl.Help += new EventHandler(this.previewControl_Help);
			base.AutoScaleBaseSize = new Size(7, 20);
			base.ClientSize = new Size(973, 619);
			base.Controls.Add(this.colorPick);
			base.Controls.Add(this.previewControl);
			base.Controls.Add(this.panelButtons);
			base.Controls.Add(this.tabControl);
			this.Font = new Font("Segoe UI", 9f);
			base.Name = "PuzzleForm";
			this.ShowIcon = false;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Puzzle";
			base.Shown += new EventHandler(this.PuzzleForm_Shown);
			base.MouseDown += new MouseEventHandler(this.PuzzleForm_MouseDown);
			base.MouseMove += new MouseEventHandler(this.PuzzleForm_MouseMove);
			base.Resize += new EventHandler(this.PuzzleForm_Resize);
			this.tabControl.ResumeLayout(false);
			this.tabPageGeneral.ResumeLayout(false);
			this.tabPageGeneral.PerformLayout();
			this.tabPageBackground.ResumeLayout(false);
			this.tabPageBackground.PerformLayout();
			((ISupportInitialize)this.btnColor).EndInit();
			((ISupportInitialize)this.btnOpen).EndInit();
			((ISupportInitialize)this.btnPick2).EndInit();
			this.panelButtons.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		private void PuzzleForm_Resize(object sender, EventArgs e)
		{
			// While minimized the client area has no usable size, so no re-centering or refit is
			// done.
			if (base.WindowState == FormWindowState.Minimized)
			{
				return;
			}
			// Centers the button strip; for example, a 676 px wide panel with the 527 px strip
			// gives Left = (676 - 527) / 2 = 74.
			this.panel2.Left = (this.panelButtons.ClientRectangle.Width - this.panel2.Width) / 2;
			this.previewControl.FitPicture(this.dstImg, false);
		}

		/// <summary>
		/// Wires the preview and gradient controls to the shared state. The export button starts
		/// enabled unless collage mode is on, and RefreshFilter re-checks it after each render.
		/// Captions are re-translated only when the language index changed since the last call.
		/// </summary>
		public void Init()
		{
			StaticVariables staticVariables = ToolTipForm.staticVariables;
			this.previewControl.Init(staticVariables, FormMain.randomImagesForm);
			this.mcGradientControl.Init(staticVariables, new HelpDelegate(FormMain.ShowHelp));
			this.btnOKExportAsLayers.Enabled = !staticVariables.isCollage;
			if (this.language != staticVariables.language)
			{
				this.language = staticVariables.language;
				this.btnOKExportAsLayers.Text = LP.Text(this.language, LanguageItem.OK_EXPORT_AS_LAYERS);
				this.btnCancel.Text = LP.Text(this.language, LanguageItem.CANCEL);
				this.tabPageGeneral.Text = LP.Text(this.language, LanguageItem.GENERAL);
				this.tabPageBackground.Text = LP.Text(this.language, LanguageItem.BACKGROUND);
				this.tabPageGeneral.BackColor = SystemColors.Control;
				this.tabPageBackground.BackColor = SystemColors.Control;
				this.radioCurrentImage.Text = LP.Text(this.language, LanguageItem.CURRENT_IMAGE);
				this.radioColor.Text = LP.Text(this.language, LanguageItem.COLOR);
				this.radioTransparent.Text = LP.Text(this.language, LanguageItem.TRANSPARENT);
				this.radioGradient.Text = LP.Text(this.language, LanguageItem.GRADIENT);
				this.radioImage.Text = LP.Text(this.language, LanguageItem.IMAGE);
				this.chkRemovePieces.Text = LP.Text(this.language, LanguageItem.REMOVE_PUZZLE_PIECES);
				this.chkRotate.Text = LP.Text(this.language, LanguageItem.SCATTER_PUZZLE_PIECES);
				this.chkRemoveEdgePieces.Text = LP.Text(this.language, LanguageItem.REMOVE_EDGE_PIECES);
				this.chkShadow.Text = LP.Text(this.language, LanguageItem.SHADOW);
				this.chkFade.Text = LP.Text(this.language, LanguageItem.FADE_INTO_PUZZLE);
				this.chkGrayscale.Text = LP.Text(this.language, LanguageItem.GRAYSCALE);
				this.chkWikipedia.Text = LP.Text(this.language, LanguageItem.WIKIPEDIA_LOGO);
				this.lblStyle.Text = LP.Text(this.language, LanguageItem.STYLE);
				this.btnRefresh.Text = LP.Text(this.language, LanguageItem.REFRESH);
				this.Text = LP.Name(this.language, EffectType.PUZZLE);
			}
		}

		public Bitmap Image
		{
			get
			{
				// Renders on demand, without a history entry, when no valid result exists yet.
				if (!Utility.ValidBitmap(this.dstImg))
				{
					this.RefreshFilter(false);
				}
				return this.dstImg;
			}
			set
			{
				// Stores the caller's bitmap as the source. The clone lets the preview show an
				// unfiltered copy until the first render, without touching the source.
				this.orgImg = value;
				this.previewControl.Image = this.orgImg;
				try
				{
					this.dstImg = (Bitmap)this.orgImg.Clone();
					this.previewControl.FitPicture(this.dstImg, true, false, false);
				}
				catch (Exception ex)
				{
					MyMsgBox.ErrorBoxDev(this, ex);
				}
			}
		}

		public IFilter Filter
		{
			get
			{
				return this.filter;
			}
			set
			{
				// Suppresses every change handler while controls are loaded, so loading the values
				// triggers no render; the flag is cleared after the catch even if loading fails.
				this.updating = true;
				try
				{
					// The cast throws for any filter that is not a Puzzle; the error is reported
					// and the controls stay partly loaded.
					this.filter = (Puzzle)value;
					this.previewControl.Filter = this.filter;
					this.mcGradientControl.SetGradient(this.filter.MCGradient);
					this.btnColor.BackColor = this.filter.Color2;
					if (this.filter.Background == BackgroundType.CURRENT_IMAGE)
					{
						this.radioCurrentImage.Checked = true;
					}
					else if (this.filter.Background == BackgroundType.TRANSPARENT)
					{
						this.radioTransparent.Checked = true;
					}
					else if (this.filter.Background == BackgroundType.GRADIENT)
					{
						this.radioGradient.Checked = true;
					}
					else if (this.filter.Background == BackgroundType.TEXTURE)
					{
						this.radioImage.Checked = true;
					}
					else
					{
						// Any background type not matched above, including COLOR, selects the
						// Color option.
						this.radioColor.Checked = true;
					}
					// The Bool1 to Bool7, Int1 to Int3 and List1 mapping here must stay the mirror
					// of the one in RefreshFilter, or settings would move between options on each
					// round trip.
					this.chkShadow.Checked = this.filter.info.Bool1;
					this.chkRemovePieces.Checked = this.filter.info.Bool2;
					this.chkRotate.Checked = this.filter.info.Bool3;
					this.chkRemoveEdgePieces.Checked = this.filter.info.Bool4;
					this.chkFade.Checked = this.filter.info.Bool5;
					this.chkGrayscale.Checked = this.filter.info.Bool6;
					this.chkWikipedia.Checked = this.filter.info.Bool7;
					// Binds Int1 to Int3 to the three sliders; only the piece-count slider gets a
					// caption label.
					this.filter.info.InitIntParameter(1, this.language, this.trackCount, this.lblHorizontalPieceCount);
					this.filter.info.InitIntParameter(2, this.language, this.trackRemoveCount, null);
					this.filter.info.InitIntParameter(3, this.language, this.trackScatterCount, null);
					this.cmbPuzzleStyle.SelectedIndex = this.filter.info.List1;
				}
				catch (Exception ex)
				{
					MyMsgBox.ErrorBoxDev(this, ex);
				}
				this.updating = false;
			}
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			this.button_Click(this.btnColor);
		}

		private void button_Click(Control button)
		{
			// Opens the color dialog for the button; a new color arrives as a BackColor change,
			// which btnColor_BackColorChanged handles.
			Util.SetColor(this.updating, this.colorPickerForm, button);
		}

		private void btnColor_BackColorChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			// Either path renders once: if Color is not yet selected, checking it fires
			// radioColor_CheckedChanged, which renders.
			if (this.radioColor.Checked)
			{
				this.RefreshFilter(true);
				return;
			}
			this.radioColor.Checked = true;
		}

		private void PuzzleForm_MouseDown(object sender, MouseEventArgs e)
		{
			if (!this.pickColor2)
			{
				return;
			}
			// The mouse is captured while picking, so the click can land anywhere on screen. Any
			// button ends pick mode, but only the left button takes a color.
			if (e.Button == MouseButtons.Left)
			{
				try
				{
					IntPtr hdc = PuzzleForm.CreateDC("Display", null, null, IntPtr.Zero);
					Point screen = base.PointToScreen(new Point(e.X, e.Y));
					int pixel = PuzzleForm.GetPixel(hdc, screen.X, screen.Y);
					PuzzleForm.DeleteDC(hdc);
					// GetPixel returns a COLORREF with red in the low byte. For example,
					// 0x00336699 gives R = 0x99 (153), G = 0x66 (102), B = 0x33 (51).
					Color c = Color.FromArgb(pixel & 255, (pixel & 65280) >> 8, (pixel & 16711680) >> 16);
					if (this.pickColor2)
					{
						// Setting the color runs btnColor_BackColorChanged, which selects the
						// Color background or renders.
						this.btnColor.BackColor = c;
					}
				}
				catch (Exception ex)
				{
					MyMsgBox.ErrorBoxDev(this, ex);
				}
			}
			this.pickColor2 = false;
			this.Capture = false;
			this.Cursor = Cursors.Default;
			this.colorPick.Visible = false;
		}

		private void PuzzleForm_MouseMove(object sender, MouseEventArgs e)
		{
			if (!this.pickColor2)
			{
				return;
			}
			try
			{
				IntPtr hDC = PuzzleForm.CreateDC("Display", null, null, IntPtr.Zero);
				Point screen = base.PointToScreen(new Point(e.X, e.Y));
				int pixel = PuzzleForm.GetPixel(hDC, screen.X, screen.Y);
				PuzzleForm.DeleteDC(hDC);
				// Places the sample 16 px right of and below the cursor, flipping to the other
				// side when it would leave the client area. For example, with a 973 px wide
				// client, a 292 px wide sample and e.X = 700, 716 > 681, so x = 700 - 292 - 16 =
				// 392.
				this.colorPick.Location = new Point((e.X + 16 > this.ClientRectangle.Width - this.colorPick.Width) ? (e.X - this.colorPick.Width - 16) : (e.X + 16), (e.Y + 16 > this.ClientRectangle.Height - this.colorPick.Height) ? (e.Y - this.colorPick.Height - 20) : (e.Y + 16));
				this.colorPick.color = pixel;
				this.colorPick.Visible = true;
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		private void btnPick2_Click(object sender, EventArgs e)
		{
			this.btnPick_Click(ref this.pickColor2);
		}

		/// <summary>
		/// Turns pick mode on through the flag passed by reference, with mouse capture and the
		/// picker cursor. A click while already picking changes nothing.
		/// </summary>
		private void btnPick_Click(ref bool pickColor)
		{
			if (!pickColor)
			{
				pickColor = true;
				this.Capture = true;
				this.Cursor = this.cursorColorPick;
			}
		}

		/// <summary>
		/// Bound to SliderMouseUp, so the render runs when the slider is released.
		/// </summary>
		private void trackCount_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void trackRemoveCount_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void trackScatterCount_SliderMouseUp(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		/// <summary>
		/// First render, once the form is visible.
		/// </summary>
		private void PuzzleForm_Shown(object sender, EventArgs e)
		{
			this.RefreshFilter(true);
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			this.RefreshFilter(true);
		}

		/// <summary>
		/// CheckedChanged fires for the option losing the check as well as the one gaining it;
		/// rendering only on Checked gives one render per switch.
		/// </summary>
		private void radioCurrentImage_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			if (this.radioCurrentImage.Checked)
			{
				this.RefreshFilter(true);
			}
		}

		private void radioColor_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			if (this.radioColor.Checked)
			{
				this.RefreshFilter(true);
			}
		}

		private void radioTransparent_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			if (this.radioTransparent.Checked)
			{
				this.RefreshFilter(true);
			}
		}

		private void radioGradient_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			if (this.radioGradient.Checked)
			{
				this.RefreshFilter(true);
			}
		}

		private void mcGradientControl_MCGradientChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			if (this.radioGradient.Checked)
			{
				this.RefreshFilter(true);
				return;
			}
			// Selecting Gradient fires radioGradient_CheckedChanged, which renders, so a gradient
			// edit also switches the background to Gradient.
			this.radioGradient.Checked = true;
		}

		private void radioImage_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			if (this.radioImage.Checked)
			{
				// Without a texture the file dialog opens first, and OpenFile renders once a brush
				// exists. If the user cancels, nothing is rendered here.
				if (this.filter.TextureBrush == null)
				{
					this.OpenFile();
					return;
				}
				this.RefreshFilter(true);
			}
		}

		private void chkRotate_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void chkShadow_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void chkFade_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void chkGrayscale_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void chkRemovePieces_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void chkRemoveEdgePieces_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void chkWikipedia_CheckedChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void RefreshFilter()
		{
			// Overload that always adds the render to the preview history.
			this.RefreshFilter(true);
		}

		private void RefreshFilter(bool addToHistory)
		{
			if (this.orgImg == null || this.filter == null)
			{
				return;
			}
			// Wait cursor and an immediate repaint before Apply, so the cursor change shows during
			// a long render.
			this.Cursor = Cursors.WaitCursor;
			this.Refresh();
			try
			{
				// Copies every control back into the filter, the reverse of the Filter setter. The
				// radio order here matches the setter, and Color is the fallback.
				this.filter.Color2 = this.btnColor.BackColor;
				if (this.radioCurrentImage.Checked)
				{
					this.filter.Background = BackgroundType.CURRENT_IMAGE;
				}
				else if (this.radioTransparent.Checked)
				{
					this.filter.Background = BackgroundType.TRANSPARENT;
				}
				else if (this.radioGradient.Checked)
				{
					this.filter.Background = BackgroundType.GRADIENT;
				}
				else if (this.radioImage.Checked)
				{
					this.filter.Background = BackgroundType.TEXTURE;
				}
				else
				{
					this.filter.Background = BackgroundType.COLOR;
				}
				this.filter.MCGradient = this.mcGradientControl.GetGradient();
				this.filter.info.Int1 = this.trackCount.Value;
				this.filter.info.Int2 = this.trackRemoveCount.Value;
				this.filter.info.Int3 = this.trackScatterCount.Value;
				this.filter.info.Bool1 = this.chkShadow.Checked;
				this.filter.info.Bool2 = this.chkRemovePieces.Checked;
				this.filter.info.Bool3 = this.chkRotate.Checked;
				this.filter.info.Bool4 = this.chkRemoveEdgePieces.Checked;
				this.filter.info.Bool5 = this.chkFade.Checked;
				this.filter.info.Bool6 = this.chkGrayscale.Checked;
				this.filter.info.Bool7 = this.chkWikipedia.Checked;
				this.filter.info.List1 = this.cmbPuzzleStyle.SelectedIndex;
				this.dstImg = this.filter.Apply(this.orgImg);
				// The layer export stays disabled in collage mode and whenever the render leaves no
				// loose piece to export (the logo option, no removed or no scattered pieces). This
				// is re-evaluated on every render, because the options can change between renders.
				this.btnOKExportAsLayers.Enabled = (!ToolTipForm.staticVariables.isCollage && this.filter.GetLayerInfo(this.language).Count > 0);
			}
			catch
			{
				// Any failure in copying or applying is not reported; the preview instead shows an
				// unchanged clone of the source.
				this.dstImg = (Bitmap)this.orgImg.Clone();
			}
			this.previewControl.FitPicture(this.dstImg, true, false, addToHistory);
			// Writes the filter's Color2 back to the button under the updating flag, so the change
			// does not start another render through BackColorChanged.
			this.updating = true;
			this.btnColor.BackColor = this.filter.Color2;
			this.updating = false;
			this.Cursor = Cursors.Default;
		}

		private void btnOpen_Click(object sender, EventArgs e)
		{
			this.OpenFile();
		}

		private void OpenFile()
		{
			try
			{
				this.file = Utility.OpenFile(this.file);
				// Utility.OpenFile's result is treated as no selection when it is empty, and
				// nothing else changes in that case.
				if (this.file != "")
				{
					this.Refresh();
					Bitmap bitmap = MyImage.FromFile(this.file);
					if (bitmap != null)
					{
						try
						{
							// The old texture bitmap is disposed before the new brush is built
							// from its replacement.
							Utility.DisposeImage(ref this.bgImg);
							this.bgImg = bitmap;
							this.filter.TextureBrush = new TextureBrush(this.bgImg);
						}
						catch (Exception ex)
						{
							MyMsgBox.ErrorBoxDev(this, ex);
						}
						if (this.filter.TextureBrush != null)
						{
							// If Image is already selected, render directly. Otherwise checking it
							// runs radioImage_CheckedChanged, which now finds a brush and renders.
							if (this.radioImage.Checked)
							{
								this.RefreshFilter(true);
							}
							else
							{
								this.radioImage.Checked = true;
							}
						}
					}
				}
			}
			catch (Exception ex2)
			{
				MyMsgBox.ErrorBoxDev(this, ex2);
			}
		}

		private void previewControl_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			// Re-assigning Filter reloads the controls from the filter's current state before the
			// render, using the history flag the preview supplied.
			this.Filter = this.Filter;
			this.RefreshFilter(e.AddToHistory);
		}

		private void previewControl_RandomValues(object sender, EventArgs e)
		{
			// Randomizes the filter, mirrors the new values into the controls, then renders with a
			// history entry.
			this.filter.RandomValues();
			this.Filter = this.Filter;
			this.RefreshFilter(true);
		}

		private void cmbPuzzleStyle_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.updating)
			{
				return;
			}
			this.RefreshFilter(true);
		}

		private void cmbPuzzleStyle_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0)
			{
				return;
			}
			try
			{
				Graphics graphics = e.Graphics;
				Rectangle bounds = e.Bounds;
				using (SolidBrush solidBrush = new SolidBrush(Color.White))
				{
					// Focused items get the highlight color and others the window color, so the
					// list shows which style has focus.
					if ((e.State & DrawItemState.Focus) == DrawItemState.None)
					{
						solidBrush.Color = SystemColors.Window;
						graphics.FillRectangle(solidBrush, bounds);
					}
					else
					{
						solidBrush.Color = SystemColors.Highlight;
						graphics.FillRectangle(solidBrush, bounds);
					}
				}
				GraphicsPath style = this.filter.GetStyle(e.Index);
				if (style != null)
				{
					// Works on a clone so the translation does not alter the path GetStyle
					// returned; the clone, the fitted path and the matrix are disposed after
					// drawing.
					style = (GraphicsPath)style.Clone();
					RectangleF bounds2 = style.GetBounds();
					Matrix matrix = new Matrix();
					// Moves the shape's left edge to x = 0. The fitted box starts 4 px right and 2
					// px below the item corner and measures Height - 6 by Height - 4, so an 88 px
					// item gives 82 by 84.
					matrix.Translate(-bounds2.X, 0f);
					style.Transform(matrix);
					GraphicsPath graphicsPath = ShapeProvider.GetGraphicsPath(style, (float)(bounds.X + 4), (float)(bounds.Y + 2), (float)(bounds.Height - 6), (float)(bounds.Height - 4), 0.0);
					graphics.SmoothingMode = SmoothingMode.AntiAlias;
					graphics.FillPath(this.solidBrush, graphicsPath);
					style.Dispose();
					style = null;
					graphicsPath.Dispose();
					graphicsPath = null;
					matrix.Dispose();
					matrix = null;
				}
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		private void previewControl_Help(object sender, EventArgs e)
		{
			FormMain.ShowHelp(EffectType.PUZZLE);
		}
	}
}
