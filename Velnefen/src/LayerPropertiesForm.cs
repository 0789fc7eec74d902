/*
 * A dialog for editing one layer's name, visibility and opacity. The caller calls Init with the
 * layer's current values and shows the form, then reads LayerName, LayerVisible and LayerOpacity.
 * Init re-translates the captions only when the shared language has changed since the previous
 * call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// The name, opacity and visibility of one layer.
	/// </summary>
	public class LayerPropertiesForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private GroupBox groupProperties;
		private Label lblName;
		private TextBox txtName;
		private CheckBox chkVisible;
		private MyTrackbar trackOpacity;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.helpButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.groupProperties = new System.Windows.Forms.GroupBox();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.trackOpacity = new RenleZa.MyTrackbar();
			this.chkVisible = new System.Windows.Forms.CheckBox();
			this.groupProperties.SuspendLayout();
			this.SuspendLayout();
			// 
			// helpButton
			// 
			this.helpButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.helpButton.Location = new System.Drawing.Point(300, 160);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(100, 28);
			this.helpButton.TabIndex = 60;
			this.helpButton.Text = "Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cancelButton.Location = new System.Drawing.Point(192, 160);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 59;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.okButton.Location = new System.Drawing.Point(84, 160);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 58;
			this.okButton.Text = "OK";
			// 
			// groupProperties
			// 
			this.groupProperties.Controls.Add(this.lblName);
			this.groupProperties.Controls.Add(this.txtName);
			this.groupProperties.Controls.Add(this.chkVisible);
			this.groupProperties.Controls.Add(this.trackOpacity);
			this.groupProperties.Location = new System.Drawing.Point(12, 12);
			this.groupProperties.Name = "groupProperties";
			this.groupProperties.Size = new System.Drawing.Size(460, 132);
			this.groupProperties.TabIndex = 79;
			this.groupProperties.TabStop = false;
			this.groupProperties.Text = "Properties";
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(12, 32);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(100, 24);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(120, 28);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(322, 27);
			this.txtName.TabIndex = 1;
			// 
			// chkVisible
			// 
			this.chkVisible.AutoSize = true;
			this.chkVisible.Checked = true;
			this.chkVisible.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkVisible.Location = new System.Drawing.Point(12, 64);
			this.chkVisible.Name = "chkVisible";
			this.chkVisible.Size = new System.Drawing.Size(75, 24);
			this.chkVisible.TabIndex = 2;
			this.chkVisible.Text = "Visible";
			this.chkVisible.UseVisualStyleBackColor = true;
			// 
			// trackOpacity
			// 
			this.trackOpacity.BackColor = System.Drawing.SystemColors.Control;
			this.trackOpacity.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackOpacity.GradientColor1 = System.Drawing.Color.Black;
			this.trackOpacity.GradientColor2 = System.Drawing.Color.White;
			this.trackOpacity.Location = new System.Drawing.Point(12, 96);
			this.trackOpacity.Name = "trackOpacity";
			this.trackOpacity.Size = new System.Drawing.Size(430, 28);
			this.trackOpacity.TabIndex = 3;
			this.trackOpacity.Value = 100;
			// 
			// LayerPropertiesForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(482, 205);
			this.Controls.Add(this.groupProperties);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayerPropertiesForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Layer Properties";
			this.groupProperties.ResumeLayout(false);
			this.groupProperties.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The language the captions are shown in; -1 until the first Init, which then translates
		/// them whenever the shared language differs.
		/// </summary>
		int language = -1;
		public LayerPropertiesForm()
		{
			InitializeComponent();
			// This runs after InitializeComponent, so every control already exists when the sorter
			// goes over the form.
			SortTabIndex sorter = new SortTabIndex();
			sorter.Sort(this);
		}
		/// <summary>
		/// Shows the layer's present values.
		/// </summary>
		public void Init(string layerName, int opacity, bool visible)
		{
			// Captions are translated only when the language has changed, so reopening the dialog
			// in the same language skips this block.
			if (language != ToolTipForm.staticVariables.language)
			{
				language = ToolTipForm.staticVariables.language;

				this.helpButton.Text = LP.Text(language, LanguageItem.Help);
				this.cancelButton.Text = LP.Text(language, LanguageItem.Cancel);

				this.Text = LP.Name(language, EffectType.LayerProperties);

				this.groupProperties.Text = LP.Text(language, LanguageItem.Properties);
				this.lblName.Text = LP.Text(language, LanguageItem.Name);
				this.chkVisible.Text = LP.Text(language, LanguageItem.Visible);
				this.trackOpacity.Init(language, LanguageItem.Opacity);
			}
			// The layer values are set on every call, whether or not the captions were translated.
			this.txtName.Text = layerName;
			this.chkVisible.Checked = visible;
			this.trackOpacity.Value = opacity;
		}

		/// <summary>
		/// These getters read the controls directly, so they return the edited values even after
		/// Cancel; the caller must check DialogResult.
		/// </summary>
		public string LayerName
		{
			get { return this.txtName.Text; }
		}

		public bool LayerVisible
		{
			get { return this.chkVisible.Checked; }
		}

		public int LayerOpacity
		{
			get { return this.trackOpacity.Value; }
		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			FormMain.ShowHelp(EffectType.LayerProperties);
		}
	}
}
