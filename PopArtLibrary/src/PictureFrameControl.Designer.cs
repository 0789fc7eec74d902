namespace PopArtLibrary
{
    partial class PictureFrameControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.cmbFrame = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // cmbFrame
            // 
            this.cmbFrame.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbFrame.IntegralHeight = false;
            this.cmbFrame.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFrame.ItemHeight = 120;
            this.cmbFrame.Location = new System.Drawing.Point(0, 0);
            this.cmbFrame.MaxDropDownItems = 6;
            this.cmbFrame.Name = "cmbFrame";
            this.cmbFrame.Size = new System.Drawing.Size(152, 126);
            this.cmbFrame.TabIndex = 86;
            this.cmbFrame.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbFrame_DrawItem);
            this.cmbFrame.SelectedIndexChanged += new System.EventHandler(this.cmbFrame_SelectedIndexChanged);
            // 
            // PictureFrameControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cmbFrame);
            this.Name = "PictureFrameControl";
            this.Size = new System.Drawing.Size(162, 137);
            this.Resize += new System.EventHandler(this.PictureFrameControl_Resize);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ComboBox cmbFrame;
    }
}
