/*
 * A modal dialog gathers tween settings for a Document: frame count, duration, which frame to
 * tween with, which layers, and which properties. Init must run after construction and before the
 * dialog is shown, since it binds the document, fills the layer list and localizes captions. The
 * layer list shows the document's nodes in reverse order, with the background row last, so list
 * rows and node indices are converted in both directions. The public properties read the controls
 * and are meant to be queried after OK or Cancel closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using RenleZa;
using PopArtLibrary;
using FractalLibrary;
using GraphingLibrary;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Velnefen
{
	public class TweenForm : Form
	{
		/// <summary>
		/// Starts at -1 so the first Init rewrites the captions; later calls redo them only when
		/// the language setting has changed.
		/// </summary>
		private int language = -1;
		private LayerBackGround layerBackGround = new LayerBackGround(4);
		/// <summary>
		/// Set while Init fills the list so that the selection handler does not redraw for each
		/// item added.
		/// </summary>
		private bool updating;
		/// <summary>
		/// Rebuilt on every read of TweenLayer, so a caller holding this list sees it cleared and
		/// refilled by the next read.
		/// </summary>
		public List<int> tweenLayers = new List<int>();
		/// <summary>
		/// Maps each listDuration index to the value Duration returns.
		/// </summary>
		private int[] duration;

		private Document doc;

		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Label lblTweenWith;
		private System.Windows.Forms.ComboBox cmbTweenWith;
		private System.Windows.Forms.GroupBox groupLayers;
		private System.Windows.Forms.GroupBox groupFrames;
		private System.Windows.Forms.ComboBox cmbFrameCount;
		private System.Windows.Forms.Label lblFramesToAdd;
		private System.Windows.Forms.Label lblDuration;
		private System.Windows.Forms.Label lblSeconds;
		public System.Windows.Forms.ComboBox listDuration;
		public System.Windows.Forms.RadioButton radioAllLayers;
		public System.Windows.Forms.RadioButton radioSelectedLayers;
		private System.Windows.Forms.GroupBox groupParameters;
		private System.Windows.Forms.CheckBox chkOpacity;
		private System.Windows.Forms.CheckBox chkPosition;
		private System.Windows.Forms.CheckBox chkAngle;
		private System.Windows.Forms.PictureBox picLayer;
		private System.Windows.Forms.ImageList imageListLayers;
		private System.Windows.Forms.ListView listLayers;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private IContainer components;

		public TweenForm()
		{
			InitializeComponent();

			SortTabIndex sti = new SortTabIndex();
			sti.Sort(this);

			try
			{
				cmbFrameCount.Items.Clear();
				for (int i = 1; i < 101; i++)
				{
					cmbFrameCount.Items.Add(i.ToString());
				}
				// Items run "1" to "100", so index 9 selects 10 frames.
				cmbFrameCount.SelectedIndex = 9;

				duration = Util.InitDuration(listDuration, 100, 100);

				listLayers.Columns[0].Width = listLayers.ClientRectangle.Width - 24;
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		public void Init(Document doc)
		{
			this.doc = doc;

			updating = true;
			try
			{
				listLayers.Items.Clear();
				// Walking nodes backwards puts the top node in row 0, so row i holds node
				// nodeCount-1-i. Icons are 1 for raster, 2 for vector and 3 otherwise, and 0 is
				// used for the background row.
				for (int i = doc.lm.nodeCount - 1; i >= 0; i--)
				{
					LayerNode node = doc.lm.nodes[i];
					Layer lay = node.Layer;
					lay.ClearTweenPicture();
					ListViewItem item = new ListViewItem(node.Name, lay.IsRaster ? 1 : lay.IsVector ? 2 : 3);
					item.Selected = false;
					listLayers.Items.Add(item);
				}
				doc.lm.bgLayer.ClearTweenPicture();
				ListViewItem temp = new ListViewItem(doc.lm.bgNode.Name, 0);
				temp.Selected = false;
				listLayers.Items.Add(temp);

				// Converts the current node to its row. For example, nodeCount 3 and nodeIndex 0
				// give row 2, and nodeIndex -1 gives row 3, the background row, which is selected
				// but left unchecked.
				int j = doc.lm.nodeCount - 1 - doc.lm.nodeIndex;
				listLayers.Items[j].Selected = true;
				if (doc.lm.nodeIndex != -1)
				{
					listLayers.Items[j].Checked = true;
				}
				// Drawn directly because updating is still true and suppresses the selection
				// handler.
				DrawLayer(doc.lm.nodeIndex);
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, (ex));
			}

			try
			{
				if (this.language != ToolTipForm.staticVariables.language)
				{
					this.language = ToolTipForm.staticVariables.language;
					helpButton.Text = LP.Text(this.language, LanguageItem.Help);
					cancelButton.Text = LP.Text(this.language, LanguageItem.Cancel);
					this.Text = LP.Name(this.language, EffectType.Tween);

					groupFrames.Text = LP.Text(this.language, LanguageItem.Frames);
					lblFramesToAdd.Text = LP.Text(this.language, LanguageItem.FramesToAdd);
					lblDuration.Text = LP.Text(this.language, LanguageItem.Duration);
					lblSeconds.Text = LP.Text(this.language, LanguageItem.Seconds);

					lblTweenWith.Text = LP.Text(this.language, LanguageItem.TweenWith);
					groupLayers.Text = LP.Text(this.language, LanguageItem.Layers);
					radioAllLayers.Text = LP.Text(this.language, LanguageItem.AllLayers);
					radioSelectedLayers.Text = LP.Text(this.language, LanguageItem.SelectedLayers);

					groupParameters.Text = LP.Text(this.language, LanguageItem.Parameters);
					chkPosition.Text = LP.Text(this.language, LanguageItem.Position);
					chkAngle.Text = LP.Text(this.language, LanguageItem.Angle);
					chkOpacity.Text = LP.Text(this.language, LanguageItem.OpacityChange);
				}

				cmbTweenWith.Items.Clear();

				// Item 0 is the adjacent frame, which is the previous frame when the current frame
				// is the last one. Item 1 is the far end of the animation. A negative
				// AnimationIndex offers only the next frame.
				if (doc.fm.AnimationIndex == 0)
				{
					cmbTweenWith.Items.Add(LP.Text(this.language, LanguageItem.WithNextFrame));
					cmbTweenWith.Items.Add(LP.Text(this.language, LanguageItem.WithLastFrame));
				}
				else if (doc.fm.AnimationIndex > 0)
				{
					if (doc.fm.AnimationIndex == doc.fm.frames.Length - 1)
					{
						cmbTweenWith.Items.Add(LP.Text(this.language, LanguageItem.WithPreviousFrame));
					}
					else
					{
						cmbTweenWith.Items.Add(LP.Text(this.language, LanguageItem.WithNextFrame));
					}
					cmbTweenWith.Items.Add(LP.Text(this.language, LanguageItem.WithFirstFrame));
				}
				else
				{
					cmbTweenWith.Items.Add(LP.Text(this.language, LanguageItem.WithNextFrame));
				}
				cmbTweenWith.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, (ex));
			}

			updating = false;
		}

		public int FrameCount
		{
			// Turns the zero-based index into a count of 1 to 100.
			get { return cmbFrameCount.SelectedIndex + 1; }
		}

		public int Duration
		{
			get { return duration[listDuration.SelectedIndex]; }
		}

		public bool AllLayers
		{
			get { return radioAllLayers.Checked; }
		}

		public List<int> TweenLayer
		{
			get
			{
				tweenLayers.Clear();

				for (int i = 0; i < listLayers.Items.Count; i++)
				{
					if (listLayers.Items[i].Checked)
					{
						// Reverses the row mapping. For example, with nodeCount 3, row 0 gives
						// node 2 and the background row 3 gives -1.
						tweenLayers.Add(doc.lm.nodeCount - i - 1);
					}
				}

				return tweenLayers;
			}
		}

		public bool WithNext
		{
			get { return cmbTweenWith.SelectedIndex == 0; }
		}

		public bool TweenPosition
		{
			get { return chkPosition.Checked; }
		}

		public bool TweenAngle
		{
			get { return chkAngle.Checked; }
		}

		public bool TweenOpacity
		{
			get { return chkOpacity.Checked; }
		}

		private void helpButton_Click(object sender, EventArgs e)
		{
			FormMain.ShowHelp(EffectType.Tween);
		}

		private void listLayers_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips the redraw during Init, before a document is bound, or while nothing is
			// selected, since MultiSelect is off and at most one item is selected.
			if (doc == null || listLayers.SelectedItems.Count == 0 || updating)
			{
				return;
			}

			DrawLayer(doc.lm.nodeCount - listLayers.SelectedItems[0].Index - 1);
		}

		private void DrawLayer(int index)
		{
			if (doc == null)
			{
				return;
			}

			try
			{
				// The preview image is created once and reused. Each draw clears it to white
				// before drawing the thumbnail.
				if (picLayer.Image == null)
				{
					picLayer.Image = MyImage.NewImage(picLayer.ClientRectangle.Width, picLayer.ClientRectangle.Height, 180, 180);
				}
				Graphics graph = Graphics.FromImage(picLayer.Image);
				graph.Clear(Color.White);
				Util.DrawThumbnail(graph, doc.lm, layerBackGround, index, picLayer.ClientRectangle, true);
				// The Graphics is released before Refresh repaints the box with the new image.
				graph.Dispose();

				picLayer.Refresh();
			}
			catch (Exception ex)
			{
				MyMsgBox.ErrorBoxDev(this, ex);
			}
		}

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			// Disposing components also disposes the image list that was created with it.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// OK and Cancel close the dialog through their DialogResult values. The defaults are
		/// Selected Layers, with Position and Angle checked and Opacity unchecked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TweenForm));
			this.helpButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.groupLayers = new System.Windows.Forms.GroupBox();
			this.listLayers = new System.Windows.Forms.ListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.imageListLayers = new System.Windows.Forms.ImageList(this.components);
			this.picLayer = new System.Windows.Forms.PictureBox();
			this.radioSelectedLayers = new System.Windows.Forms.RadioButton();
			this.radioAllLayers = new System.Windows.Forms.RadioButton();
			this.lblTweenWith = new System.Windows.Forms.Label();
			this.cmbTweenWith = new System.Windows.Forms.ComboBox();
			this.groupFrames = new System.Windows.Forms.GroupBox();
			this.listDuration = new System.Windows.Forms.ComboBox();
			this.lblSeconds = new System.Windows.Forms.Label();
			this.lblDuration = new System.Windows.Forms.Label();
			this.lblFramesToAdd = new System.Windows.Forms.Label();
			this.cmbFrameCount = new System.Windows.Forms.ComboBox();
			this.groupParameters = new System.Windows.Forms.GroupBox();
			this.chkAngle = new System.Windows.Forms.CheckBox();
			this.chkPosition = new System.Windows.Forms.CheckBox();
			this.chkOpacity = new System.Windows.Forms.CheckBox();
			this.groupLayers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLayer)).BeginInit();
			this.groupFrames.SuspendLayout();
			this.groupParameters.SuspendLayout();
			this.SuspendLayout();
			// 
			// helpButton
			// 
			this.helpButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.helpButton.Location = new System.Drawing.Point(364, 516);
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
			this.cancelButton.Location = new System.Drawing.Point(260, 516);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(100, 28);
			this.cancelButton.TabIndex = 59;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.ForeColor = System.Drawing.SystemColors.ControlText;
			this.okButton.Location = new System.Drawing.Point(156, 516);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(100, 28);
			this.okButton.TabIndex = 58;
			this.okButton.Text = "OK";
			// 
			// groupLayers
			// 
			this.groupLayers.Controls.Add(this.listLayers);
			this.groupLayers.Controls.Add(this.picLayer);
			this.groupLayers.Controls.Add(this.radioSelectedLayers);
			this.groupLayers.Controls.Add(this.radioAllLayers);
			this.groupLayers.Location = new System.Drawing.Point(12, 156);
			this.groupLayers.Name = "groupLayers";
			this.groupLayers.Size = new System.Drawing.Size(592, 220);
			this.groupLayers.TabIndex = 78;
			this.groupLayers.TabStop = false;
			this.groupLayers.Text = "Layers";
			// 
			// listLayers
			// 
			this.listLayers.CheckBoxes = true;
			this.listLayers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName});
			this.listLayers.FullRowSelect = true;
			this.listLayers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listLayers.HideSelection = false;
			this.listLayers.Location = new System.Drawing.Point(12, 60);
			this.listLayers.MultiSelect = false;
			this.listLayers.Name = "listLayers";
			this.listLayers.ShowGroups = false;
			this.listLayers.Size = new System.Drawing.Size(408, 148);
			this.listLayers.SmallImageList = this.imageListLayers;
			this.listLayers.TabIndex = 5;
			this.listLayers.UseCompatibleStateImageBehavior = false;
			this.listLayers.View = System.Windows.Forms.View.Details;
			this.listLayers.SelectedIndexChanged += new System.EventHandler(this.listLayers_SelectedIndexChanged);
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Text = "Name";
			// 
			// imageListLayers
			// 
			this.imageListLayers.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLayers.ImageStream")));
			this.imageListLayers.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListLayers.Images.SetKeyName(0, "icons8-image-outline-24.png");
			this.imageListLayers.Images.SetKeyName(1, "icons8-data-grid-24.png");
			this.imageListLayers.Images.SetKeyName(2, "icons8-vector-squared-24.png");
			this.imageListLayers.Images.SetKeyName(3, "icons8-folder-24.png");
			// 
			// picLayer
			// 
			this.picLayer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.picLayer.Location = new System.Drawing.Point(432, 60);
			this.picLayer.Name = "picLayer";
			this.picLayer.Size = new System.Drawing.Size(148, 148);
			this.picLayer.TabIndex = 80;
			this.picLayer.TabStop = false;
			// 
			// radioSelectedLayers
			// 
			this.radioSelectedLayers.AutoSize = true;
			this.radioSelectedLayers.Checked = true;
			this.radioSelectedLayers.Location = new System.Drawing.Point(116, 28);
			this.radioSelectedLayers.Name = "radioSelectedLayers";
			this.radioSelectedLayers.Size = new System.Drawing.Size(132, 24);
			this.radioSelectedLayers.TabIndex = 4;
			this.radioSelectedLayers.TabStop = true;
			this.radioSelectedLayers.Text = "Selected Layers";
			this.radioSelectedLayers.UseVisualStyleBackColor = true;
			// 
			// radioAllLayers
			// 
			this.radioAllLayers.AutoSize = true;
			this.radioAllLayers.Location = new System.Drawing.Point(12, 28);
			this.radioAllLayers.Name = "radioAllLayers";
			this.radioAllLayers.Size = new System.Drawing.Size(93, 24);
			this.radioAllLayers.TabIndex = 3;
			this.radioAllLayers.Text = "All Layers";
			this.radioAllLayers.UseVisualStyleBackColor = true;
			// 
			// lblTweenWith
			// 
			this.lblTweenWith.AutoSize = true;
			this.lblTweenWith.Location = new System.Drawing.Point(12, 16);
			this.lblTweenWith.Name = "lblTweenWith";
			this.lblTweenWith.Size = new System.Drawing.Size(83, 20);
			this.lblTweenWith.TabIndex = 63;
			this.lblTweenWith.Text = "Tween with";
			// 
			// cmbTweenWith
			// 
			this.cmbTweenWith.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTweenWith.Location = new System.Drawing.Point(184, 12);
			this.cmbTweenWith.Name = "cmbTweenWith";
			this.cmbTweenWith.Size = new System.Drawing.Size(206, 28);
			this.cmbTweenWith.TabIndex = 0;
			// 
			// groupFrames
			// 
			this.groupFrames.Controls.Add(this.listDuration);
			this.groupFrames.Controls.Add(this.lblSeconds);
			this.groupFrames.Controls.Add(this.lblDuration);
			this.groupFrames.Controls.Add(this.lblFramesToAdd);
			this.groupFrames.Controls.Add(this.cmbFrameCount);
			this.groupFrames.Location = new System.Drawing.Point(12, 48);
			this.groupFrames.Name = "groupFrames";
			this.groupFrames.Size = new System.Drawing.Size(592, 100);
			this.groupFrames.TabIndex = 66;
			this.groupFrames.TabStop = false;
			this.groupFrames.Text = "Frames";
			// 
			// listDuration
			// 
			this.listDuration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.listDuration.Location = new System.Drawing.Point(312, 60);
			this.listDuration.Name = "listDuration";
			this.listDuration.Size = new System.Drawing.Size(67, 28);
			this.listDuration.TabIndex = 2;
			// 
			// lblSeconds
			// 
			this.lblSeconds.AutoSize = true;
			this.lblSeconds.Location = new System.Drawing.Point(388, 64);
			this.lblSeconds.Name = "lblSeconds";
			this.lblSeconds.Size = new System.Drawing.Size(64, 20);
			this.lblSeconds.TabIndex = 74;
			this.lblSeconds.Text = "Seconds";
			// 
			// lblDuration
			// 
			this.lblDuration.AutoSize = true;
			this.lblDuration.Location = new System.Drawing.Point(12, 64);
			this.lblDuration.Name = "lblDuration";
			this.lblDuration.Size = new System.Drawing.Size(67, 20);
			this.lblDuration.TabIndex = 73;
			this.lblDuration.Text = "Duration";
			// 
			// lblFramesToAdd
			// 
			this.lblFramesToAdd.AutoSize = true;
			this.lblFramesToAdd.Location = new System.Drawing.Point(12, 28);
			this.lblFramesToAdd.Name = "lblFramesToAdd";
			this.lblFramesToAdd.Size = new System.Drawing.Size(106, 20);
			this.lblFramesToAdd.TabIndex = 72;
			this.lblFramesToAdd.Text = "Frames to Add";
			// 
			// cmbFrameCount
			// 
			this.cmbFrameCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFrameCount.Location = new System.Drawing.Point(312, 24);
			this.cmbFrameCount.Name = "cmbFrameCount";
			this.cmbFrameCount.Size = new System.Drawing.Size(67, 28);
			this.cmbFrameCount.TabIndex = 1;
			// 
			// groupParameters
			// 
			this.groupParameters.Controls.Add(this.chkAngle);
			this.groupParameters.Controls.Add(this.chkPosition);
			this.groupParameters.Controls.Add(this.chkOpacity);
			this.groupParameters.Location = new System.Drawing.Point(12, 384);
			this.groupParameters.Name = "groupParameters";
			this.groupParameters.Size = new System.Drawing.Size(592, 120);
			this.groupParameters.TabIndex = 79;
			this.groupParameters.TabStop = false;
			this.groupParameters.Text = "Parameters";
			// 
			// chkAngle
			// 
			this.chkAngle.AutoSize = true;
			this.chkAngle.Checked = true;
			this.chkAngle.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAngle.Location = new System.Drawing.Point(12, 60);
			this.chkAngle.Name = "chkAngle";
			this.chkAngle.Size = new System.Drawing.Size(175, 24);
			this.chkAngle.TabIndex = 7;
			this.chkAngle.Text = "Angle  (Vector Layers)";
			this.chkAngle.UseVisualStyleBackColor = true;
			// 
			// chkPosition
			// 
			this.chkPosition.AutoSize = true;
			this.chkPosition.Checked = true;
			this.chkPosition.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkPosition.Location = new System.Drawing.Point(12, 32);
			this.chkPosition.Name = "chkPosition";
			this.chkPosition.Size = new System.Drawing.Size(188, 24);
			this.chkPosition.TabIndex = 6;
			this.chkPosition.Text = "Position  (Vector Layers)";
			this.chkPosition.UseVisualStyleBackColor = true;
			// 
			// chkOpacity
			// 
			this.chkOpacity.AutoSize = true;
			this.chkOpacity.Location = new System.Drawing.Point(12, 88);
			this.chkOpacity.Name = "chkOpacity";
			this.chkOpacity.Size = new System.Drawing.Size(82, 24);
			this.chkOpacity.TabIndex = 8;
			this.chkOpacity.Text = "Opacity";
			this.chkOpacity.UseVisualStyleBackColor = true;
			// 
			// TweenForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
			this.ClientSize = new System.Drawing.Size(614, 552);
			this.Controls.Add(this.groupParameters);
			this.Controls.Add(this.lblTweenWith);
			this.Controls.Add(this.cmbTweenWith);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.groupLayers);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.groupFrames);
			this.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TweenForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Tween";
			this.groupLayers.ResumeLayout(false);
			this.groupLayers.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picLayer)).EndInit();
			this.groupFrames.ResumeLayout(false);
			this.groupFrames.PerformLayout();
			this.groupParameters.ResumeLayout(false);
			this.groupParameters.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
