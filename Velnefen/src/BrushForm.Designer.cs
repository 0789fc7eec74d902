namespace Velnefen
{
    partial class BrushForm
    {
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button btnColor;
        private RenleZa.Controls.ButtonPick btnPick;
        private RenleZa.Preview preview;
        private System.Windows.Forms.ComboBox cmbBrush;
        private RenleZa.Controls.ButtonFolder btnOpen;
        private System.Windows.Forms.CheckBox chkColor;
        private System.Windows.Forms.CheckBox chkImage;
        private System.Windows.Forms.CheckBox chkEffect;
        private System.Windows.Forms.Label lblOpen;
        private RenleZa.Controls.ColorPick colorPick;
        private Velnefen.Controls.EffectControl effectControl;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox chkTransparent;
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkTransparent = new System.Windows.Forms.CheckBox();
            this.effectControl = new Velnefen.Controls.EffectControl();
            this.lblOpen = new System.Windows.Forms.Label();
            this.chkEffect = new System.Windows.Forms.CheckBox();
            this.cmbBrush = new System.Windows.Forms.ComboBox();
            this.btnPick = new RenleZa.Controls.ButtonPick();
            this.btnColor = new System.Windows.Forms.Button();
            this.btnOpen = new RenleZa.Controls.ButtonFolder();
            this.chkColor = new System.Windows.Forms.CheckBox();
            this.chkImage = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.colorPick = new RenleZa.Controls.ColorPick();
            this.preview = new RenleZa.Preview();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOpen)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Location = new System.Drawing.Point(0, -4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(701, 189);
            this.panel1.TabIndex = 58;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkTransparent);
            this.groupBox1.Controls.Add(this.effectControl);
            this.groupBox1.Controls.Add(this.lblOpen);
            this.groupBox1.Controls.Add(this.chkEffect);
            this.groupBox1.Controls.Add(this.cmbBrush);
            this.groupBox1.Controls.Add(this.btnPick);
            this.groupBox1.Controls.Add(this.btnColor);
            this.groupBox1.Controls.Add(this.btnOpen);
            this.groupBox1.Controls.Add(this.chkColor);
            this.groupBox1.Controls.Add(this.chkImage);
            this.groupBox1.Location = new System.Drawing.Point(10, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(681, 131);
            this.groupBox1.TabIndex = 62;
            this.groupBox1.TabStop = false;
            // 
            // chkTransparent
            // 
            this.chkTransparent.AutoSize = true;
            this.chkTransparent.Location = new System.Drawing.Point(424, 28);
            this.chkTransparent.Name = "chkTransparent";
            this.chkTransparent.Size = new System.Drawing.Size(108, 24);
            this.chkTransparent.TabIndex = 151;
            this.chkTransparent.Text = "Transparent";
            this.chkTransparent.CheckedChanged += new System.EventHandler(this.chkTransparent_CheckedChanged);
            // 
            // effectControl
            // 
            this.effectControl.BackColor = System.Drawing.Color.Transparent;
            this.effectControl.Image = null;
            this.effectControl.Location = new System.Drawing.Point(276, 92);
            this.effectControl.Margin = new System.Windows.Forms.Padding(4);
            this.effectControl.Name = "effectControl";
            this.effectControl.Size = new System.Drawing.Size(396, 28);
            this.effectControl.TabIndex = 150;
            this.effectControl.FilterChanged += new System.EventHandler(this.effectControl_FilterChanged);
            this.effectControl.SetImage += new System.EventHandler(this.effectControl_SetImage);
            // 
            // lblOpen
            // 
            this.lblOpen.AutoSize = true;
            this.lblOpen.Location = new System.Drawing.Point(312, 64);
            this.lblOpen.Name = "lblOpen";
            this.lblOpen.Size = new System.Drawing.Size(45, 20);
            this.lblOpen.TabIndex = 88;
            this.lblOpen.Text = "Open";
            this.lblOpen.Click += new System.EventHandler(this.lblOpen_Click);
            // 
            // chkEffect
            // 
            this.chkEffect.AutoSize = true;
            this.chkEffect.Location = new System.Drawing.Point(156, 88);
            this.chkEffect.Name = "chkEffect";
            this.chkEffect.Size = new System.Drawing.Size(69, 24);
            this.chkEffect.TabIndex = 87;
            this.chkEffect.Text = "Effect";
            this.chkEffect.CheckedChanged += new System.EventHandler(this.chkEffect_CheckedChanged);
            // 
            // cmbBrush
            // 
            this.cmbBrush.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbBrush.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBrush.IntegralHeight = false;
            this.cmbBrush.ItemHeight = 84;
            this.cmbBrush.Location = new System.Drawing.Point(12, 24);
            this.cmbBrush.MaxDropDownItems = 6;
            this.cmbBrush.Name = "cmbBrush";
            this.cmbBrush.Size = new System.Drawing.Size(129, 90);
            this.cmbBrush.TabIndex = 85;
            this.cmbBrush.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbBrush_DrawItem);
            this.cmbBrush.SelectedIndexChanged += new System.EventHandler(this.cmbBrush_SelectedIndexChanged);
            // 
            // btnPick
            // 
            this.btnPick.Location = new System.Drawing.Point(312, 24);
            this.btnPick.Name = "btnPick";
            this.btnPick.Size = new System.Drawing.Size(28, 28);
            this.btnPick.TabIndex = 60;
            this.btnPick.Click += new System.EventHandler(this.btnPick_Click);
            // 
            // btnColor
            // 
            this.btnColor.BackColor = System.Drawing.Color.White;
            this.btnColor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnColor.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnColor.Location = new System.Drawing.Point(276, 24);
            this.btnColor.Name = "btnColor";
            this.btnColor.Size = new System.Drawing.Size(28, 28);
            this.btnColor.TabIndex = 59;
            this.btnColor.UseVisualStyleBackColor = true;
            this.btnColor.Click += new System.EventHandler(this.btnColor_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.Location = new System.Drawing.Point(276, 60);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(28, 28);
            this.btnOpen.TabIndex = 152;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // chkColor
            // 
            this.chkColor.AutoSize = true;
            this.chkColor.Location = new System.Drawing.Point(156, 24);
            this.chkColor.Name = "chkColor";
            this.chkColor.Size = new System.Drawing.Size(67, 24);
            this.chkColor.TabIndex = 62;
            this.chkColor.Text = "Color";
            this.chkColor.CheckedChanged += new System.EventHandler(this.chkColor_CheckedChanged);
            // 
            // chkImage
            // 
            this.chkImage.AutoSize = true;
            this.chkImage.Location = new System.Drawing.Point(156, 56);
            this.chkImage.Name = "chkImage";
            this.chkImage.Size = new System.Drawing.Size(73, 24);
            this.chkImage.TabIndex = 63;
            this.chkImage.Text = "Image";
            this.chkImage.CheckedChanged += new System.EventHandler(this.chkImage_CheckedChanged);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.okButton.Location = new System.Drawing.Point(252, 148);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(96, 30);
            this.okButton.TabIndex = 63;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cancelButton.Location = new System.Drawing.Point(352, 148);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(96, 30);
            this.cancelButton.TabIndex = 64;
            this.cancelButton.Text = "Cancel";
            // 
            // colorPick
            // 
            this.colorPick.BackColor = System.Drawing.SystemColors.Control;
            this.colorPick.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.colorPick.color = 0;
            this.colorPick.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.colorPick.Location = new System.Drawing.Point(108, 132);
            this.colorPick.Name = "colorPick";
            this.colorPick.Size = new System.Drawing.Size(292, 82);
            this.colorPick.TabIndex = 62;
            this.colorPick.Visible = false;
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
            this.preview.Size = new System.Drawing.Size(712, 362);
            this.preview.TabIndex = 61;
            this.preview.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.preview_RefreshControls);
            this.preview.Help += new System.EventHandler(this.preview_Help);
            this.preview.RandomValues += new System.EventHandler(this.preview_RandomValues);
            this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.panel1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 362);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(712, 185);
            this.panel2.TabIndex = 63;
            // 
            // BrushForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
            this.ClientSize = new System.Drawing.Size(712, 547);
            this.Controls.Add(this.colorPick);
            this.Controls.Add(this.preview);
            this.Controls.Add(this.panel2);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "BrushForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Brush Frame";
            this.Activated += new System.EventHandler(this.BrushForm_Activated);
            this.Load += new System.EventHandler(this.BrushForm_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BrushForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BrushForm_MouseMove);
            this.Resize += new System.EventHandler(this.BrushForm_Resize);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnPick)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnOpen)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
