/*
 * A dialog for choosing a frame duration from a list, with a checkbox for applying the choice to
 * all frames. The constructor fills the list through Util.InitDuration and keeps the returned
 * array, whose entries line up with the list items by index. The Duration property maps the
 * selected index back to that array. The list box and checkbox are public, so callers can read
 * them directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;
using GraphingLibrary;

namespace Velnefen
{
	/// <summary>
	/// Summary description for DurationForm.
	/// </summary>
	public class DurationForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// This array runs parallel to listDuration.Items: duration[i] is the value behind item i.
		/// </summary>
		int[] duration;
		public System.Windows.Forms.ListBox listDuration;
		private System.Windows.Forms.Label lblSeconds;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		public System.Windows.Forms.CheckBox chkAllFrames;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Unlike the crop dialog, this method rewrites every caption on each call, whatever the
		/// language.
		/// </summary>
		public void Init()
		{
			lblSeconds.Text=LP.Text(ToolTipForm.staticVariables.language, LanguageItem.lblseconds);
			chkAllFrames.Text=LP.Text(ToolTipForm.staticVariables.language, LanguageItem.chkAllFrames);
			cancelButton.Text=LP.Text(ToolTipForm.staticVariables.language, LanguageItem.cancelButton);

			Text=LP.Text(ToolTipForm.staticVariables.language, LanguageItem.formDuration);
		}

		public DurationForm(int d)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			new SortTabIndex().Sort(this);
			Init();

			// The list is emptied before it is filled, so item indices start at 0 and match the
			// returned array.
			listDuration.Items.Clear();
			duration=Util.InitDuration(listDuration, d, 99);
		}
		public int Duration
		{
			get
			{
				// This requires a selection. With SelectedIndex at -1, indexing the array throws.
				return duration[listDuration.SelectedIndex];
			}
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
			this.lblSeconds = new System.Windows.Forms.Label();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.chkAllFrames = new System.Windows.Forms.CheckBox();
			this.listDuration = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// lblSeconds
			// 
			this.lblSeconds.AutoSize = true;
			this.lblSeconds.Location = new System.Drawing.Point(120, 18);
			this.lblSeconds.Name = "lblSeconds";
			this.lblSeconds.Size = new System.Drawing.Size(64, 20);
			this.lblSeconds.TabIndex = 10;
			this.lblSeconds.Text = "Seconds";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cancelButton.Location = new System.Drawing.Point(232, 228);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 63;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.okButton.Location = new System.Drawing.Point(124, 228);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 62;
			this.okButton.Text = "OK";
			// 
			// chkAllFrames
			// 
			this.chkAllFrames.AutoSize = true;
			this.chkAllFrames.Location = new System.Drawing.Point(120, 51);
			this.chkAllFrames.Name = "chkAllFrames";
			this.chkAllFrames.Size = new System.Drawing.Size(157, 24);
			this.chkAllFrames.TabIndex = 64;
			this.chkAllFrames.Text = "Apply to all frames";
			this.chkAllFrames.UseVisualStyleBackColor = true;
			// 
			// listDuration
			// 
			this.listDuration.FormattingEnabled = true;
			this.listDuration.ItemHeight = 20;
			this.listDuration.Location = new System.Drawing.Point(10, 14);
			this.listDuration.Name = "listDuration";
			this.listDuration.Size = new System.Drawing.Size(96, 244);
			this.listDuration.TabIndex = 65;
			// 
			// DurationForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.ClientSize = new System.Drawing.Size(342, 270);
			this.Controls.Add(this.listDuration);
			this.Controls.Add(this.chkAllFrames);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.lblSeconds);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DurationForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Duration";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
