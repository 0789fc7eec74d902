/*
 * Shows one layer row in a layer list. LayerControl holds the thumbnail, name, visibility box and
 * opacity slider for a single node, and LayerPicture paints that node's thumbnail. Init binds a
 * row to a container and an index: -1 means the background node, and any other value is a position
 * in the layer manager's expanded node list. Before document methods are called, that position is
 * mapped through expandedIndices. InitControl and UpdateControl copy node state into the child
 * controls while the updating flag is set, and mouse presses on the row and most of its children
 * go through DoMouseDown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;
using System.Drawing.Drawing2D;

namespace Velnefen {
	public class LayerControl : UserControl {
		private LayerContainer layerContainer;
		/// <summary>
		/// True while InitControl or UpdateControl sets the checkbox and slider from the node; the
		/// change handlers test it, so those programmatic sets don't write back into the document.
		/// </summary>
		private bool updating;
		private CheckBox chkVisible;
		public LayerPicture layerPicture;
		private PictureBox picPlus;
		private PictureBox picMin;
		private PictureBox picVector;
		private PictureBox picRaster;
		private RenleZa.MyTrackbar trackOpacity;
		private PictureBox picBackground;
		private Panel panelLayer;
		private Label lblName;
		private Panel panelLayerPicture;
		private Panel panelBorder1;
		private PictureBox picDelete;
		private System.ComponentModel.Container components;

		public LayerControl(): this(48) {
		}

		/// <summary>
		/// -1 selects the background node; other values index lm.expandedNodes. Set by Init.
		/// </summary>
		int index = -1;
		Color _groupColor = SystemColors.Control;
		/// <summary>
		/// h overrides the designer's 40x40 thumbnail with an h-by-h square; the parameterless
		/// constructor passes 48.
		/// </summary>
		public LayerControl(int h) {
			InitializeComponent();
			RenleZa.SortTabIndex sti = new SortTabIndex();
			sti.Sort(this);

			layerPicture.Size = new Size(h, h);
		}
		/// <summary>
		/// Selection takes priority over group colouring. The panel and the slider background get
		/// the same colour so the slider matches the row.
		/// </summary>
		private void SetBackColor(bool selected, bool isGroup) {
			trackOpacity.IsSelected = selected;

			if (selected) {
				panelLayerPicture.BackColor = trackOpacity.BackGroundColor = SystemColors.MenuHighlight;
			} else if (isGroup) {
				panelLayerPicture.BackColor = trackOpacity.BackGroundColor = SystemColors.ControlDark;
			} else {
				panelLayerPicture.BackColor = trackOpacity.BackGroundColor = SystemColors.Control;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerControl));
			this.chkVisible = new System.Windows.Forms.CheckBox();
			this.picPlus = new System.Windows.Forms.PictureBox();
			this.picMin = new System.Windows.Forms.PictureBox();
			this.picVector = new System.Windows.Forms.PictureBox();
			this.picRaster = new System.Windows.Forms.PictureBox();
			this.picBackground = new System.Windows.Forms.PictureBox();
			this.panelLayer = new System.Windows.Forms.Panel();
			this.picDelete = new System.Windows.Forms.PictureBox();
			this.lblName = new System.Windows.Forms.Label();
			this.trackOpacity = new RenleZa.MyTrackbar();
			this.panelLayerPicture = new System.Windows.Forms.Panel();
			this.layerPicture = new Velnefen.LayerPicture();
			this.panelBorder1 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.picPlus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picMin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picVector)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picRaster)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picBackground)).BeginInit();
			this.panelLayer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picDelete)).BeginInit();
			this.panelLayerPicture.SuspendLayout();
			this.panelBorder1.SuspendLayout();
			this.SuspendLayout();
			//
			//chkVisible
			//
			this.chkVisible.Checked = true;
			this.chkVisible.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkVisible.Location = new System.Drawing.Point(0, 29);
			this.chkVisible.Name = "chkVisible";
			this.chkVisible.Size = new System.Drawing.Size(16, 16);
			this.chkVisible.TabIndex = 36;
			this.chkVisible.CheckedChanged += new System.EventHandler(this.chkVisible_CheckedChanged);
			//
			//picPlus
			//
			this.picPlus.Cursor = System.Windows.Forms.Cursors.Default;
			this.picPlus.Image = ((System.Drawing.Image)(resources.GetObject("picPlus.Image")));
			this.picPlus.Location = new System.Drawing.Point(0, 0);
			this.picPlus.Name = "picPlus";
			this.picPlus.Size = new System.Drawing.Size(28, 28);
			this.picPlus.TabIndex = 39;
			this.picPlus.TabStop = false;
			this.picPlus.Click += new System.EventHandler(this.picPlus_Click);
			//
			//picMin
			//
			this.picMin.Image = ((System.Drawing.Image)(resources.GetObject("picMin.Image")));
			this.picMin.Location = new System.Drawing.Point(0, 0);
			this.picMin.Name = "picMin";
			this.picMin.Size = new System.Drawing.Size(28, 28);
			this.picMin.TabIndex = 40;
			this.picMin.TabStop = false;
			this.picMin.Click += new System.EventHandler(this.picMin_Click);
			//
			//picVector
			//
			this.picVector.Image = ((System.Drawing.Image)(resources.GetObject("picVector.Image")));
			this.picVector.Location = new System.Drawing.Point(0, 0);
			this.picVector.Name = "picVector";
			this.picVector.Size = new System.Drawing.Size(28, 28);
			this.picVector.TabIndex = 41;
			this.picVector.TabStop = false;
			this.picVector.Click += new System.EventHandler(this.picVector_Click);
			//
			//picRaster
			//
			this.picRaster.Image = ((System.Drawing.Image)(resources.GetObject("picRaster.Image")));
			this.picRaster.Location = new System.Drawing.Point(0, 0);
			this.picRaster.Name = "picRaster";
			this.picRaster.Size = new System.Drawing.Size(28, 28);
			this.picRaster.TabIndex = 42;
			this.picRaster.TabStop = false;
			this.picRaster.Click += new System.EventHandler(this.picRaster_Click);
			//
			//picBackground
			//
			this.picBackground.Image = ((System.Drawing.Image)(resources.GetObject("picBackground.Image")));
			this.picBackground.Location = new System.Drawing.Point(0, 0);
			this.picBackground.Name = "picBackground";
			this.picBackground.Size = new System.Drawing.Size(28, 28);
			this.picBackground.TabIndex = 106;
			this.picBackground.TabStop = false;
			//
			//panelLayer
			//
			this.panelLayer.Controls.Add(this.picDelete);
			this.panelLayer.Controls.Add(this.lblName);
			this.panelLayer.Controls.Add(this.picPlus);
			this.panelLayer.Controls.Add(this.picMin);
			this.panelLayer.Controls.Add(this.picBackground);
			this.panelLayer.Controls.Add(this.chkVisible);
			this.panelLayer.Controls.Add(this.picRaster);
			this.panelLayer.Controls.Add(this.picVector);
			this.panelLayer.Controls.Add(this.trackOpacity);
			this.panelLayer.Location = new System.Drawing.Point(55, 3);
			this.panelLayer.Name = "panelLayer";
			this.panelLayer.Size = new System.Drawing.Size(277, 60);
			this.panelLayer.TabIndex = 107;
			this.panelLayer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
			//
			//picDelete
			//
			this.picDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.picDelete.Cursor = System.Windows.Forms.Cursors.Default;
			this.picDelete.Image = ((System.Drawing.Image)(resources.GetObject("picDelete.Image")));
			this.picDelete.Location = new System.Drawing.Point(258, 0);
			this.picDelete.Name = "picDelete";
			this.picDelete.Size = new System.Drawing.Size(16, 16);
			this.picDelete.TabIndex = 108;
			this.picDelete.TabStop = false;
			this.picDelete.Click += new System.EventHandler(this.picDelete_Click);
			//
			//lblName
			//
			this.lblName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblName.Location = new System.Drawing.Point(24, 0);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(136, 24);
			this.lblName.TabIndex = 107;
			this.lblName.Text = "Layer name";
			this.lblName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblName_MouseDown);
			//
			//trackOpacity
			//
			this.trackOpacity.BackColor = System.Drawing.Color.Transparent;
			this.trackOpacity.GradientColor1 = System.Drawing.Color.Black;
			this.trackOpacity.GradientColor2 = System.Drawing.Color.White;
			this.trackOpacity.Location = new System.Drawing.Point(28, 28);
			this.trackOpacity.Name = "trackOpacity";
			this.trackOpacity.Size = new System.Drawing.Size(140, 30);
			this.trackOpacity.TabIndex = 105;
			this.trackOpacity.ValueChanged += new System.EventHandler(this.trackOpacity_ValueChanged);
			this.trackOpacity.SliderMouseUp += new System.EventHandler(this.trackOpacity_SliderMouseUp);
			//
			//panelLayerPicture
			//
			this.panelLayerPicture.Controls.Add(this.layerPicture);
			this.panelLayerPicture.Controls.Add(this.panelLayer);
			this.panelLayerPicture.Location = new System.Drawing.Point(4, 4);
			this.panelLayerPicture.Name = "panelLayerPicture";
			this.panelLayerPicture.Size = new System.Drawing.Size(347, 71);
			this.panelLayerPicture.TabIndex = 108;
			this.panelLayerPicture.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelBorder2_MouseDown);
			//
			//layerPicture
			//
			this.layerPicture.Cursor = System.Windows.Forms.Cursors.Default;
			this.layerPicture.Enabled = false;
			this.layerPicture.Index = -1;
			this.layerPicture.Location = new System.Drawing.Point(7, 3);
			this.layerPicture.Name = "layerPicture";
			this.layerPicture.Size = new System.Drawing.Size(40, 40);
			this.layerPicture.TabIndex = 35;
			this.layerPicture.MouseDown += new System.Windows.Forms.MouseEventHandler(this.layerPicture_MouseDown);
			//
			//panelBorder1
			//
			this.panelBorder1.Controls.Add(this.panelLayerPicture);
			this.panelBorder1.Location = new System.Drawing.Point(0, 0);
			this.panelBorder1.Name = "panelBorder1";
			this.panelBorder1.Size = new System.Drawing.Size(364, 90);
			this.panelBorder1.TabIndex = 109;
			this.panelBorder1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelBorder1_MouseDown);
			//
			//LayerControl
			//
			this.Controls.Add(this.panelBorder1);
			this.Name = "LayerControl";
			this.Size = new System.Drawing.Size(419, 120);
			this.SizeChanged += new System.EventHandler(this.LayerControl_SizeChanged);
			this.DoubleClick += new System.EventHandler(this.LayerControl_DoubleClick);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LayerControl_MouseDown);
			((System.ComponentModel.ISupportInitialize)(this.picPlus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picMin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picVector)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picRaster)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picBackground)).EndInit();
			this.panelLayer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picDelete)).EndInit();
			this.panelLayerPicture.ResumeLayout(false);
			this.panelBorder1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Until this runs, lm is null and every handler that tests lm does nothing. The delete
		/// icon is hidden for the background row (index -1).
		/// </summary>
		public void Init(LayerContainer layerContainer, int index) {
			this.index = index;

			this.layerContainer = layerContainer;
			layerPicture.LayerControl = this;
			layerPicture.Index = index;
			picDelete.Visible = index != -1;
			InitControl();
		}
		/// <summary>
		/// Null until both the container and its document exist; callers test for null before use.
		/// </summary>
		public LayerManager lm {
			get {
				if (layerContainer != null && layerContainer.Document != null) return layerContainer.Document.lm;
				return null;
			}
		}

		/// <summary>
		/// Returns null when index is at or past expandedNodeCount, so a row whose index no longer
		/// fits the list shows nothing.
		/// </summary>
		LayerNode node {
			get {
				if (lm == null) return null;
				if (index == -1) {
					return lm.bgNode;
				} else if (index < lm.expandedNodeCount) {
					return lm.expandedNodes[index];
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// Row position -1 is passed through as the background; any other position is converted by
		/// expandedIndices into the document's layer index.
		/// </summary>
		private void chkVisible_CheckedChanged(object sender, System.EventArgs e) {
			if (lm != null && !updating) {
				lm.doc.LayerVisible(index == -1 ? -1 : lm.expandedIndices[index], chkVisible.Checked);
			}
		}

		/// <summary>
		/// Sends false as the third argument on every value change while the slider moves;
		/// SliderMouseUp sends the same value with true when the mouse is released.
		/// </summary>
		private void trackOpacity_ValueChanged(object sender, System.EventArgs e) {
			if (lm != null && !updating) {
				lm.doc.LayerOpacity(index == -1 ? -1 : lm.expandedIndices[index], trackOpacity.Value, false);
			}
		}
		private void trackOpacity_SliderMouseUp(object sender, System.EventArgs e) {
			if (lm != null && !updating) {
				lm.doc.LayerOpacity(index == -1 ? -1 : lm.expandedIndices[index], trackOpacity.Value, true);
			}
		}

		/// <summary>
		/// Layout in InitControl is derived from the thumbnail's width and height, so it is redone
		/// after each resize.
		/// </summary>
		public int ThumbnailSize {
			set {
				layerPicture.Size = new Size(value, value);
				InitControl();
			}
		}

		/// <summary>
		/// Example with a 48-pixel thumbnail at Top 3 and a 60-pixel panel: left = 48 + 8 = 56,
		/// panelTop = 3 + (48 - 60) / 2 = -3.
		/// </summary>
		public void InitControl() {
			updating = true;

			// Every icon is hidden first; the branches below show only the ones that fit the node
			// type.
			picMin.Visible = picPlus.Visible = picRaster.Visible = picVector.Visible = picBackground.Visible = false;

			trackOpacity.Visible = true;
			int left = layerPicture.Width + 8;
			int panelTop = layerPicture.Top + (layerPicture.Height - panelLayer.Height) / 2;
			int indent = 8;
			// With no node, the method returns before the layout code below, leaving the text and
			// positions unchanged and all icons hidden.
			if (node == null) {
				updating = false;
				return;
			}

			try {

				lblName.Text = node.Name;
				chkVisible.Checked = node.Visible;
				trackOpacity.Value = node.Opacity;
				if (index == -1) {
					layerPicture.Left = 4;
					panelLayer.Location = new Point(left, panelTop);
					picBackground.Visible = true;
				} else if (index < lm.expandedNodeCount) {
					// Groups have no opacity slider. The minus icon shows when the group is
					// expanded and the plus icon when it is collapsed.
					if (node.IsGroup) {
						layerPicture.Left = 4;
						panelLayer.Location = new Point(left, panelTop);
						SetBackColor(false, true);
						trackOpacity.Visible = false;
						picMin.Visible = node.Expanded;
						picPlus.Visible = !node.Expanded;
					} else {
						SetBackColor(false, false);
						picRaster.Visible = node.IsRaster;
						picVector.Visible = !node.IsRaster;
						// InGroup -1 means a top-level layer; layers inside a group shift the
						// thumbnail and panel right by indent (8 px).
						if (node.InGroup == -1) {
							layerPicture.Left = 4;
							panelLayer.Location = new Point(left, panelTop);
						} else {
							layerPicture.Left = 4 + indent;
							panelLayer.Location = new Point(left + indent, panelTop);
						}
					}
				}
			} catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); }

			// All icons share the designer position (0,0, 28 px), so picBackground.Right (28)
			// marks the icon column's edge even when hidden. This places the label and slider at x
			// = 36.
			panelLayer.Width = this.ClientRectangle.Width - panelLayer.Left;
			picRaster.Top = picVector.Top = picBackground.Top = picDelete.Top = 4;
			picMin.Top = picPlus.Top = 8;
			picMin.Left = picPlus.Left = 4;
			lblName.Location = new Point(picBackground.Right + 8, 4);
			chkVisible.Location = new Point(picBackground.Left + 4, 34);
			trackOpacity.Location = new Point(picBackground.Right + 8, 28);
			trackOpacity.Width = panelLayer.ClientRectangle.Width - trackOpacity.Left - 8;

			updating = false;
		}

		/// <summary>
		/// Refreshes the displayed values without redoing the layout; each flag selects one part.
		/// </summary>
		public void UpdateControl(bool updateLayerPicture, bool updateControls) {
			updating = true;

			try {
				LayerNode node = this.node;
				if (node != null) {
					if (updateControls) {
						lblName.Text = node.Name;
						chkVisible.Checked = node.Visible;
						trackOpacity.Value = node.Opacity;
					}
					if (updateLayerPicture) {
						layerPicture.Invalidate();
					}
				}
			} catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); }

			updating = false;
		}

		private void picMin_Click(object sender, System.EventArgs e) {
			if (picMin.Visible) Expand(false);
		}

		private void picPlus_Click(object sender, System.EventArgs e) {
			if (picPlus.Visible) Expand(true);
		}

		/// <summary>
		/// picPlus is visible only on a collapsed group, so a double-click expands it; on any other
		/// row it passes false.
		/// </summary>
		private void LayerControl_DoubleClick(object sender, System.EventArgs e) {
			Expand(picPlus.Visible);
		}
		private void lblName_DoubleClick(object sender, System.EventArgs e) {
			Expand(picPlus.Visible);
		}
		/// <summary>
		/// Skips the background and out-of-range rows. Changing Expanded alters the expanded node
		/// list, so the whole layer container is rebuilt.
		/// </summary>
		private void Expand(bool expand) {
			if (lm != null && index > -1 && index < lm.expandedNodeCount) {
				lm.expandedNodes[index].Expanded = expand;
				lm.doc.form.UpdateLayerContainer(true);
			}
		}

		/// <summary>
		/// Clicking the type icon selects the layer, just like pressing on the row.
		/// </summary>
		private void picRaster_Click(object sender, System.EventArgs e) {
			if (lm != null) {
				layerContainer.LayerClick(index);
			}
		}

		private void picVector_Click(object sender, System.EventArgs e) {
			if (lm != null) {
				layerContainer.LayerClick(index);
			}
		}
		private void picGroup_Click(object sender, System.EventArgs e) {
			if (lm != null) {
				layerContainer.LayerClick(index);
			}
		}
		/// <summary>
		/// Returns without selecting when the press point lies inside picDelete's bounds. Otherwise
		/// it selects the row, and a right button then opens the context menu for it.
		/// </summary>
		private void DoMouseDown(MouseEventArgs e) {
			Rectangle deleteRectangle = new Rectangle(picDelete.Location, picDelete.Size);
			if (deleteRectangle.Contains(e.Location)) return;

			if (lm != null) {
				layerContainer.LayerClick(index);

				if (e.Button == System.Windows.Forms.MouseButtons.Right) {
					lm.doc.form.ShowContextMenuPath(e, this);
				}
			}
		}

		/// <summary>
		/// Passing the group state lets deselection restore the darker group colour. Refresh
		/// repaints at once.
		/// </summary>
		public bool Selected {
			set {
				SetBackColor(value, node != null && node.IsGroup);
				this.Refresh();
			}
		}

		/// <summary>
		/// The border panel is one pixel taller than the client area, and the inner panel is inset
		/// by one pixel. The label width leaves room for the delete icon plus 4 px.
		/// </summary>
		private void LayerControl_SizeChanged(object sender, System.EventArgs e) {
			Rectangle cr = this.ClientRectangle;
			panelBorder1.Location = new Point(cr.X, cr.Y);
			panelBorder1.Size = new Size(cr.Width, cr.Height + 1);
			cr = panelBorder1.ClientRectangle;
			panelLayerPicture.Location = new Point(cr.X + 1, cr.Y + 1);
			panelLayerPicture.Size = new Size(cr.Width, cr.Height);

			panelLayer.Width = this.ClientRectangle.Width - panelLayer.Left;
			lblName.Width = panelLayer.ClientRectangle.Width - lblName.Left - picDelete.Width - 4;
			trackOpacity.Width = panelLayer.ClientRectangle.Width - trackOpacity.Left - 4;
		}

		/// <summary>
		/// Deletion is handled by the container, which receives the row index.
		/// </summary>
		private void picDelete_Click(object sender, System.EventArgs e) {
			layerContainer.LayerDelete(index);
		}

		private void LayerControl_MouseDown(object sender, MouseEventArgs e) {
			DoMouseDown(e);
		}
		private void panelBorder1_MouseDown(object sender, MouseEventArgs e) {
			DoMouseDown(e);
		}
		private void panelBorder2_MouseDown(object sender, MouseEventArgs e) {
			DoMouseDown(e);
		}
		private void panel1_MouseDown(object sender, MouseEventArgs e) {
			DoMouseDown(e);
		}
		private void layerPicture_MouseDown(object sender, MouseEventArgs e) {
			DoMouseDown(e);
		}
		private void lblName_MouseDown(object sender, MouseEventArgs e) {
			DoMouseDown(e);
		}
	}

	/// <summary>
	/// Draws a layer thumbnail with a one-pixel black frame, using double-buffered user painting
	/// that repaints on resize.
	/// </summary>
	public class LayerPicture : Control {
		private System.ComponentModel.Container components;
		private LayerControl layerControl;
		int index = -1;
		LayerBackGround layerBackGround = new LayerBackGround(4);

		public LayerPicture() {
			InitializeComponent();
			RenleZa.SortTabIndex sti = new SortTabIndex();
			sti.Sort(this);

			SetStyle(ControlStyles.UserPaint |
			ControlStyles.ResizeRedraw |
			ControlStyles.AllPaintingInWmPaint |
			ControlStyles.OptimizedDoubleBuffer, true);
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.Name = "LayerPicture";
			this.Size = new System.Drawing.Size(136, 132);
		}
		#endregion

		/// <summary>
		/// Invalidates so the next paint can reach the layer manager through the new owner.
		/// </summary>
		public LayerControl LayerControl {
			set {
				layerControl = value;
				if (layerControl != null) {
					this.Invalidate();
				}
			}
		}
		LayerManager lm {
			get {
				if (layerControl != null) return layerControl.lm;
				return null;
			}
		}

		public int Index {
			get { return index; }
			set { index = value; }
		}

		/// <summary>
		/// With no manager, only the background is drawn and the return skips the frame. An index
		/// past the expanded count draws just the frame.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe) {
			Graphics g = pe.Graphics;
			GraphicsState gs = g.Save();
			try {
				Rectangle cr = this.ClientRectangle;

				if (lm == null) {
					layerBackGround.Draw(g, cr, null, 0);
					return;
				} else if (index < lm.expandedNodeCount) {
					Util.DrawThumbnail(g, lm, layerBackGround, index == -1 ? -1 : lm.expandedIndices[index], cr, false);
				}

				// Restoring the saved state keeps any changes from the thumbnail drawing out of
				// the frame lines. The frame uses Right - 1 and Bottom - 1 so all four lines fall
				// inside the client area.
				g.Restore(gs);
				g.SmoothingMode = SmoothingMode.None;
				g.DrawLine(Pens.Black, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Right - 1, ClientRectangle.Y);
				g.DrawLine(Pens.Black, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.X, ClientRectangle.Bottom - 1);
				g.DrawLine(Pens.Black, ClientRectangle.Right - 1, ClientRectangle.Bottom - 1, ClientRectangle.Right - 1, ClientRectangle.Y);
				g.DrawLine(Pens.Black, ClientRectangle.Right - 1, ClientRectangle.Bottom - 1, ClientRectangle.X, ClientRectangle.Bottom - 1);
			} catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); }
		}

	}
}
