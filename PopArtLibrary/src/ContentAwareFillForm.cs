/*
 * Hosts one run of a content-aware fill. The caller sets Filter and Image, then the Shown handler
 * shows the source and calls filter.Go with this form. The filter reports back through Maximum,
 * Update, DoEvents and Ready, which drive the progress bar, the percentage label, the preview and
 * the OK button. Cancel and closing both stop the filter. Restart either starts a new run or asks
 * the running one to restart. The result is read back through Image, and DisposeImage releases the
 * kept bitmaps.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using RenleZa;

namespace PopArtLibrary
{
	public class ContentAwareFillForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private RenleZa.PreviewControl previewControl;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnRestart;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label lblPercentage;
		private System.Windows.Forms.CheckBox chkFast;
		private StaticVariables staticVariables;
		private HelpDelegate helpDelegate;
		private ContentAwareFill filter;
		private System.Drawing.Bitmap srcImg;
		/// <summary>
		/// Latest bitmap passed to Update, returned by the Image getter.
		/// </summary>
		private System.Drawing.Bitmap dstImg;
		/// <summary>
		/// Bitmap shown by the previous Update; it is disposed when the next bitmap arrives.
		/// </summary>
		private System.Drawing.Bitmap oldImg;
		private int maximum;

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.chkFast = new System.Windows.Forms.CheckBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnRestart = new System.Windows.Forms.Button();
			this.lblPercentage = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.previewControl = new RenleZa.PreviewControl();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(88, 4);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 23);
			this.cancelButton.TabIndex = 10;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(4, 4);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 23);
			this.okButton.TabIndex = 9;
			this.okButton.Text = "OK";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.chkFast);
			this.panel1.Controls.Add(this.panel2);
			this.panel1.Controls.Add(this.lblPercentage);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 528);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(792, 38);
			this.panel1.TabIndex = 141;
			// 
			// chkFast
			// 
			this.chkFast.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.chkFast.AutoSize = true;
			this.chkFast.Location = new System.Drawing.Point(668, 12);
			this.chkFast.Name = "chkFast";
			this.chkFast.Size = new System.Drawing.Size(46, 17);
			this.chkFast.TabIndex = 13;
			this.chkFast.Text = "Fast";
			this.chkFast.UseVisualStyleBackColor = true;
			this.chkFast.CheckedChanged += new System.EventHandler(this.chkFast_CheckedChanged);
			// 
			// panel2
			// 
			this.panel2.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.panel2.Controls.Add(this.btnRestart);
			this.panel2.Controls.Add(this.cancelButton);
			this.panel2.Controls.Add(this.okButton);
			this.panel2.Location = new System.Drawing.Point(268, 4);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(256, 30);
			this.panel2.TabIndex = 11;
			// 
			// btnRestart
			// 
			this.btnRestart.Location = new System.Drawing.Point(172, 4);
			this.btnRestart.Name = "btnRestart";
			this.btnRestart.Size = new System.Drawing.Size(80, 23);
			this.btnRestart.TabIndex = 11;
			this.btnRestart.Text = "Restart";
			this.btnRestart.Click += new System.EventHandler(this.btnRestart_Click);
			// 
			// lblPercentage
			// 
			this.lblPercentage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPercentage.Location = new System.Drawing.Point(740, 12);
			this.lblPercentage.Name = "lblPercentage";
			this.lblPercentage.Size = new System.Drawing.Size(45, 13);
			this.lblPercentage.TabIndex = 12;
			this.lblPercentage.Text = "100%";
			this.lblPercentage.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.lblPercentage.Visible = false;
			// 
			// progressBar
			// 
			this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar.Location = new System.Drawing.Point(0, 508);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(792, 20);
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.progressBar.TabIndex = 12;
			this.progressBar.Visible = false;
			// 
			// previewControl
			// 
			this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.previewControl.EventsOnly = false;
			this.previewControl.Filter = null;
			this.previewControl.Location = new System.Drawing.Point(0, 0);
			this.previewControl.Name = "previewControl";
			this.previewControl.ShowToolbar = true;
			this.previewControl.Size = new System.Drawing.Size(792, 508);
			this.previewControl.TabIndex = 140;
			this.previewControl.Help += new System.EventHandler(this.previewControl_Help);
			this.previewControl.SizeModeChanged += new System.EventHandler(this.previewControl_SizeModeChanged);
			// 
			// ContentAwareFillForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.previewControl);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.panel1);
			this.Name = "ContentAwareFillForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Content Aware Fill";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ContentAwareFillForm_FormClosing);
			this.Shown += new System.EventHandler(this.ContentAwareFillForm_Shown);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Creation / Disposal
		/// <summary>
		/// Stays true until the filter sets Ready to false; btnRestart_Click uses it to choose
		/// between Go and Restart.
		/// </summary>
		private bool ready=true;
		public ContentAwareFillForm(StaticVariables staticVariables, HelpDelegate helpDelegate)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			SortTabIndex sortTabIndex=new SortTabIndex();
			sortTabIndex.Sort(this);
			Utility.GetIcon(staticVariables,this,EffectType.PopArt_ContentAwareFill);
			Utility.SetWindowSize(this,true);
			this.staticVariables=staticVariables;
			this.helpDelegate=helpDelegate;
			previewControl.InitHistory(false,false);
			previewControl.SizeMode=PictureBoxSizeMode.StretchImage;
		}

		/// <summary>
		/// Localizes the captions from staticVariables.language, so it needs the staticVariables
		/// stored by the constructor.
		/// </summary>
		public void Init()
		{
			int language=staticVariables.language;
			previewControl.Init(staticVariables);
			cancelButton.Text=LP.Text(language,LanguageItem.ButtonCancel);
			btnRestart.Text=LP.Text(language,LanguageItem.ButtonRestart);
			chkFast.Text=LP.Text(language,LanguageItem.CAF_Fast);
			this.Text=LP.Name(language,EffectType.PopArt_ContentAwareFill);
		}
		#endregion

		#region Property

		public ContentAwareFill Filter
		{
			get
			{
				return filter;
			}
			set
			{
				filter=value;
			}
		}

		public System.Drawing.Bitmap Image
		{
			get
			{
				return dstImg;
			}
			set
			{
				srcImg=value;
			}
		}

		public void DisposeImage()
		{
			Utility.DisposeImage(ref dstImg);
			Utility.DisposeImage(ref oldImg);
		}
		#endregion

		#region Functions

		private void ContentAwareFillForm_Shown(object sender, System.EventArgs e)
		{
			try
			{
				// With no source image or no filter, nothing runs and OK stays enabled.
				if(srcImg==null || filter==null) return;
				previewControl.FitPicture(srcImg,false,false,false);
				this.Refresh();
				okButton.Enabled=false;
				filter.Fast=chkFast.Checked;
				// Passes this form so the filter can call Maximum, Update, DoEvents and Ready; OK
				// is enabled again once Go returns or throws.
				filter.Go(srcImg,this);
			}
			catch(Exception err)
			{
				MyMsgBox.ErrorBoxDev(this,err);
			}
			okButton.Enabled=true;
		}

		/// <summary>
		/// Resets the bar to the range 0..value and keeps value as the divisor Update uses for the
		/// percentage.
		/// </summary>
		public int Maximum
		{
			set
			{
				try
				{
					maximum=value;
					progressBar.Minimum=0;
					progressBar.Maximum=value;
					progressBar.Value=0;
					progressBar.Visible=true;
					okButton.Enabled=false;
				}
				catch(Exception err)
				{
					MyMsgBox.ErrorBoxDev(this,err);
				}
			}
		}

		public void Update(System.Drawing.Bitmap bm,int count)
		{
			try
			{
				if(count>0)
				{
					// Integer percentage, truncated: count 250 with maximum 1000 shows 25%. If
					// maximum is 0, the division throws and the catch reports the error.
					int val=count*100/maximum;
					lblPercentage.Text=val.ToString()+"%";
					lblPercentage.Visible=true;
				}
			}
			catch(Exception err)
			{
				MyMsgBox.ErrorBoxDev(this,err);
			}
			try
			{
				// Counts above the bar's maximum leave the bar unchanged; -1 fills the bar
				// completely.
				if(count<=progressBar.Maximum)
				{
					if(count==-1)
						progressBar.Value=progressBar.Maximum;
					else
						progressBar.Value=count;
					progressBar.Refresh();
				}
			}
			catch(Exception err)
			{
				MyMsgBox.ErrorBoxDev(this,err);
			}
			try
			{
				if(bm!=null)
				{
					// Shows the new bitmap and disposes the one from the previous call. The new
					// bitmap is kept in oldImg so that the next call disposes it.
					dstImg=bm;
					previewControl.FitPicture(dstImg,false);
					if(previewControl.SizeMode==System.Windows.Forms.PictureBoxSizeMode.Normal)
					{
						// Only in Normal (unscaled) mode does the view scroll to the filter's
						// center; a negative coordinate means there is none.
						Point pos=filter.GetCenter();
						if(pos.X>=0 && pos.Y>=0)
							previewControl.MoveImage(pos.X,pos.Y);
					}
					Utility.DisposeImage(ref oldImg);
					oldImg=dstImg;
					// Lets the form handle clicks such as Cancel or Restart while the filter keeps
					// calling back.
					Application.DoEvents();
				}
			}
			catch(Exception err)
			{
				MyMsgBox.ErrorBoxDev(this,err);
			}
		}

		public void DoEvents()
		{
			try
			{
				Application.DoEvents();
			}
			catch(Exception err)
			{
				MyMsgBox.ErrorBoxDev(this,err);
			}
		}

		public bool Ready
		{
			set
			{
				try
				{
					ready=value;
					// Fills the bar before hiding or showing it, and enables OK only when ready.
					progressBar.Value=progressBar.Maximum;
					progressBar.Visible=!ready;
					lblPercentage.Visible=!ready;
					okButton.Enabled=ready;
				}
				catch(Exception err)
				{
					MyMsgBox.ErrorBoxDev(this,err);
				}
			}
		}
		#endregion

		#region Control Event
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Stops the filter before the dialog closes with Cancel.
				if(filter!=null) filter.Stop();
				this.DialogResult=DialogResult.Cancel;
				this.Close();
			}
			catch(Exception err)
			{
				MyMsgBox.ErrorBoxDev(this,err);
			}
		}

		private void btnRestart_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(filter!=null)
				{
					filter.Fast=chkFast.Checked;
					// When ready is true no run is pending, so a new run starts on srcImg;
					// otherwise the filter is asked to restart.
					if(ready)
						filter.Go(srcImg,this);
					else
						filter.Restart();
				}
			}
			catch(Exception err)
			{
				MyMsgBox.ErrorBoxDev(this,err);
			}
		}

		private void previewControl_Help(object sender, System.EventArgs e)
		{
			if(helpDelegate!=null) helpDelegate(EffectType.PopArt_ContentAwareFill);
		}
		#endregion

		/// <summary>
		/// Stops the filter on every kind of close, including OK and the title bar.
		/// </summary>
		private void ContentAwareFillForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if(filter!=null) filter.Stop();
		}

		private void chkFast_CheckedChanged(object sender, System.EventArgs e)
		{
			if(filter!=null) filter.Fast=chkFast.Checked;
		}

		/// <summary>
		/// When the view switches to Normal mode, it applies the same centering as Update.
		/// </summary>
		private void previewControl_SizeModeChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(previewControl.SizeMode==System.Windows.Forms.PictureBoxSizeMode.Normal)
				{
					Point pos=filter.GetCenter();
					if(pos.X>=0 && pos.Y>=0)
						previewControl.MoveImage(pos.X,pos.Y);
				}
			}
			catch(Exception err)
			{
				MyMsgBox.ErrorBoxDev(this,err);
			}
		}
	}
}
