namespace Velnefen {
    partial class VelnefenWarholForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VelnefenWarholForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabControlWarhol = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.picColor3 = new System.Windows.Forms.PictureBox();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.picColor7 = new System.Windows.Forms.PictureBox();
            this.picColor4 = new System.Windows.Forms.PictureBox();
            this.picColor1 = new System.Windows.Forms.PictureBox();
            this.picColor8 = new System.Windows.Forms.PictureBox();
            this.picColor5 = new System.Windows.Forms.PictureBox();
            this.picColor2 = new System.Windows.Forms.PictureBox();
            this.picColor9 = new System.Windows.Forms.PictureBox();
            this.picColor6 = new System.Windows.Forms.PictureBox();
            this.picColor10 = new System.Windows.Forms.PictureBox();
            this.lblPopArtThreshold = new System.Windows.Forms.Label();
            this.colorAndPickerSignature = new RenleZa.Controls.ColorAndPicker();
            this.chkSignature = new System.Windows.Forms.CheckBox();
            this.picRotate = new System.Windows.Forms.PictureBox();
            this.lblPopArtLevels = new System.Windows.Forms.Label();
            this.lblPopArtMode = new System.Windows.Forms.Label();
            this.trackLevels = new RenleZa.MyTrackbar();
            this.trackTransparency = new RenleZa.MyTrackbar();
            this.trackBlur = new RenleZa.MyTrackbar();
            this.trackContrast = new RenleZa.MyTrackbar();
            this.chkAllColors = new System.Windows.Forms.CheckBox();
            this.trackThreshold = new RenleZa.MyTrackbar();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.chkNone = new System.Windows.Forms.CheckBox();
            this.lblPopArtBlur = new System.Windows.Forms.Label();
            this.lblPopArtContrast = new System.Windows.Forms.Label();
            this.lblPopArtOpacity = new System.Windows.Forms.Label();
            this.chkColor10 = new System.Windows.Forms.CheckBox();
            this.chkColor2 = new System.Windows.Forms.CheckBox();
            this.chkColor3 = new System.Windows.Forms.CheckBox();
            this.chkColor1 = new System.Windows.Forms.CheckBox();
            this.chkColor5 = new System.Windows.Forms.CheckBox();
            this.chkColor9 = new System.Windows.Forms.CheckBox();
            this.chkColor6 = new System.Windows.Forms.CheckBox();
            this.chkColor8 = new System.Windows.Forms.CheckBox();
            this.chkColor4 = new System.Windows.Forms.CheckBox();
            this.chkColor7 = new System.Windows.Forms.CheckBox();
            this.tabPageImages = new System.Windows.Forms.TabPage();
            this.btnOpenImage = new RenleZa.Controls.ButtonFolder();
            this.listImageNames = new System.Windows.Forms.ComboBox();
            this.warholImagesControl = new PopArtLibrary.WarholImagesControl();
            this.tabPageVectorize = new System.Windows.Forms.TabPage();
            this.groupBoxPolygons = new System.Windows.Forms.GroupBox();
            this.lblSize = new System.Windows.Forms.Label();
            this.chkCurve = new System.Windows.Forms.CheckBox();
            this.trackPolygonSize = new RenleZa.MyTrackbar();
            this.tabPageCollage = new System.Windows.Forms.TabPage();
            this.listTemplate = new System.Windows.Forms.ListBox();
            this.panelCollageSliders = new System.Windows.Forms.Panel();
            this.btnRandomCollage = new RenleZa.Controls.ButtonRandom();
            this.lblPhotoCountCollage = new System.Windows.Forms.Label();
            this.trackPhotoCountCollage = new RenleZa.MyTrackbar();
            this.lblAspectRatioCollage = new System.Windows.Forms.Label();
            this.listAspectRatioCollage = new System.Windows.Forms.ComboBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lblWidth = new System.Windows.Forms.Label();
            this.trackSpacing = new RenleZa.MyTrackbar();
            this.chkVectorize = new System.Windows.Forms.CheckBox();
            this.colorAndPickerBackground = new RenleZa.Controls.ColorAndPicker();
            this.trackHeight = new RenleZa.MyTrackbar();
            this.lblHeight = new System.Windows.Forms.Label();
            this.trackWidth = new RenleZa.MyTrackbar();
            this.chkMultiply = new System.Windows.Forms.CheckBox();
            this.chkTransparent = new System.Windows.Forms.CheckBox();
            this.lblSpacing = new System.Windows.Forms.Label();
            this.btnResetCombine = new RenleZa.Controls.ButtonReload();
            this.chkCombine = new System.Windows.Forms.CheckBox();
            this.toolStripEffects = new System.Windows.Forms.ToolStrip();
            this.btnGrid = new System.Windows.Forms.ToolStripButton();
            this.btnCollage = new System.Windows.Forms.ToolStripButton();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnExportAsSVG = new System.Windows.Forms.Button();
            this.btnOKExportAsLayers = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.previewControl = new RenleZa.PreviewControl();
            this.panel1.SuspendLayout();
            this.tabControlWarhol.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picColor3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRotate)).BeginInit();
            this.tabPageImages.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnOpenImage)).BeginInit();
            this.tabPageVectorize.SuspendLayout();
            this.groupBoxPolygons.SuspendLayout();
            this.tabPageCollage.SuspendLayout();
            this.panelCollageSliders.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnRandomCollage)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnResetCombine)).BeginInit();
            this.toolStripEffects.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tabControlWarhol);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.toolStripEffects);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(847, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(368, 837);
            this.panel1.TabIndex = 0;
            // 
            // tabControlWarhol
            // 
            this.tabControlWarhol.Controls.Add(this.tabPageGeneral);
            this.tabControlWarhol.Controls.Add(this.tabPageImages);
            this.tabControlWarhol.Controls.Add(this.tabPageVectorize);
            this.tabControlWarhol.Controls.Add(this.tabPageCollage);
            this.tabControlWarhol.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlWarhol.Location = new System.Drawing.Point(0, 252);
            this.tabControlWarhol.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabControlWarhol.Name = "tabControlWarhol";
            this.tabControlWarhol.SelectedIndex = 0;
            this.tabControlWarhol.Size = new System.Drawing.Size(368, 585);
            this.tabControlWarhol.TabIndex = 78;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageGeneral.Controls.Add(this.picColor3);
            this.tabPageGeneral.Controls.Add(this.picColor7);
            this.tabPageGeneral.Controls.Add(this.picColor4);
            this.tabPageGeneral.Controls.Add(this.picColor1);
            this.tabPageGeneral.Controls.Add(this.picColor8);
            this.tabPageGeneral.Controls.Add(this.picColor5);
            this.tabPageGeneral.Controls.Add(this.picColor2);
            this.tabPageGeneral.Controls.Add(this.picColor9);
            this.tabPageGeneral.Controls.Add(this.picColor6);
            this.tabPageGeneral.Controls.Add(this.picColor10);
            this.tabPageGeneral.Controls.Add(this.lblPopArtThreshold);
            this.tabPageGeneral.Controls.Add(this.colorAndPickerSignature);
            this.tabPageGeneral.Controls.Add(this.chkSignature);
            this.tabPageGeneral.Controls.Add(this.picRotate);
            this.tabPageGeneral.Controls.Add(this.lblPopArtLevels);
            this.tabPageGeneral.Controls.Add(this.lblPopArtMode);
            this.tabPageGeneral.Controls.Add(this.trackLevels);
            this.tabPageGeneral.Controls.Add(this.trackTransparency);
            this.tabPageGeneral.Controls.Add(this.trackBlur);
            this.tabPageGeneral.Controls.Add(this.trackContrast);
            this.tabPageGeneral.Controls.Add(this.chkAllColors);
            this.tabPageGeneral.Controls.Add(this.trackThreshold);
            this.tabPageGeneral.Controls.Add(this.cmbMode);
            this.tabPageGeneral.Controls.Add(this.chkNone);
            this.tabPageGeneral.Controls.Add(this.lblPopArtBlur);
            this.tabPageGeneral.Controls.Add(this.lblPopArtContrast);
            this.tabPageGeneral.Controls.Add(this.lblPopArtOpacity);
            this.tabPageGeneral.Controls.Add(this.chkColor10);
            this.tabPageGeneral.Controls.Add(this.chkColor2);
            this.tabPageGeneral.Controls.Add(this.chkColor3);
            this.tabPageGeneral.Controls.Add(this.chkColor1);
            this.tabPageGeneral.Controls.Add(this.chkColor5);
            this.tabPageGeneral.Controls.Add(this.chkColor9);
            this.tabPageGeneral.Controls.Add(this.chkColor6);
            this.tabPageGeneral.Controls.Add(this.chkColor8);
            this.tabPageGeneral.Controls.Add(this.chkColor4);
            this.tabPageGeneral.Controls.Add(this.chkColor7);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 29);
            this.tabPageGeneral.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageGeneral.Size = new System.Drawing.Size(360, 552);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";
            // 
            // picColor3
            // 
            this.picColor3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor3.Location = new System.Drawing.Point(248, 228);
            this.picColor3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor3.Name = "picColor3";
            this.picColor3.Size = new System.Drawing.Size(48, 48);
            this.picColor3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor3.TabIndex = 13;
            this.picColor3.TabStop = false;
            this.picColor3.Click += new System.EventHandler(this.picColor3_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRefresh.Location = new System.Drawing.Point(624, 8);
            this.btnRefresh.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(100, 28);
            this.btnRefresh.TabIndex = 73;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // picColor7
            // 
            this.picColor7.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor7.Location = new System.Drawing.Point(47, 388);
            this.picColor7.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor7.Name = "picColor7";
            this.picColor7.Size = new System.Drawing.Size(48, 48);
            this.picColor7.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor7.TabIndex = 21;
            this.picColor7.TabStop = false;
            this.picColor7.Click += new System.EventHandler(this.picColor7_Click);
            // 
            // picColor4
            // 
            this.picColor4.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor4.Location = new System.Drawing.Point(47, 308);
            this.picColor4.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor4.Name = "picColor4";
            this.picColor4.Size = new System.Drawing.Size(48, 48);
            this.picColor4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor4.TabIndex = 15;
            this.picColor4.TabStop = false;
            this.picColor4.Click += new System.EventHandler(this.picColor4_Click);
            // 
            // picColor1
            // 
            this.picColor1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor1.Location = new System.Drawing.Point(47, 228);
            this.picColor1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor1.Name = "picColor1";
            this.picColor1.Size = new System.Drawing.Size(48, 48);
            this.picColor1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor1.TabIndex = 9;
            this.picColor1.TabStop = false;
            this.picColor1.Click += new System.EventHandler(this.picColor1_Click);
            // 
            // picColor8
            // 
            this.picColor8.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor8.Location = new System.Drawing.Point(148, 388);
            this.picColor8.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor8.Name = "picColor8";
            this.picColor8.Size = new System.Drawing.Size(48, 48);
            this.picColor8.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor8.TabIndex = 23;
            this.picColor8.TabStop = false;
            this.picColor8.Click += new System.EventHandler(this.picColor8_Click);
            // 
            // picColor5
            // 
            this.picColor5.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor5.Location = new System.Drawing.Point(148, 308);
            this.picColor5.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor5.Name = "picColor5";
            this.picColor5.Size = new System.Drawing.Size(48, 48);
            this.picColor5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor5.TabIndex = 17;
            this.picColor5.TabStop = false;
            this.picColor5.Click += new System.EventHandler(this.picColor5_Click);
            // 
            // picColor2
            // 
            this.picColor2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor2.Location = new System.Drawing.Point(148, 228);
            this.picColor2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor2.Name = "picColor2";
            this.picColor2.Size = new System.Drawing.Size(48, 48);
            this.picColor2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor2.TabIndex = 11;
            this.picColor2.TabStop = false;
            this.picColor2.Click += new System.EventHandler(this.picColor2_Click);
            // 
            // picColor9
            // 
            this.picColor9.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor9.Location = new System.Drawing.Point(248, 388);
            this.picColor9.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor9.Name = "picColor9";
            this.picColor9.Size = new System.Drawing.Size(48, 48);
            this.picColor9.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor9.TabIndex = 25;
            this.picColor9.TabStop = false;
            this.picColor9.Click += new System.EventHandler(this.picColor9_Click);
            // 
            // picColor6
            // 
            this.picColor6.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor6.Location = new System.Drawing.Point(248, 308);
            this.picColor6.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor6.Name = "picColor6";
            this.picColor6.Size = new System.Drawing.Size(48, 48);
            this.picColor6.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor6.TabIndex = 19;
            this.picColor6.TabStop = false;
            this.picColor6.Click += new System.EventHandler(this.picColor6_Click);
            // 
            // picColor10
            // 
            this.picColor10.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picColor10.Location = new System.Drawing.Point(248, 468);
            this.picColor10.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picColor10.Name = "picColor10";
            this.picColor10.Size = new System.Drawing.Size(48, 48);
            this.picColor10.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picColor10.TabIndex = 35;
            this.picColor10.TabStop = false;
            this.picColor10.Click += new System.EventHandler(this.picColor10_Click);
            // 
            // lblPopArtThreshold
            // 
            this.lblPopArtThreshold.AutoSize = true;
            this.lblPopArtThreshold.Location = new System.Drawing.Point(12, 44);
            this.lblPopArtThreshold.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPopArtThreshold.Name = "lblPopArtThreshold";
            this.lblPopArtThreshold.Size = new System.Drawing.Size(74, 20);
            this.lblPopArtThreshold.TabIndex = 71;
            this.lblPopArtThreshold.Text = "Threshold";
            // 
            // colorAndPickerSignature
            // 
            this.colorAndPickerSignature.Color = System.Drawing.Color.Black;
            this.colorAndPickerSignature.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.colorAndPickerSignature.Location = new System.Drawing.Point(288, 12);
            this.colorAndPickerSignature.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.colorAndPickerSignature.Name = "colorAndPickerSignature";
            this.colorAndPickerSignature.Size = new System.Drawing.Size(64, 32);
            this.colorAndPickerSignature.TabIndex = 121;
            this.colorAndPickerSignature.ColorChanged += new System.EventHandler(this.colorAndPickerSignature_ColorChanged);
            // 
            // chkSignature
            // 
            this.chkSignature.AutoSize = true;
            this.chkSignature.Location = new System.Drawing.Point(12, 12);
            this.chkSignature.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkSignature.Name = "chkSignature";
            this.chkSignature.Size = new System.Drawing.Size(94, 24);
            this.chkSignature.TabIndex = 66;
            this.chkSignature.Text = "Signature";
            this.chkSignature.CheckedChanged += new System.EventHandler(this.chkSignature_CheckedChanged);
            // 
            // picRotate
            // 
            this.picRotate.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picRotate.Image = ((System.Drawing.Image)(resources.GetObject("picRotate.Image")));
            this.picRotate.Location = new System.Drawing.Point(148, 470);
            this.picRotate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picRotate.Name = "picRotate";
            this.picRotate.Size = new System.Drawing.Size(48, 48);
            this.picRotate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picRotate.TabIndex = 66;
            this.picRotate.TabStop = false;
            this.picRotate.Click += new System.EventHandler(this.picRotate_Click);
            // 
            // lblPopArtLevels
            // 
            this.lblPopArtLevels.AutoSize = true;
            this.lblPopArtLevels.Location = new System.Drawing.Point(16, 164);
            this.lblPopArtLevels.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPopArtLevels.Name = "lblPopArtLevels";
            this.lblPopArtLevels.Size = new System.Drawing.Size(49, 20);
            this.lblPopArtLevels.TabIndex = 70;
            this.lblPopArtLevels.Text = "Levels";
            // 
            // lblPopArtMode
            // 
            this.lblPopArtMode.AutoSize = true;
            this.lblPopArtMode.Location = new System.Drawing.Point(11, 162);
            this.lblPopArtMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPopArtMode.Name = "lblPopArtMode";
            this.lblPopArtMode.Size = new System.Drawing.Size(48, 20);
            this.lblPopArtMode.TabIndex = 69;
            this.lblPopArtMode.Text = "Mode";
            // 
            // trackLevels
            // 
            this.trackLevels.BackColor = System.Drawing.SystemColors.Control;
            this.trackLevels.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackLevels.GradientColor1 = System.Drawing.Color.Black;
            this.trackLevels.GradientColor2 = System.Drawing.Color.White;
            this.trackLevels.Location = new System.Drawing.Point(12, 188);
            this.trackLevels.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackLevels.Maximum = 16;
            this.trackLevels.Name = "trackLevels";
            this.trackLevels.Size = new System.Drawing.Size(340, 28);
            this.trackLevels.TabIndex = 68;
            this.trackLevels.SliderMouseUp += new System.EventHandler(this.trackLevels_SliderMouseUp);
            // 
            // trackTransparency
            // 
            this.trackTransparency.BackColor = System.Drawing.SystemColors.Control;
            this.trackTransparency.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackTransparency.GradientColor1 = System.Drawing.Color.Black;
            this.trackTransparency.GradientColor2 = System.Drawing.Color.White;
            this.trackTransparency.Location = new System.Drawing.Point(12, 68);
            this.trackTransparency.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackTransparency.Maximum = 20;
            this.trackTransparency.Name = "trackTransparency";
            this.trackTransparency.Size = new System.Drawing.Size(340, 28);
            this.trackTransparency.TabIndex = 64;
            this.trackTransparency.SliderMouseUp += new System.EventHandler(this.trackTransparency_SliderMouseUp);
            // 
            // trackBlur
            // 
            this.trackBlur.BackColor = System.Drawing.SystemColors.Control;
            this.trackBlur.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackBlur.GradientColor1 = System.Drawing.Color.Black;
            this.trackBlur.GradientColor2 = System.Drawing.Color.White;
            this.trackBlur.Location = new System.Drawing.Point(11, 128);
            this.trackBlur.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackBlur.Maximum = 10;
            this.trackBlur.Name = "trackBlur";
            this.trackBlur.Size = new System.Drawing.Size(340, 28);
            this.trackBlur.TabIndex = 64;
            this.trackBlur.SliderMouseUp += new System.EventHandler(this.trackBlur_SliderMouseUp);
            // 
            // trackContrast
            // 
            this.trackContrast.BackColor = System.Drawing.SystemColors.Control;
            this.trackContrast.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackContrast.GradientColor1 = System.Drawing.Color.Black;
            this.trackContrast.GradientColor2 = System.Drawing.Color.White;
            this.trackContrast.Location = new System.Drawing.Point(12, 188);
            this.trackContrast.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackContrast.Maximum = 16;
            this.trackContrast.Name = "trackContrast";
            this.trackContrast.Size = new System.Drawing.Size(340, 28);
            this.trackContrast.TabIndex = 65;
            this.trackContrast.SliderMouseUp += new System.EventHandler(this.trackContrast_SliderMouseUp);
            // 
            // chkAllColors
            // 
            this.chkAllColors.AutoSize = true;
            this.chkAllColors.Checked = true;
            this.chkAllColors.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAllColors.Location = new System.Drawing.Point(12, 472);
            this.chkAllColors.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkAllColors.Name = "chkAllColors";
            this.chkAllColors.Size = new System.Drawing.Size(49, 24);
            this.chkAllColors.TabIndex = 28;
            this.chkAllColors.Text = "All";
            this.chkAllColors.CheckedChanged += new System.EventHandler(this.chkAllColors_CheckedChanged);
            // 
            // trackThreshold
            // 
            this.trackThreshold.BackColor = System.Drawing.SystemColors.Control;
            this.trackThreshold.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackThreshold.GradientColor1 = System.Drawing.Color.Black;
            this.trackThreshold.GradientColor2 = System.Drawing.Color.White;
            this.trackThreshold.Location = new System.Drawing.Point(11, 68);
            this.trackThreshold.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackThreshold.Maximum = 16;
            this.trackThreshold.Name = "trackThreshold";
            this.trackThreshold.Size = new System.Drawing.Size(340, 28);
            this.trackThreshold.TabIndex = 67;
            this.trackThreshold.SliderMouseUp += new System.EventHandler(this.trackThreshold_SliderMouseUp);
            // 
            // cmbMode
            // 
            this.cmbMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMode.Items.AddRange(new object[] {
            "Threshold",
            "Dithering",
            "Floyd-Steinberg",
            "Burkes",
            "Stucki"});
            this.cmbMode.Location = new System.Drawing.Point(12, 188);
            this.cmbMode.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(340, 28);
            this.cmbMode.TabIndex = 51;
            this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // chkNone
            // 
            this.chkNone.AutoSize = true;
            this.chkNone.Location = new System.Drawing.Point(12, 506);
            this.chkNone.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkNone.Name = "chkNone";
            this.chkNone.Size = new System.Drawing.Size(67, 24);
            this.chkNone.TabIndex = 79;
            this.chkNone.Text = "None";
            this.chkNone.CheckedChanged += new System.EventHandler(this.chkNone_CheckedChanged);
            // 
            // lblPopArtBlur
            // 
            this.lblPopArtBlur.AutoSize = true;
            this.lblPopArtBlur.Location = new System.Drawing.Point(12, 104);
            this.lblPopArtBlur.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPopArtBlur.Name = "lblPopArtBlur";
            this.lblPopArtBlur.Size = new System.Drawing.Size(35, 20);
            this.lblPopArtBlur.TabIndex = 63;
            this.lblPopArtBlur.Text = "Blur";
            // 
            // lblPopArtContrast
            // 
            this.lblPopArtContrast.AutoSize = true;
            this.lblPopArtContrast.Location = new System.Drawing.Point(20, 164);
            this.lblPopArtContrast.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPopArtContrast.Name = "lblPopArtContrast";
            this.lblPopArtContrast.Size = new System.Drawing.Size(64, 20);
            this.lblPopArtContrast.TabIndex = 6;
            this.lblPopArtContrast.Text = "Contrast";
            // 
            // lblPopArtOpacity
            // 
            this.lblPopArtOpacity.AutoSize = true;
            this.lblPopArtOpacity.Location = new System.Drawing.Point(11, 43);
            this.lblPopArtOpacity.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPopArtOpacity.Name = "lblPopArtOpacity";
            this.lblPopArtOpacity.Size = new System.Drawing.Size(60, 20);
            this.lblPopArtOpacity.TabIndex = 34;
            this.lblPopArtOpacity.Text = "Opacity";
            // 
            // chkColor10
            // 
            this.chkColor10.AutoSize = true;
            this.chkColor10.Checked = true;
            this.chkColor10.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor10.Location = new System.Drawing.Point(264, 522);
            this.chkColor10.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor10.Name = "chkColor10";
            this.chkColor10.Size = new System.Drawing.Size(18, 17);
            this.chkColor10.TabIndex = 68;
            this.chkColor10.CheckedChanged += new System.EventHandler(this.chkColor10_CheckedChanged);
            // 
            // chkColor2
            // 
            this.chkColor2.AutoSize = true;
            this.chkColor2.Checked = true;
            this.chkColor2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor2.Location = new System.Drawing.Point(164, 282);
            this.chkColor2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor2.Name = "chkColor2";
            this.chkColor2.Size = new System.Drawing.Size(18, 17);
            this.chkColor2.TabIndex = 12;
            this.chkColor2.CheckedChanged += new System.EventHandler(this.chkColor2_CheckedChanged);
            // 
            // chkColor3
            // 
            this.chkColor3.AutoSize = true;
            this.chkColor3.Checked = true;
            this.chkColor3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor3.Location = new System.Drawing.Point(264, 280);
            this.chkColor3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor3.Name = "chkColor3";
            this.chkColor3.Size = new System.Drawing.Size(18, 17);
            this.chkColor3.TabIndex = 14;
            this.chkColor3.CheckedChanged += new System.EventHandler(this.chkColor3_CheckedChanged);
            // 
            // chkColor1
            // 
            this.chkColor1.AutoSize = true;
            this.chkColor1.Checked = true;
            this.chkColor1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor1.Location = new System.Drawing.Point(64, 282);
            this.chkColor1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor1.Name = "chkColor1";
            this.chkColor1.Size = new System.Drawing.Size(18, 17);
            this.chkColor1.TabIndex = 10;
            this.chkColor1.CheckedChanged += new System.EventHandler(this.chkColor1_CheckedChanged);
            // 
            // chkColor5
            // 
            this.chkColor5.AutoSize = true;
            this.chkColor5.Checked = true;
            this.chkColor5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor5.Location = new System.Drawing.Point(164, 362);
            this.chkColor5.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor5.Name = "chkColor5";
            this.chkColor5.Size = new System.Drawing.Size(18, 17);
            this.chkColor5.TabIndex = 18;
            this.chkColor5.CheckedChanged += new System.EventHandler(this.chkColor5_CheckedChanged);
            // 
            // chkColor9
            // 
            this.chkColor9.AutoSize = true;
            this.chkColor9.Checked = true;
            this.chkColor9.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor9.Location = new System.Drawing.Point(264, 442);
            this.chkColor9.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor9.Name = "chkColor9";
            this.chkColor9.Size = new System.Drawing.Size(18, 17);
            this.chkColor9.TabIndex = 26;
            this.chkColor9.CheckedChanged += new System.EventHandler(this.chkColor9_CheckedChanged);
            // 
            // chkColor6
            // 
            this.chkColor6.AutoSize = true;
            this.chkColor6.Checked = true;
            this.chkColor6.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor6.Location = new System.Drawing.Point(264, 362);
            this.chkColor6.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor6.Name = "chkColor6";
            this.chkColor6.Size = new System.Drawing.Size(18, 17);
            this.chkColor6.TabIndex = 20;
            this.chkColor6.CheckedChanged += new System.EventHandler(this.chkColor6_CheckedChanged);
            // 
            // chkColor8
            // 
            this.chkColor8.AutoSize = true;
            this.chkColor8.Checked = true;
            this.chkColor8.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor8.Location = new System.Drawing.Point(164, 442);
            this.chkColor8.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor8.Name = "chkColor8";
            this.chkColor8.Size = new System.Drawing.Size(18, 17);
            this.chkColor8.TabIndex = 24;
            this.chkColor8.CheckedChanged += new System.EventHandler(this.chkColor8_CheckedChanged);
            // 
            // chkColor4
            // 
            this.chkColor4.AutoSize = true;
            this.chkColor4.Checked = true;
            this.chkColor4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor4.Location = new System.Drawing.Point(64, 362);
            this.chkColor4.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor4.Name = "chkColor4";
            this.chkColor4.Size = new System.Drawing.Size(18, 17);
            this.chkColor4.TabIndex = 16;
            this.chkColor4.CheckedChanged += new System.EventHandler(this.chkColor4_CheckedChanged);
            // 
            // chkColor7
            // 
            this.chkColor7.AutoSize = true;
            this.chkColor7.Checked = true;
            this.chkColor7.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkColor7.Location = new System.Drawing.Point(64, 442);
            this.chkColor7.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkColor7.Name = "chkColor7";
            this.chkColor7.Size = new System.Drawing.Size(18, 17);
            this.chkColor7.TabIndex = 22;
            this.chkColor7.CheckedChanged += new System.EventHandler(this.chkColor7_CheckedChanged);
            // 
            // tabPageImages
            // 
            this.tabPageImages.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageImages.Controls.Add(this.btnOpenImage);
            this.tabPageImages.Controls.Add(this.listImageNames);
            this.tabPageImages.Controls.Add(this.warholImagesControl);
            this.tabPageImages.Location = new System.Drawing.Point(4, 29);
            this.tabPageImages.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageImages.Name = "tabPageImages";
            this.tabPageImages.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageImages.Size = new System.Drawing.Size(360, 589);
            this.tabPageImages.TabIndex = 1;
            this.tabPageImages.Text = "Images";
            // 
            // btnOpenImage
            // 
            this.btnOpenImage.BackColor = System.Drawing.Color.Transparent;
            this.btnOpenImage.Location = new System.Drawing.Point(324, 360);
            this.btnOpenImage.Name = "btnOpenImage";
            this.btnOpenImage.Size = new System.Drawing.Size(28, 28);
            this.btnOpenImage.TabIndex = 0;
            this.btnOpenImage.Click += new System.EventHandler(this.btnOpenImage_Click);
            // 
            // listImageNames
            // 
            this.listImageNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listImageNames.FormattingEnabled = true;
            this.listImageNames.Location = new System.Drawing.Point(8, 360);
            this.listImageNames.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.listImageNames.Name = "listImageNames";
            this.listImageNames.Size = new System.Drawing.Size(308, 28);
            this.listImageNames.TabIndex = 62;
            this.listImageNames.SelectedIndexChanged += new System.EventHandler(this.listImageNames_SelectedIndexChanged);
            // 
            // warholImagesControl
            // 
            this.warholImagesControl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.warholImagesControl.Location = new System.Drawing.Point(8, 8);
            this.warholImagesControl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.warholImagesControl.Name = "warholImagesControl";
            this.warholImagesControl.Size = new System.Drawing.Size(344, 344);
            this.warholImagesControl.TabIndex = 63;
            this.warholImagesControl.Text = "warholImagesControl1";
            this.warholImagesControl.IndexChanged += new System.EventHandler(this.warholImagesControl_IndexChanged);
            // 
            // tabPageVectorize
            // 
            this.tabPageVectorize.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageVectorize.Controls.Add(this.groupBoxPolygons);
            this.tabPageVectorize.Location = new System.Drawing.Point(4, 29);
            this.tabPageVectorize.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageVectorize.Name = "tabPageVectorize";
            this.tabPageVectorize.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageVectorize.Size = new System.Drawing.Size(360, 589);
            this.tabPageVectorize.TabIndex = 2;
            this.tabPageVectorize.Text = "Vectorize";
            // 
            // groupBoxPolygons
            // 
            this.groupBoxPolygons.Controls.Add(this.lblSize);
            this.groupBoxPolygons.Controls.Add(this.chkCurve);
            this.groupBoxPolygons.Controls.Add(this.trackPolygonSize);
            this.groupBoxPolygons.Location = new System.Drawing.Point(8, 8);
            this.groupBoxPolygons.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBoxPolygons.Name = "groupBoxPolygons";
            this.groupBoxPolygons.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBoxPolygons.Size = new System.Drawing.Size(341, 133);
            this.groupBoxPolygons.TabIndex = 194;
            this.groupBoxPolygons.TabStop = false;
            this.groupBoxPolygons.Text = "Polygons";
            // 
            // lblSize
            // 
            this.lblSize.AutoSize = true;
            this.lblSize.Location = new System.Drawing.Point(8, 32);
            this.lblSize.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(36, 20);
            this.lblSize.TabIndex = 175;
            this.lblSize.Text = "Size";
            // 
            // chkCurve
            // 
            this.chkCurve.AutoSize = true;
            this.chkCurve.Checked = true;
            this.chkCurve.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCurve.Location = new System.Drawing.Point(8, 100);
            this.chkCurve.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkCurve.Name = "chkCurve";
            this.chkCurve.Size = new System.Drawing.Size(68, 24);
            this.chkCurve.TabIndex = 173;
            this.chkCurve.Text = "Curve";
            this.chkCurve.CheckedChanged += new System.EventHandler(this.chkCurve_CheckedChanged);
            // 
            // trackPolygonSize
            // 
            this.trackPolygonSize.BackColor = System.Drawing.SystemColors.Control;
            this.trackPolygonSize.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackPolygonSize.GradientColor1 = System.Drawing.Color.Black;
            this.trackPolygonSize.GradientColor2 = System.Drawing.Color.White;
            this.trackPolygonSize.Location = new System.Drawing.Point(8, 56);
            this.trackPolygonSize.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackPolygonSize.Maximum = 50;
            this.trackPolygonSize.Minimum = 1;
            this.trackPolygonSize.Name = "trackPolygonSize";
            this.trackPolygonSize.Size = new System.Drawing.Size(320, 32);
            this.trackPolygonSize.TabIndex = 11;
            this.trackPolygonSize.Value = 2;
            this.trackPolygonSize.SliderMouseUp += new System.EventHandler(this.trackPolygonSize_SliderMouseUp);
            // 
            // tabPageCollage
            // 
            this.tabPageCollage.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageCollage.Controls.Add(this.listTemplate);
            this.tabPageCollage.Controls.Add(this.panelCollageSliders);
            this.tabPageCollage.Location = new System.Drawing.Point(4, 29);
            this.tabPageCollage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageCollage.Name = "tabPageCollage";
            this.tabPageCollage.Size = new System.Drawing.Size(360, 589);
            this.tabPageCollage.TabIndex = 3;
            this.tabPageCollage.Text = "Collage";
            // 
            // listTemplate
            // 
            this.listTemplate.BackColor = System.Drawing.SystemColors.ControlDark;
            this.listTemplate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listTemplate.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listTemplate.FormattingEnabled = true;
            this.listTemplate.HorizontalScrollbar = true;
            this.listTemplate.IntegralHeight = false;
            this.listTemplate.ItemHeight = 170;
            this.listTemplate.Location = new System.Drawing.Point(0, 140);
            this.listTemplate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.listTemplate.Name = "listTemplate";
            this.listTemplate.Size = new System.Drawing.Size(360, 449);
            this.listTemplate.TabIndex = 9;
            this.listTemplate.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listTemplate_DrawItem);
            this.listTemplate.SelectedIndexChanged += new System.EventHandler(this.listTemplate_SelectedIndexChanged);
            // 
            // panelCollageSliders
            // 
            this.panelCollageSliders.Controls.Add(this.btnRandomCollage);
            this.panelCollageSliders.Controls.Add(this.lblPhotoCountCollage);
            this.panelCollageSliders.Controls.Add(this.trackPhotoCountCollage);
            this.panelCollageSliders.Controls.Add(this.lblAspectRatioCollage);
            this.panelCollageSliders.Controls.Add(this.listAspectRatioCollage);
            this.panelCollageSliders.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCollageSliders.Location = new System.Drawing.Point(0, 0);
            this.panelCollageSliders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelCollageSliders.Name = "panelCollageSliders";
            this.panelCollageSliders.Size = new System.Drawing.Size(360, 140);
            this.panelCollageSliders.TabIndex = 10;
            // 
            // btnRandomCollage
            // 
            this.btnRandomCollage.BackColor = System.Drawing.Color.Transparent;
            this.btnRandomCollage.Location = new System.Drawing.Point(320, 96);
            this.btnRandomCollage.Name = "btnRandomCollage";
            this.btnRandomCollage.Size = new System.Drawing.Size(28, 28);
            this.btnRandomCollage.TabIndex = 0;
            this.btnRandomCollage.Click += new System.EventHandler(this.btnRandomCollage_Click);
            // 
            // lblPhotoCountCollage
            // 
            this.lblPhotoCountCollage.AutoSize = true;
            this.lblPhotoCountCollage.Location = new System.Drawing.Point(12, 72);
            this.lblPhotoCountCollage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPhotoCountCollage.Name = "lblPhotoCountCollage";
            this.lblPhotoCountCollage.Size = new System.Drawing.Size(91, 20);
            this.lblPhotoCountCollage.TabIndex = 124;
            this.lblPhotoCountCollage.Text = "Photo Count";
            // 
            // trackPhotoCountCollage
            // 
            this.trackPhotoCountCollage.BackColor = System.Drawing.SystemColors.Control;
            this.trackPhotoCountCollage.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackPhotoCountCollage.GradientColor1 = System.Drawing.Color.Black;
            this.trackPhotoCountCollage.GradientColor2 = System.Drawing.Color.White;
            this.trackPhotoCountCollage.Location = new System.Drawing.Point(12, 96);
            this.trackPhotoCountCollage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackPhotoCountCollage.Maximum = 6;
            this.trackPhotoCountCollage.Minimum = 2;
            this.trackPhotoCountCollage.Name = "trackPhotoCountCollage";
            this.trackPhotoCountCollage.Size = new System.Drawing.Size(301, 32);
            this.trackPhotoCountCollage.TabIndex = 123;
            this.trackPhotoCountCollage.SliderMouseUp += new System.EventHandler(this.trackPhotoCountCollage_SliderMouseUp);
            // 
            // lblAspectRatioCollage
            // 
            this.lblAspectRatioCollage.AutoSize = true;
            this.lblAspectRatioCollage.Location = new System.Drawing.Point(12, 10);
            this.lblAspectRatioCollage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAspectRatioCollage.Name = "lblAspectRatioCollage";
            this.lblAspectRatioCollage.Size = new System.Drawing.Size(93, 20);
            this.lblAspectRatioCollage.TabIndex = 105;
            this.lblAspectRatioCollage.Text = "Aspect Ratio";
            // 
            // listAspectRatioCollage
            // 
            this.listAspectRatioCollage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listAspectRatioCollage.FormattingEnabled = true;
            this.listAspectRatioCollage.Location = new System.Drawing.Point(12, 32);
            this.listAspectRatioCollage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.listAspectRatioCollage.Name = "listAspectRatioCollage";
            this.listAspectRatioCollage.Size = new System.Drawing.Size(336, 28);
            this.listAspectRatioCollage.TabIndex = 104;
            this.listAspectRatioCollage.SelectedIndexChanged += new System.EventHandler(this.listAspectRatioCollage_SelectedIndexChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.lblWidth);
            this.panel3.Controls.Add(this.trackSpacing);
            this.panel3.Controls.Add(this.chkVectorize);
            this.panel3.Controls.Add(this.colorAndPickerBackground);
            this.panel3.Controls.Add(this.trackHeight);
            this.panel3.Controls.Add(this.lblHeight);
            this.panel3.Controls.Add(this.trackWidth);
            this.panel3.Controls.Add(this.chkMultiply);
            this.panel3.Controls.Add(this.chkTransparent);
            this.panel3.Controls.Add(this.lblSpacing);
            this.panel3.Controls.Add(this.btnResetCombine);
            this.panel3.Controls.Add(this.chkCombine);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 39);
            this.panel3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(368, 213);
            this.panel3.TabIndex = 197;
            // 
            // lblWidth
            // 
            this.lblWidth.Location = new System.Drawing.Point(12, 15);
            this.lblWidth.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblWidth.Name = "lblWidth";
            this.lblWidth.Size = new System.Drawing.Size(100, 20);
            this.lblWidth.TabIndex = 9;
            this.lblWidth.Text = "Width";
            // 
            // trackSpacing
            // 
            this.trackSpacing.BackColor = System.Drawing.SystemColors.Control;
            this.trackSpacing.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackSpacing.GradientColor1 = System.Drawing.Color.Black;
            this.trackSpacing.GradientColor2 = System.Drawing.Color.White;
            this.trackSpacing.Location = new System.Drawing.Point(116, 84);
            this.trackSpacing.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackSpacing.Maximum = 25;
            this.trackSpacing.Name = "trackSpacing";
            this.trackSpacing.Size = new System.Drawing.Size(176, 32);
            this.trackSpacing.TabIndex = 65;
            this.trackSpacing.Value = 5;
            this.trackSpacing.SliderMouseUp += new System.EventHandler(this.trackSpacing_SliderMouseUp);
            // 
            // chkVectorize
            // 
            this.chkVectorize.AutoSize = true;
            this.chkVectorize.Location = new System.Drawing.Point(12, 180);
            this.chkVectorize.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkVectorize.Name = "chkVectorize";
            this.chkVectorize.Size = new System.Drawing.Size(92, 24);
            this.chkVectorize.TabIndex = 195;
            this.chkVectorize.Text = "Vectorize";
            this.chkVectorize.CheckedChanged += new System.EventHandler(this.chkVectorize_CheckedChanged);
            // 
            // colorAndPickerBackground
            // 
            this.colorAndPickerBackground.Color = System.Drawing.Color.White;
            this.colorAndPickerBackground.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.colorAndPickerBackground.Location = new System.Drawing.Point(296, 84);
            this.colorAndPickerBackground.Margin = new System.Windows.Forms.Padding(5, 8, 5, 8);
            this.colorAndPickerBackground.Name = "colorAndPickerBackground";
            this.colorAndPickerBackground.Size = new System.Drawing.Size(64, 32);
            this.colorAndPickerBackground.TabIndex = 120;
            this.colorAndPickerBackground.ColorChanged += new System.EventHandler(this.colorAndPickerBackground_ColorChanged);
            // 
            // trackHeight
            // 
            this.trackHeight.BackColor = System.Drawing.SystemColors.Control;
            this.trackHeight.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackHeight.GradientColor1 = System.Drawing.Color.Black;
            this.trackHeight.GradientColor2 = System.Drawing.Color.White;
            this.trackHeight.Location = new System.Drawing.Point(116, 48);
            this.trackHeight.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackHeight.Maximum = 20;
            this.trackHeight.Minimum = 1;
            this.trackHeight.Name = "trackHeight";
            this.trackHeight.Size = new System.Drawing.Size(244, 32);
            this.trackHeight.TabIndex = 191;
            this.trackHeight.Value = 3;
            this.trackHeight.SliderMouseUp += new System.EventHandler(this.trackHeight_SliderMouseUp);
            // 
            // lblHeight
            // 
            this.lblHeight.Location = new System.Drawing.Point(12, 52);
            this.lblHeight.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblHeight.Name = "lblHeight";
            this.lblHeight.Size = new System.Drawing.Size(100, 20);
            this.lblHeight.TabIndex = 10;
            this.lblHeight.Text = "Height";
            // 
            // trackWidth
            // 
            this.trackWidth.BackColor = System.Drawing.SystemColors.Control;
            this.trackWidth.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.trackWidth.GradientColor1 = System.Drawing.Color.Black;
            this.trackWidth.GradientColor2 = System.Drawing.Color.White;
            this.trackWidth.Location = new System.Drawing.Point(116, 12);
            this.trackWidth.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.trackWidth.Maximum = 20;
            this.trackWidth.Minimum = 1;
            this.trackWidth.Name = "trackWidth";
            this.trackWidth.Size = new System.Drawing.Size(244, 32);
            this.trackWidth.TabIndex = 190;
            this.trackWidth.Value = 3;
            this.trackWidth.SliderMouseUp += new System.EventHandler(this.trackWidth_SliderMouseUp);
            // 
            // chkMultiply
            // 
            this.chkMultiply.AutoSize = true;
            this.chkMultiply.Checked = true;
            this.chkMultiply.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkMultiply.Location = new System.Drawing.Point(12, 124);
            this.chkMultiply.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkMultiply.Name = "chkMultiply";
            this.chkMultiply.Size = new System.Drawing.Size(89, 24);
            this.chkMultiply.TabIndex = 32;
            this.chkMultiply.Text = " Multiply";
            this.chkMultiply.CheckedChanged += new System.EventHandler(this.chkMultiply_CheckedChanged);
            // 
            // chkTransparent
            // 
            this.chkTransparent.AutoSize = true;
            this.chkTransparent.Location = new System.Drawing.Point(12, 124);
            this.chkTransparent.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkTransparent.Name = "chkTransparent";
            this.chkTransparent.Size = new System.Drawing.Size(108, 24);
            this.chkTransparent.TabIndex = 174;
            this.chkTransparent.Text = "Transparent";
            this.chkTransparent.UseVisualStyleBackColor = true;
            this.chkTransparent.CheckedChanged += new System.EventHandler(this.chkTransparent_CheckedChanged);
            // 
            // lblSpacing
            // 
            this.lblSpacing.Location = new System.Drawing.Point(12, 88);
            this.lblSpacing.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSpacing.Name = "lblSpacing";
            this.lblSpacing.Size = new System.Drawing.Size(100, 20);
            this.lblSpacing.TabIndex = 122;
            this.lblSpacing.Text = "Spacing";
            // 
            // btnResetCombine
            // 
            this.btnResetCombine.BackColor = System.Drawing.Color.Transparent;
            this.btnResetCombine.Location = new System.Drawing.Point(332, 152);
            this.btnResetCombine.Name = "btnResetCombine";
            this.btnResetCombine.Size = new System.Drawing.Size(28, 28);
            this.btnResetCombine.TabIndex = 196;
            this.btnResetCombine.Click += new System.EventHandler(this.btnResetCombine_Click);
            // 
            // chkCombine
            // 
            this.chkCombine.AutoSize = true;
            this.chkCombine.Location = new System.Drawing.Point(12, 152);
            this.chkCombine.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkCombine.Name = "chkCombine";
            this.chkCombine.Size = new System.Drawing.Size(95, 24);
            this.chkCombine.TabIndex = 61;
            this.chkCombine.Text = " Combine";
            this.chkCombine.CheckedChanged += new System.EventHandler(this.chkCombine_CheckedChanged);
            // 
            // toolStripEffects
            // 
            this.toolStripEffects.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripEffects.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStripEffects.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGrid,
            this.btnCollage});
            this.toolStripEffects.Location = new System.Drawing.Point(0, 0);
            this.toolStripEffects.Name = "toolStripEffects";
            this.toolStripEffects.Size = new System.Drawing.Size(368, 39);
            this.toolStripEffects.TabIndex = 196;
            this.toolStripEffects.Text = "Pop Art";
            // 
            // btnGrid
            // 
            this.btnGrid.Image = ((System.Drawing.Image)(resources.GetObject("btnGrid.Image")));
            this.btnGrid.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGrid.Name = "btnGrid";
            this.btnGrid.Size = new System.Drawing.Size(73, 36);
            this.btnGrid.Text = "Grid";
            this.btnGrid.Click += new System.EventHandler(this.btnGrid_Click);
            // 
            // btnCollage
            // 
            this.btnCollage.Image = ((System.Drawing.Image)(resources.GetObject("btnCollage.Image")));
            this.btnCollage.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.btnCollage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCollage.Name = "btnCollage";
            this.btnCollage.Size = new System.Drawing.Size(96, 36);
            this.btnCollage.Text = "Collage";
            this.btnCollage.Click += new System.EventHandler(this.btnCollage_Click);
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.panel2);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 793);
            this.panelButtons.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(847, 44);
            this.panelButtons.TabIndex = 137;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnExportAsSVG);
            this.panel2.Controls.Add(this.btnRefresh);
            this.panel2.Controls.Add(this.btnOKExportAsLayers);
            this.panel2.Controls.Add(this.btnCancel);
            this.panel2.Controls.Add(this.btnOK);
            this.panel2.Location = new System.Drawing.Point(40, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(736, 48);
            this.panel2.TabIndex = 70;
            // 
            // btnExportAsSVG
            // 
            this.btnExportAsSVG.Location = new System.Drawing.Point(316, 8);
            this.btnExportAsSVG.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnExportAsSVG.Name = "btnExportAsSVG";
            this.btnExportAsSVG.Size = new System.Drawing.Size(200, 28);
            this.btnExportAsSVG.TabIndex = 117;
            this.btnExportAsSVG.Text = "Export as SVG";
            this.btnExportAsSVG.Click += new System.EventHandler(this.btnExportAsSVG_Click);
            // 
            // btnOKExportAsLayers
            // 
            this.btnOKExportAsLayers.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btnOKExportAsLayers.Location = new System.Drawing.Point(112, 8);
            this.btnOKExportAsLayers.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnOKExportAsLayers.Name = "btnOKExportAsLayers";
            this.btnOKExportAsLayers.Size = new System.Drawing.Size(200, 28);
            this.btnOKExportAsLayers.TabIndex = 116;
            this.btnOKExportAsLayers.Text = "OK + Export as Layers";
            this.btnOKExportAsLayers.Click += new System.EventHandler(this.btnOKExportAsLayers_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(520, 8);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 71;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(8, 8);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 28);
            this.btnOK.TabIndex = 70;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // previewControl
            // 
            this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewControl.EventsOnly = false;
            this.previewControl.Filter = null;
            this.previewControl.Image = null;
            this.previewControl.Location = new System.Drawing.Point(0, 0);
            this.previewControl.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.previewControl.Name = "previewControl";
            this.previewControl.ShowToolbar = true;
            this.previewControl.Size = new System.Drawing.Size(847, 793);
            this.previewControl.TabIndex = 138;
            this.previewControl.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.previewControl_RefreshControls);
            this.previewControl.DefaultValues += new System.EventHandler(this.previewControl_DefaultValues);
            this.previewControl.RandomValues += new System.EventHandler(this.previewControl_RandomValues);
            this.previewControl.OpenFilter += new System.EventHandler(this.previewControl_OpenFilter);
            this.previewControl.SaveFilter += new System.EventHandler(this.previewControl_SaveFilter);
            this.previewControl.Help += new System.EventHandler(this.previewControl_Help);
            // 
            // VelnefenWarholForm
            // 
            this.ClientSize = new System.Drawing.Size(1215, 837);
            this.Controls.Add(this.previewControl);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "VelnefenWarholForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Velnefen Warhol";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Shown += new System.EventHandler(this.VelnefenWarholForm_Shown);
            this.Resize += new System.EventHandler(this.VelnefenWarholForm_Resize);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabControlWarhol.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picColor3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColor10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRotate)).EndInit();
            this.tabPageImages.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnOpenImage)).EndInit();
            this.tabPageVectorize.ResumeLayout(false);
            this.groupBoxPolygons.ResumeLayout(false);
            this.groupBoxPolygons.PerformLayout();
            this.tabPageCollage.ResumeLayout(false);
            this.panelCollageSliders.ResumeLayout(false);
            this.panelCollageSliders.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnRandomCollage)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnResetCombine)).EndInit();
            this.toolStripEffects.ResumeLayout(false);
            this.toolStripEffects.PerformLayout();
            this.panelButtons.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox picRotate;
        private System.Windows.Forms.PictureBox picColor3;
        private System.Windows.Forms.PictureBox picColor7;
        private System.Windows.Forms.PictureBox picColor4;
        private System.Windows.Forms.CheckBox chkColor10;
        private System.Windows.Forms.PictureBox picColor1;
        private System.Windows.Forms.CheckBox chkColor7;
        private System.Windows.Forms.PictureBox picColor8;
        private System.Windows.Forms.CheckBox chkColor8;
        private System.Windows.Forms.PictureBox picColor5;
        private System.Windows.Forms.CheckBox chkColor9;
        private System.Windows.Forms.PictureBox picColor2;
        private System.Windows.Forms.CheckBox chkColor5;
        private System.Windows.Forms.PictureBox picColor9;
        private System.Windows.Forms.CheckBox chkColor6;
        private System.Windows.Forms.PictureBox picColor6;
        private System.Windows.Forms.CheckBox chkColor4;
        private System.Windows.Forms.CheckBox chkColor2;
        private System.Windows.Forms.CheckBox chkAllColors;
        private System.Windows.Forms.CheckBox chkColor3;
        private System.Windows.Forms.PictureBox picColor10;
        private System.Windows.Forms.CheckBox chkColor1;
        private System.Windows.Forms.CheckBox chkNone;
        private System.Windows.Forms.Label lblPopArtLevels;
        private System.Windows.Forms.Label lblPopArtMode;
        private RenleZa.MyTrackbar trackLevels;
        private RenleZa.MyTrackbar trackTransparency;
        private RenleZa.MyTrackbar trackBlur;
        private RenleZa.MyTrackbar trackContrast;
        private RenleZa.MyTrackbar trackThreshold;
        private System.Windows.Forms.ComboBox cmbMode;
        private System.Windows.Forms.Label lblPopArtBlur;
        private System.Windows.Forms.Label lblPopArtContrast;
        private System.Windows.Forms.Label lblPopArtOpacity;
        private System.Windows.Forms.Label lblWidth;
        private System.Windows.Forms.Label lblHeight;
        private System.Windows.Forms.CheckBox chkCombine;
        private System.Windows.Forms.CheckBox chkMultiply;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private RenleZa.PreviewControl previewControl;
        private RenleZa.MyTrackbar trackSpacing;
        private System.Windows.Forms.Label lblPopArtThreshold;
        private System.Windows.Forms.CheckBox chkSignature;
        private RenleZa.Controls.ColorAndPicker colorAndPickerSignature;
        private System.Windows.Forms.Label lblSpacing;
        private System.Windows.Forms.TabControl tabControlWarhol;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.TabPage tabPageImages;
        private System.Windows.Forms.ComboBox listImageNames;
        private PopArtLibrary.WarholImagesControl warholImagesControl;
        private RenleZa.Controls.ButtonReload btnResetCombine;
        private RenleZa.Controls.ButtonFolder btnOpenImage;
        public System.Windows.Forms.CheckBox chkTransparent;
        private System.Windows.Forms.Button btnOKExportAsLayers;
        private System.Windows.Forms.TabPage tabPageVectorize;
        private RenleZa.MyTrackbar trackHeight;
        private RenleZa.MyTrackbar trackWidth;
        private System.Windows.Forms.GroupBox groupBoxPolygons;
        private System.Windows.Forms.Label lblSize;
        public System.Windows.Forms.CheckBox chkCurve;
        private RenleZa.MyTrackbar trackPolygonSize;
        public System.Windows.Forms.CheckBox chkVectorize;
        private System.Windows.Forms.Button btnExportAsSVG;
        private System.Windows.Forms.TabPage tabPageCollage;
        private System.Windows.Forms.ToolStrip toolStripEffects;
        private System.Windows.Forms.ToolStripButton btnGrid;
        private System.Windows.Forms.ToolStripButton btnCollage;
        private System.Windows.Forms.ListBox listTemplate;
        private System.Windows.Forms.Panel panelCollageSliders;
        private System.Windows.Forms.Label lblAspectRatioCollage;
        private System.Windows.Forms.ComboBox listAspectRatioCollage;
        private System.Windows.Forms.Panel panel3;
        private RenleZa.Controls.ButtonRandom btnRandomCollage;
        private System.Windows.Forms.Label lblPhotoCountCollage;
        private RenleZa.MyTrackbar trackPhotoCountCollage;
        private RenleZa.Controls.ColorAndPicker colorAndPickerBackground;
    }
}
