/*
 * A modal dialog offering two choices for converting to an animation. The single-frame button
 * closes it with DialogResult.Yes and the new-frame button closes it with DialogResult.OK, so the
 * caller tells the choices apart by the ShowDialog result. The constructor replaces the designer's
 * English captions with text looked up for the current language.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
	/// <summary>
	/// Summary description for ConvertToAnimationForm.
	/// </summary>
	public class ConvertToAnimationForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnNewFrame;
		private System.Windows.Forms.Label lblGIF;
		private System.Windows.Forms.Button btnSingleFrame;
		private System.Windows.Forms.Label lblWhatDoYouWant;

		public ConvertToAnimationForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			new SortTabIndex().Sort(this);

			// The language is read only once, here. If it changes after the form is built, this
			// instance keeps its old captions.
			int lang=ToolTipForm.staticVariables.language;

			// These assignments must follow InitializeComponent, because InitializeComponent sets
			// the English defaults that they overwrite.
			btnSingleFrame.Text		=LP.Text(lang, LanguageItem.mnuConvertToAnimationSingleFrame);
			btnNewFrame.Text		=LP.Text(lang, LanguageItem.mnuConvertToAnimationInNewFrame);
			lblGIF.Text				=LP.Text(lang, LanguageItem.lblGIF);
			lblWhatDoYouWant.Text	=LP.Text(lang, LanguageItem.lblWhatDoYouWant);
			Text					=LP.Name(lang, EffectType.ConvertToAnimation);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToAnimationForm));
			this.btnNewFrame = new System.Windows.Forms.Button();
			this.lblGIF = new System.Windows.Forms.Label();
			this.btnSingleFrame = new System.Windows.Forms.Button();
			this.lblWhatDoYouWant = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnNewFrame
			// 
			this.btnNewFrame.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnNewFrame.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnNewFrame.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnNewFrame.Location = new System.Drawing.Point(16, 284);
			this.btnNewFrame.Name = "btnNewFrame";
			this.btnNewFrame.Size = new System.Drawing.Size(404, 40);
			this.btnNewFrame.TabIndex = 1;
			this.btnNewFrame.Text = "Create a new frame for each layer";
			this.btnNewFrame.UseVisualStyleBackColor = true;
			// 
			// lblGIF
			// 
			this.lblGIF.Location = new System.Drawing.Point(16, 16);
			this.lblGIF.Name = "lblGIF";
			this.lblGIF.Size = new System.Drawing.Size(408, 124);
			this.lblGIF.TabIndex = 4;
			this.lblGIF.Text = resources.GetString("lblGIF.Text");
			// 
			// btnSingleFrame
			// 
			this.btnSingleFrame.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnSingleFrame.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnSingleFrame.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnSingleFrame.Location = new System.Drawing.Point(16, 224);
			this.btnSingleFrame.Name = "btnSingleFrame";
			this.btnSingleFrame.Size = new System.Drawing.Size(404, 40);
			this.btnSingleFrame.TabIndex = 0;
			this.btnSingleFrame.Text = "Create a single frame containing all layers";
			this.btnSingleFrame.UseVisualStyleBackColor = true;
			// 
			// lblWhatDoYouWant
			// 
			this.lblWhatDoYouWant.AutoSize = true;
			this.lblWhatDoYouWant.Location = new System.Drawing.Point(16, 160);
			this.lblWhatDoYouWant.Name = "lblWhatDoYouWant";
			this.lblWhatDoYouWant.Size = new System.Drawing.Size(177, 20);
			this.lblWhatDoYouWant.TabIndex = 5;
			this.lblWhatDoYouWant.Text = "What do you want to do?";
			// 
			// ConvertToAnimationForm
			// 
			this.ClientSize = new System.Drawing.Size(436, 344);
			this.Controls.Add(this.lblWhatDoYouWant);
			this.Controls.Add(this.btnSingleFrame);
			this.Controls.Add(this.lblGIF);
			this.Controls.Add(this.btnNewFrame);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConvertToAnimationForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Convert to Animation";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
