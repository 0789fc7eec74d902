namespace Velnefen
{
    partial class PalettesForm
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PalettesForm));
            this.btnOK = new System.Windows.Forms.Button();
            this.listPalettes = new System.Windows.Forms.ListBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.toolStripMain = new System.Windows.Forms.ToolStrip();
            this.btnNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnOpenAll = new System.Windows.Forms.ToolStripButton();
            this.btnSaveAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnOpenASE = new System.Windows.Forms.ToolStripButton();
            this.btnSaveASE = new System.Windows.Forms.ToolStripButton();
            this.sepUndoRedo = new System.Windows.Forms.ToolStripSeparator();
            this.btnReload = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnRandom = new System.Windows.Forms.ToolStripButton();
            this.btnHelp = new System.Windows.Forms.ToolStripButton();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblPaletteCount = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkMonochromatic = new System.Windows.Forms.CheckBox();
            this.trackColorCount = new RenleZa.MyTrackbar();
            this.lblPaletteName = new System.Windows.Forms.Label();
            this.txtPaletteName = new System.Windows.Forms.TextBox();
            this.dataGridColors = new System.Windows.Forms.DataGridView();
            this.ColumnColor = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnHex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnR = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnG = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colorPaletteLinear = new RenleZa.Controls.ColorPaletteLinear();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.lblRemove = new System.Windows.Forms.Label();
            this.lblMoveDown = new System.Windows.Forms.Label();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lblMoveUp = new System.Windows.Forms.Label();
            this.toolStripMain.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridColors)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.SystemColors.Control;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(624, 536);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 23);
            this.btnOK.TabIndex = 26;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            // 
            // listPalettes
            // 
            this.listPalettes.Dock = System.Windows.Forms.DockStyle.Left;
            this.listPalettes.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listPalettes.FormattingEnabled = true;
            this.listPalettes.IntegralHeight = false;
            this.listPalettes.ItemHeight = 22;
            this.listPalettes.Location = new System.Drawing.Point(0, 25);
            this.listPalettes.Name = "listPalettes";
            this.listPalettes.Size = new System.Drawing.Size(280, 543);
            this.listPalettes.TabIndex = 149;
            this.listPalettes.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listPalettes_DrawItem);
            this.listPalettes.SelectedIndexChanged += new System.EventHandler(this.listPalettes_SelectedIndexChanged);
            // 
            // toolStripMain
            // 
            this.toolStripMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnNew,
            this.toolStripSeparator1,
            this.btnOpenAll,
            this.btnSaveAll,
            this.toolStripSeparator2,
            this.btnOpenASE,
            this.btnSaveASE,
            this.sepUndoRedo,
            this.btnReload,
            this.toolStripSeparator3,
            this.btnRandom,
            this.btnHelp});
            this.toolStripMain.Location = new System.Drawing.Point(0, 0);
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.Size = new System.Drawing.Size(794, 25);
            this.toolStripMain.TabIndex = 165;
            this.toolStripMain.Text = "toolStrip1";
            // 
            // btnNew
            // 
            this.btnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNew.Image = ((System.Drawing.Image)(resources.GetObject("btnNew.Image")));
            this.btnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(23, 22);
            this.btnNew.ToolTipText = "New Color Palette";
            this.btnNew.Click += new System.EventHandler(this.btnNew_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnOpenAll
            // 
            this.btnOpenAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenAll.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenAll.Image")));
            this.btnOpenAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenAll.Name = "btnOpenAll";
            this.btnOpenAll.Size = new System.Drawing.Size(23, 22);
            this.btnOpenAll.ToolTipText = "Open Color Palettes";
            this.btnOpenAll.Click += new System.EventHandler(this.btnOpenAll_Click);
            // 
            // btnSaveAll
            // 
            this.btnSaveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveAll.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveAll.Image")));
            this.btnSaveAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveAll.Name = "btnSaveAll";
            this.btnSaveAll.Size = new System.Drawing.Size(23, 22);
            this.btnSaveAll.ToolTipText = "Save all Color Palettes";
            this.btnSaveAll.Click += new System.EventHandler(this.btnSaveAll_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnOpenASE
            // 
            this.btnOpenASE.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenASE.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenASE.Image")));
            this.btnOpenASE.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenASE.Name = "btnOpenASE";
            this.btnOpenASE.Size = new System.Drawing.Size(23, 22);
            this.btnOpenASE.ToolTipText = "Open Adobe Swatch Exchange (ASE) file";
            this.btnOpenASE.Click += new System.EventHandler(this.btnOpenASE_Click);
            // 
            // btnSaveASE
            // 
            this.btnSaveASE.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveASE.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveASE.Image")));
            this.btnSaveASE.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveASE.Name = "btnSaveASE";
            this.btnSaveASE.Size = new System.Drawing.Size(23, 22);
            this.btnSaveASE.ToolTipText = "Save as Adobe Swatch Exchange (ASE) file";
            this.btnSaveASE.Click += new System.EventHandler(this.btnSaveASE_Click);
            // 
            // sepUndoRedo
            // 
            this.sepUndoRedo.Name = "sepUndoRedo";
            this.sepUndoRedo.Size = new System.Drawing.Size(6, 25);
            // 
            // btnReload
            // 
            this.btnReload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReload.Image = ((System.Drawing.Image)(resources.GetObject("btnReload.Image")));
            this.btnReload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(23, 22);
            this.btnReload.ToolTipText = "Reload Color Palettes";
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // btnRandom
            // 
            this.btnRandom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRandom.Image = ((System.Drawing.Image)(resources.GetObject("btnRandom.Image")));
            this.btnRandom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRandom.Name = "btnRandom";
            this.btnRandom.Size = new System.Drawing.Size(23, 22);
            this.btnRandom.ToolTipText = "Random Color Palette";
            this.btnRandom.Click += new System.EventHandler(this.btnRandom_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnHelp.Image = ((System.Drawing.Image)(resources.GetObject("btnHelp.Image")));
            this.btnHelp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(23, 22);
            this.btnHelp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnHelp.ToolTipText = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(708, 536);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 23);
            this.btnCancel.TabIndex = 27;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblPaletteCount
            // 
            this.lblPaletteCount.AutoSize = true;
            this.lblPaletteCount.Location = new System.Drawing.Point(288, 540);
            this.lblPaletteCount.Name = "lblPaletteCount";
            this.lblPaletteCount.Size = new System.Drawing.Size(133, 13);
            this.lblPaletteCount.TabIndex = 166;
            this.lblPaletteCount.Tag = "jjj";
            this.lblPaletteCount.Text = "Total number of palettes: 0";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkMonochromatic);
            this.groupBox1.Controls.Add(this.trackColorCount);
            this.groupBox1.Controls.Add(this.lblPaletteName);
            this.groupBox1.Controls.Add(this.txtPaletteName);
            this.groupBox1.Location = new System.Drawing.Point(288, 324);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(500, 100);
            this.groupBox1.TabIndex = 168;
            this.groupBox1.TabStop = false;
            // 
            // chkMonochromatic
            // 
            this.chkMonochromatic.Location = new System.Drawing.Point(368, 72);
            this.chkMonochromatic.Name = "chkMonochromatic";
            this.chkMonochromatic.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkMonochromatic.Size = new System.Drawing.Size(123, 20);
            this.chkMonochromatic.TabIndex = 171;
            this.chkMonochromatic.Text = "Monochromatic";
            this.chkMonochromatic.UseVisualStyleBackColor = true;
            this.chkMonochromatic.CheckedChanged += new System.EventHandler(this.chkMonochromatic_CheckedChanged);
            // 
            // trackColorCount
            // 
            this.trackColorCount.GradientColor1 = System.Drawing.Color.Black;
            this.trackColorCount.GradientColor2 = System.Drawing.Color.White;
            this.trackColorCount.Location = new System.Drawing.Point(8, 68);
            this.trackColorCount.Minimum = 1;
            this.trackColorCount.Name = "trackColorCount";
            this.trackColorCount.Size = new System.Drawing.Size(352, 24);
            this.trackColorCount.TabIndex = 167;
            this.trackColorCount.ValueChanged += new System.EventHandler(this.trackColorCount_ValueChanged);
            this.trackColorCount.SliderMouseUp += new System.EventHandler(this.trackColorCount_SliderMouseUp);
            // 
            // lblPaletteName
            // 
            this.lblPaletteName.AutoSize = true;
            this.lblPaletteName.Location = new System.Drawing.Point(8, 20);
            this.lblPaletteName.Name = "lblPaletteName";
            this.lblPaletteName.Size = new System.Drawing.Size(69, 13);
            this.lblPaletteName.TabIndex = 170;
            this.lblPaletteName.Text = "Palette name";
            // 
            // txtPaletteName
            // 
            this.txtPaletteName.Location = new System.Drawing.Point(8, 40);
            this.txtPaletteName.Name = "txtPaletteName";
            this.txtPaletteName.Size = new System.Drawing.Size(484, 20);
            this.txtPaletteName.TabIndex = 169;
            this.txtPaletteName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
            // 
            // dataGridColors
            // 
            this.dataGridColors.AllowUserToAddRows = false;
            this.dataGridColors.AllowUserToDeleteRows = false;
            this.dataGridColors.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridColors.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridColors.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnColor,
            this.ColumnHex,
            this.ColumnR,
            this.ColumnG,
            this.ColumnB,
            this.ColumnName});
            this.dataGridColors.Location = new System.Drawing.Point(288, 140);
            this.dataGridColors.MultiSelect = false;
            this.dataGridColors.Name = "dataGridColors";
            this.dataGridColors.RowHeadersVisible = false;
            this.dataGridColors.Size = new System.Drawing.Size(500, 180);
            this.dataGridColors.TabIndex = 174;
            this.dataGridColors.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridColors_CellValueChanged);
            this.dataGridColors.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridColors_ColumnHeaderMouseClick);
            this.dataGridColors.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridColors_CellClick);
            // 
            // ColumnColor
            // 
            this.ColumnColor.HeaderText = "Color";
            this.ColumnColor.Name = "ColumnColor";
            this.ColumnColor.ReadOnly = true;
            this.ColumnColor.Width = 70;
            // 
            // ColumnHex
            // 
            this.ColumnHex.HeaderText = "Hex";
            this.ColumnHex.Name = "ColumnHex";
            this.ColumnHex.Width = 70;
            // 
            // ColumnR
            // 
            this.ColumnR.HeaderText = "R";
            this.ColumnR.Name = "ColumnR";
            this.ColumnR.Width = 35;
            // 
            // ColumnG
            // 
            this.ColumnG.HeaderText = "G";
            this.ColumnG.Name = "ColumnG";
            this.ColumnG.Width = 35;
            // 
            // ColumnB
            // 
            this.ColumnB.HeaderText = "B";
            this.ColumnB.Name = "ColumnB";
            this.ColumnB.Width = 35;
            // 
            // ColumnName
            // 
            this.ColumnName.HeaderText = "Name";
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.Width = 230;
            // 
            // colorPaletteLinear
            // 
            this.colorPaletteLinear.Location = new System.Drawing.Point(288, 32);
            this.colorPaletteLinear.Name = "colorPaletteLinear";
            this.colorPaletteLinear.Palette = null;
            this.colorPaletteLinear.Size = new System.Drawing.Size(500, 100);
            this.colorPaletteLinear.TabIndex = 171;
            this.colorPaletteLinear.Text = "colorPaletteLinear1";
            this.colorPaletteLinear.PaletteChanged += new System.EventHandler(this.colorPaletteLinear_PaletteChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnMoveUp);
            this.groupBox2.Controls.Add(this.lblRemove);
            this.groupBox2.Controls.Add(this.lblMoveDown);
            this.groupBox2.Controls.Add(this.btnMoveDown);
            this.groupBox2.Controls.Add(this.btnRemove);
            this.groupBox2.Controls.Add(this.lblMoveUp);
            this.groupBox2.Location = new System.Drawing.Point(288, 428);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(500, 100);
            this.groupBox2.TabIndex = 175;
            this.groupBox2.TabStop = false;
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveUp.Image")));
            this.btnMoveUp.Location = new System.Drawing.Point(8, 16);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(22, 22);
            this.btnMoveUp.TabIndex = 160;
            this.btnMoveUp.UseVisualStyleBackColor = false;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // lblRemove
            // 
            this.lblRemove.AutoSize = true;
            this.lblRemove.Location = new System.Drawing.Point(36, 76);
            this.lblRemove.Name = "lblRemove";
            this.lblRemove.Size = new System.Drawing.Size(82, 13);
            this.lblRemove.TabIndex = 165;
            this.lblRemove.Text = "Remove palette";
            // 
            // lblMoveDown
            // 
            this.lblMoveDown.AutoSize = true;
            this.lblMoveDown.Location = new System.Drawing.Point(36, 48);
            this.lblMoveDown.Name = "lblMoveDown";
            this.lblMoveDown.Size = new System.Drawing.Size(98, 13);
            this.lblMoveDown.TabIndex = 164;
            this.lblMoveDown.Text = "Move palette down";
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveDown.Image")));
            this.btnMoveDown.Location = new System.Drawing.Point(8, 44);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(22, 22);
            this.btnMoveDown.TabIndex = 161;
            this.btnMoveDown.UseVisualStyleBackColor = false;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRemove.Image = ((System.Drawing.Image)(resources.GetObject("btnRemove.Image")));
            this.btnRemove.Location = new System.Drawing.Point(8, 72);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(22, 22);
            this.btnRemove.TabIndex = 162;
            this.btnRemove.UseVisualStyleBackColor = false;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lblMoveUp
            // 
            this.lblMoveUp.AutoSize = true;
            this.lblMoveUp.Location = new System.Drawing.Point(36, 20);
            this.lblMoveUp.Name = "lblMoveUp";
            this.lblMoveUp.Size = new System.Drawing.Size(84, 13);
            this.lblMoveUp.TabIndex = 163;
            this.lblMoveUp.Text = "Move palette up";
            // 
            // PalettesForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(794, 568);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.dataGridColors);
            this.Controls.Add(this.colorPaletteLinear);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblPaletteCount);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.listPalettes);
            this.Controls.Add(this.toolStripMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PalettesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Color Palettes";
            this.toolStripMain.ResumeLayout(false);
            this.toolStripMain.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridColors)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ListBox listPalettes;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.ToolStrip toolStripMain;
        private System.Windows.Forms.ToolStripButton btnSaveAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnOpenASE;
        private System.Windows.Forms.ToolStripButton btnSaveASE;
        private System.Windows.Forms.ToolStripSeparator sepUndoRedo;
        private System.Windows.Forms.ToolStripButton btnReload;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton btnRandom;
        private System.Windows.Forms.ToolStripButton btnHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblPaletteCount;
        private System.Windows.Forms.ToolStripButton btnNew;
        private RenleZa.MyTrackbar trackColorCount;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtPaletteName;
        private System.Windows.Forms.Label lblPaletteName;
        private System.Windows.Forms.ToolStripButton btnOpenAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private RenleZa.Controls.ColorPaletteLinear colorPaletteLinear;
        private System.Windows.Forms.DataGridView dataGridColors;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnColor;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnHex;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnR;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnG;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnB;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.CheckBox chkMonochromatic;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.Label lblRemove;
        private System.Windows.Forms.Label lblMoveDown;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Label lblMoveUp;
    }
}
