/*
 * A crop dialog that collects a fill colour and an antialias flag. Call Init before each showing:
 * it passes the shared static variables to the colour picker and relabels the controls only when
 * the language has changed since the previous Init. Callers then read FillColor and Antialias once
 * the dialog closes with OK. FillColor does not read the picker directly; the Transparent checkbox
 * takes priority over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Summary description for CropForm.
	/// </summary>
	public class CropForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBoxFillColor;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.CheckBox chkAntiAlias;
		private System.Windows.Forms.CheckBox chkTransparent;
		private RenleZa.Controls.ColorAndPicker colorAndPicker;
		/// <summary>
		/// The value -1 makes the first Init apply the captions, as long as the current language
		/// index is not itself -1.
		/// </summary>
		private int language=-1;
		private System.ComponentModel.Container components;

		public void Init()
		{
			// The picker is initialised on every call, even when the captions below are skipped.
			colorAndPicker.Init(ToolTipForm.staticVariables);
			// Relabelling is skipped when the language is unchanged, so a form that is reused and
			// re-initialised keeps its captions without rewriting them.
			if(language!=ToolTipForm.staticVariables.language)
			{
				language=ToolTipForm.staticVariables.language;
				groupBoxFillColor.Text	=LP.Text(language, LanguageItem.groupBoxFillColor);
				chkTransparent.Text		=LP.Text(language, LanguageItem.chkTransparent);
				cancelButton.Text		=LP.Text(language, LanguageItem.cancelButton);
				helpButton.Text			=LP.Text(language, LanguageItem.helpButton);
				chkAntiAlias.Text		=LP.Text(language, LanguageItem.chkAntiAlias);

				Text					=LP.Name(language, EffectType.Crop);
			}
		}

		public Color FillColor
		{
			get
			{
				// A checked Transparent box overrides the picker and returns alpha 0 with black
				// channels. For example, setting FillColor to red with the box still checked (its
				// designer default) reads back as transparent, not red.
				if(chkTransparent.Checked)
				{
					return Color.FromArgb(0, 0, 0, 0);
				}
				else
				{
					return colorAndPicker.Color;
				}
			}
			set
			{
				// The setter only writes the picker and leaves the Transparent checkbox unchanged.
				colorAndPicker.Color=value;
			}
		}
		public bool Antialias
		{
			get
			{
				return chkAntiAlias.Checked;
			}
		}

		public CropForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			new SortTabIndex().Sort(this);
			Utility.GetIcon(ToolTipForm.staticVariables, this, EffectType.Crop);

			// This is the same white that the designer already assigns. A caller can replace it
			// through FillColor.
			colorAndPicker.Color=Color.FromArgb(255, 255, 255);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBoxFillColor = new System.Windows.Forms.GroupBox();
			this.colorAndPicker = new RenleZa.Controls.ColorAndPicker();
			this.chkTransparent = new System.Windows.Forms.CheckBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.chkAntiAlias = new System.Windows.Forms.CheckBox();
			this.groupBoxFillColor.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxFillColor
			// 
			this.groupBoxFillColor.Controls.Add(this.colorAndPicker);
			this.groupBoxFillColor.Controls.Add(this.chkTransparent);
			this.groupBoxFillColor.ForeColor = System.Drawing.SystemColors.ControlText;
			this.groupBoxFillColor.Location = new System.Drawing.Point(14, 18);
			this.groupBoxFillColor.Name = "groupBoxFillColor";
			this.groupBoxFillColor.Size = new System.Drawing.Size(354, 110);
			this.groupBoxFillColor.TabIndex = 5;
			this.groupBoxFillColor.TabStop = false;
			this.groupBoxFillColor.Text = "Fill color";
			// 
			// colorAndPicker
			// 
			this.colorAndPicker.Color = System.Drawing.Color.White;
			this.colorAndPicker.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.colorAndPicker.Location = new System.Drawing.Point(12, 32);
			this.colorAndPicker.Margin = new System.Windows.Forms.Padding(5);
			this.colorAndPicker.Name = "colorAndPicker";
			this.colorAndPicker.Size = new System.Drawing.Size(64, 32);
			this.colorAndPicker.TabIndex = 119;
			// 
			// chkTransparent
			// 
			this.chkTransparent.AutoSize = true;
			this.chkTransparent.Checked = true;
			this.chkTransparent.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkTransparent.Location = new System.Drawing.Point(12, 76);
			this.chkTransparent.Name = "chkTransparent";
			this.chkTransparent.Size = new System.Drawing.Size(108, 24);
			this.chkTransparent.TabIndex = 80;
			this.chkTransparent.Text = "Transparent";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(36, 212);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 6;
			this.okButton.Text = "OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cancelButton.Location = new System.Drawing.Point(140, 212);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.Text = "Cancel";
			// 
			// helpButton
			// 
			this.helpButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.helpButton.Location = new System.Drawing.Point(244, 212);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(100, 28);
			this.helpButton.TabIndex = 57;
			this.helpButton.Text = "Help";
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// chkAntiAlias
			// 
			this.chkAntiAlias.AutoSize = true;
			this.chkAntiAlias.Checked = true;
			this.chkAntiAlias.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAntiAlias.Location = new System.Drawing.Point(16, 148);
			this.chkAntiAlias.Name = "chkAntiAlias";
			this.chkAntiAlias.Size = new System.Drawing.Size(88, 24);
			this.chkAntiAlias.TabIndex = 63;
			this.chkAntiAlias.Text = "Antialias";
			// 
			// CropForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(382, 253);
			this.Controls.Add(this.chkAntiAlias);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupBoxFillColor);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CropForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Crop";
			this.groupBoxFillColor.ResumeLayout(false);
			this.groupBoxFillColor.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			FormMain.ShowHelp(EffectType.SwapColors);
		}
	}
}
