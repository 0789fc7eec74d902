/*
 * Collects how a layer-frame command should be applied: all frames or only the selected one, all
 * layers or only the selected layer, and the visibility and opacity to set. Callers run Init with
 * the current layer name before showing the dialog, then read AllFrames, AllLayers, LayerVisible
 * and LayerOpacity. OK and Cancel close it through their DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PopArtLibrary;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Summary description for LayerFrameForm.
	/// </summary>
	public class LayerFrameForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.GroupBox groupLayers;
		private System.Windows.Forms.GroupBox groupFrames;
		public System.Windows.Forms.RadioButton radioAllLayers;
		public System.Windows.Forms.RadioButton radioSelectedLayer;
		private GroupBox groupProperties;
		private CheckBox chkVisible;
		public RadioButton radioSelectedFrame;
		public RadioButton radioAllFrames;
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
			this.groupLayers = new System.Windows.Forms.GroupBox();
			this.radioSelectedLayer = new System.Windows.Forms.RadioButton();
			this.radioAllLayers = new System.Windows.Forms.RadioButton();
			this.groupFrames = new System.Windows.Forms.GroupBox();
			this.radioSelectedFrame = new System.Windows.Forms.RadioButton();
			this.radioAllFrames = new System.Windows.Forms.RadioButton();
			this.groupProperties = new System.Windows.Forms.GroupBox();
			this.trackOpacity = new RenleZa.MyTrackbar();
			this.chkVisible = new System.Windows.Forms.CheckBox();
			this.groupLayers.SuspendLayout();
			this.groupFrames.SuspendLayout();
			this.groupProperties.SuspendLayout();
			this.SuspendLayout();
			// 
			// helpButton
			// 
			this.helpButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.helpButton.Location = new System.Drawing.Point(300, 368);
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
			this.cancelButton.Location = new System.Drawing.Point(192, 368);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 59;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.okButton.Location = new System.Drawing.Point(84, 368);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 58;
			this.okButton.Text = "OK";
			// 
			// groupLayers
			// 
			this.groupLayers.Controls.Add(this.radioSelectedLayer);
			this.groupLayers.Controls.Add(this.radioAllLayers);
			this.groupLayers.Location = new System.Drawing.Point(12, 120);
			this.groupLayers.Name = "groupLayers";
			this.groupLayers.Size = new System.Drawing.Size(460, 100);
			this.groupLayers.TabIndex = 78;
			this.groupLayers.TabStop = false;
			this.groupLayers.Text = "Layers";
			// 
			// radioSelectedLayer
			// 
			this.radioSelectedLayer.AutoSize = true;
			this.radioSelectedLayer.Checked = true;
			this.radioSelectedLayer.Location = new System.Drawing.Point(12, 60);
			this.radioSelectedLayer.Name = "radioSelectedLayer";
			this.radioSelectedLayer.Size = new System.Drawing.Size(126, 24);
			this.radioSelectedLayer.TabIndex = 77;
			this.radioSelectedLayer.TabStop = true;
			this.radioSelectedLayer.Text = "Selected Layer";
			this.radioSelectedLayer.UseVisualStyleBackColor = true;
			// 
			// radioAllLayers
			// 
			this.radioAllLayers.AutoSize = true;
			this.radioAllLayers.Location = new System.Drawing.Point(12, 28);
			this.radioAllLayers.Name = "radioAllLayers";
			this.radioAllLayers.Size = new System.Drawing.Size(93, 24);
			this.radioAllLayers.TabIndex = 76;
			this.radioAllLayers.Text = "All Layers";
			this.radioAllLayers.UseVisualStyleBackColor = true;
			// 
			// groupFrames
			// 
			this.groupFrames.Controls.Add(this.radioSelectedFrame);
			this.groupFrames.Controls.Add(this.radioAllFrames);
			this.groupFrames.Location = new System.Drawing.Point(12, 12);
			this.groupFrames.Name = "groupFrames";
			this.groupFrames.Size = new System.Drawing.Size(460, 100);
			this.groupFrames.TabIndex = 66;
			this.groupFrames.TabStop = false;
			this.groupFrames.Text = "Frames";
			// 
			// radioSelectedFrame
			// 
			this.radioSelectedFrame.AutoSize = true;
			this.radioSelectedFrame.Location = new System.Drawing.Point(12, 64);
			this.radioSelectedFrame.Name = "radioSelectedFrame";
			this.radioSelectedFrame.Size = new System.Drawing.Size(132, 24);
			this.radioSelectedFrame.TabIndex = 79;
			this.radioSelectedFrame.Text = "Selected Frame";
			this.radioSelectedFrame.UseVisualStyleBackColor = true;
			// 
			// radioAllFrames
			// 
			this.radioAllFrames.AutoSize = true;
			this.radioAllFrames.Checked = true;
			this.radioAllFrames.Location = new System.Drawing.Point(12, 32);
			this.radioAllFrames.Name = "radioAllFrames";
			this.radioAllFrames.Size = new System.Drawing.Size(99, 24);
			this.radioAllFrames.TabIndex = 78;
			this.radioAllFrames.TabStop = true;
			this.radioAllFrames.Text = "All Frames";
			this.radioAllFrames.UseVisualStyleBackColor = true;
			// 
			// groupProperties
			// 
			this.groupProperties.Controls.Add(this.trackOpacity);
			this.groupProperties.Controls.Add(this.chkVisible);
			this.groupProperties.Location = new System.Drawing.Point(12, 228);
			this.groupProperties.Name = "groupProperties";
			this.groupProperties.Size = new System.Drawing.Size(460, 100);
			this.groupProperties.TabIndex = 79;
			this.groupProperties.TabStop = false;
			this.groupProperties.Text = "Properties";
			// 
			// trackOpacity
			// 
			this.trackOpacity.BackColor = System.Drawing.SystemColors.Control;
			this.trackOpacity.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.trackOpacity.GradientColor1 = System.Drawing.Color.Black;
			this.trackOpacity.GradientColor2 = System.Drawing.Color.White;
			this.trackOpacity.Location = new System.Drawing.Point(12, 64);
			this.trackOpacity.Name = "trackOpacity";
			this.trackOpacity.Size = new System.Drawing.Size(430, 28);
			this.trackOpacity.TabIndex = 106;
			this.trackOpacity.Value = 100;
			// 
			// chkVisible
			// 
			this.chkVisible.AutoSize = true;
			this.chkVisible.Checked = true;
			this.chkVisible.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkVisible.Location = new System.Drawing.Point(12, 32);
			this.chkVisible.Name = "chkVisible";
			this.chkVisible.Size = new System.Drawing.Size(75, 24);
			this.chkVisible.TabIndex = 0;
			this.chkVisible.Text = "Visible";
			this.chkVisible.UseVisualStyleBackColor = true;
			// 
			// LayerFrameForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.ClientSize = new System.Drawing.Size(482, 413);
			this.Controls.Add(this.groupProperties);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.groupLayers);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupFrames);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayerFrameForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Layer-Frame Properties";
			this.Load += new System.EventHandler(this.LayerFrameForm_Load);
			this.groupLayers.ResumeLayout(false);
			this.groupLayers.PerformLayout();
			this.groupFrames.ResumeLayout(false);
			this.groupFrames.PerformLayout();
			this.groupProperties.ResumeLayout(false);
			this.groupProperties.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Holds the language the captions were last translated into; -1 makes the first Init
		/// translate them, unless the shared setting is itself -1.
		/// </summary>
		int language = -1;
		public LayerFrameForm()
		{
			InitializeComponent();
			SortTabIndex sorter = new SortTabIndex();
			sorter.Sort(this);
		}
		public void Init(string layerName)
		{
			// Captions are translated again only when the shared language setting has changed
			// since the last call.
			if (language != ToolTipForm.staticVariables.language)
			{
				language = ToolTipForm.staticVariables.language;

				this.helpButton.Text = LP.Text(language, LanguageItem.Help);
				this.cancelButton.Text = LP.Text(language, LanguageItem.Cancel);

				this.Text = LP.Name(language, EffectType.LayerFrameCommand);

				this.groupFrames.Text = LP.Text(language, LanguageItem.FramesByInstructions);
				this.radioAllFrames.Text = LP.Text(language, LanguageItem.AllFrames);
				this.radioSelectedFrame.Text = LP.Text(language, LanguageItem.SelectedFrame);

				this.groupLayers.Text = LP.Text(language, LanguageItem.Layers);
				this.radioAllLayers.Text = LP.Text(language, LanguageItem.AllLayers);
	
				this.groupProperties.Text = LP.Text(language, LanguageItem.Properties);			
				this.chkVisible.Text = LP.Text(language, LanguageItem.Visible);
				this.trackOpacity.Init(language, LanguageItem.Opacity);
			}
			// Set on every call, outside the language check, because the layer name can differ
			// each time.
			radioSelectedLayer.Text = LP.Text(language, LanguageItem.SelectedLayer) + " (" + layerName + ")";
			// Visibility and opacity go back to visible and 100 on each call, while the frame and
			// layer radio choices keep whatever was picked last time.
			this.chkVisible.Checked = true;
			this.trackOpacity.Value = 100;
		}

		/// <summary>
		/// False means only the selected frame, because the two radio buttons share one group box.
		/// </summary>
		public bool AllFrames
		{
			get { return this.radioAllFrames.Checked; }
		}
		public bool AllLayers
		{
			get { return this.radioAllLayers.Checked; }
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
			FormMain.ShowHelp(EffectType.LayerFrameCommand);
		}

		private void LayerFrameForm_Load(object sender, System.EventArgs e)
		{
		
		}
	}
}
