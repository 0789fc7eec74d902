/*
 * Shows a dialog where the user picks one clip-art shape for a filter from an owner-drawn,
 * multi-column list, with a live preview above it. Setting Filter binds either a TomSlaughter or a
 * RenleZa.ClipArt filter, chosen by effect type, gives it the shared clipArtItems list and moves
 * the list selection to the filter's ClipArtIndex. List clicks and random values write the index
 * back to the active filter, then RefreshFilter re-renders the preview and repaints the list. The
 * updating flag mutes selection handling and item drawing while the form changes the selection
 * itself. Init should run before Filter is set, since the title uses language, which stays -1
 * until then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using RenleZa;
using PopArtLibrary;

namespace Velnefen
{
    public class ClipArtSelectionForm : System.Windows.Forms.Form
	{
		#region Member Variables
		/// <summary>
		/// Decides which of tomSlaughter or clipArt is active; only the Filter setter assigns it.
		/// </summary>
		EffectType						effectType;
		public List<ClipArtItem>		clipArtItems;
		RenleZa.ClipArt			clipArt;
		PopArtLibrary.TomSlaughter		tomSlaughter;
		/// <summary>
		/// True while the form changes the list selection itself, so the selection handler does not
		/// write back and DrawItem skips painting.
		/// </summary>
		bool                            updating = false;
		int								language = -1;
		#endregion
		#region Controls
		private Panel					panelButtons;
		private Button					cancelButton;
		private Button					okButton;
		private Preview					preview;
		private Panel panel2;
		private ListBox listClipArt;
		#endregion

		public ClipArtSelectionForm(List<ClipArtItem> clipArtItems)
		{
			InitializeComponent();

			new SortTabIndex().Sort(this);

			Utility.SetWindowSize(this, false);

			this.clipArtItems = clipArtItems;
			listClipArt.Items.Clear();
            // Each entry's text is just its index; DrawItem uses that index into clipArtItems.
            for (int i = 0; i < clipArtItems.Count; i++)
				listClipArt.Items.Add(i.ToString());
            // Needs at least one item, because setting index 0 on an empty ListBox throws. Here
            // the handler returns early, since no filter is bound yet.
            listClipArt.SelectedIndex = 0;
            // Replaces the designer's column width of 100 so each cell is a 48x48 square.
            listClipArt.ColumnWidth = listClipArt.ItemHeight = 48;
        }
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panelButtons = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.listClipArt = new System.Windows.Forms.ListBox();
            this.preview = new RenleZa.Preview();
            this.panelButtons.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.panel2);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 608);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(810, 44);
            this.panelButtons.TabIndex = 1;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.okButton);
            this.panel2.Controls.Add(this.cancelButton);
            this.panel2.Location = new System.Drawing.Point(328, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(217, 39);
            this.panel2.TabIndex = 12;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(8, 8);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(100, 28);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(112, 8);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 28);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            // 
            // listClipArt
            // 
            this.listClipArt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listClipArt.ColumnWidth = 100;
            this.listClipArt.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listClipArt.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listClipArt.IntegralHeight = false;
            this.listClipArt.ItemHeight = 48;
            this.listClipArt.Location = new System.Drawing.Point(0, 308);
            this.listClipArt.MultiColumn = true;
            this.listClipArt.Name = "listClipArt";
            this.listClipArt.Size = new System.Drawing.Size(810, 300);
            this.listClipArt.TabIndex = 62;
            this.listClipArt.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listClipArt_DrawItem);
            this.listClipArt.SelectedIndexChanged += new System.EventHandler(this.listClipArt_SelectedIndexChanged);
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
            this.preview.Size = new System.Drawing.Size(810, 308);
            this.preview.TabIndex = 2;
            this.preview.RefreshControls += new RenleZa.RefreshControlsEventHandler(this.preview_RefreshControls);
            this.preview.Help += new System.EventHandler(this.preview_Help);
            this.preview.RandomValues += new System.EventHandler(this.preview_RandomValues);
            this.preview.RefreshForm += new System.EventHandler(this.preview_RefreshForm);
            // 
            // ClipArtSelectionForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 20);
            this.ClientSize = new System.Drawing.Size(810, 652);
            this.Controls.Add(this.preview);
            this.Controls.Add(this.listClipArt);
            this.Controls.Add(this.panelButtons);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.Name = "ClipArtSelectionForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Clip Art Selection";
            this.Load += new System.EventHandler(this.ClipArtSelectionForm_Load);
            this.Resize += new System.EventHandler(this.ClipArtSelectionForm_Resize);
            this.panelButtons.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		private void ClipArtSelectionForm_Resize(object sender, EventArgs e)
		{
			ResizeForm();
		}
		public void Init()
		{
			language = ToolTipForm.staticVariables.language;
			cancelButton.Text = LP.Text(language, LanguageItem.Cancel);
			preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, true);
		}
		public Bitmap Image
		{
			set
			{
				preview.Image = value;
				preview.Zoom100();
			}
		}
        public IFilter Filter
		{
			get
			{
				if (TomSlaughter.IsTomSlaughter(effectType))
					return tomSlaughter;
				else
					return clipArt;
			}
			set
			{
                updating = true;

				// updating is already true, so the SelectedIndex assignments below do not feed
				// back into the filter.
				effectType = value.GetEffectType();
                Text = LP.Name(language, effectType);

                try
				{
					if (TomSlaughter.IsTomSlaughter(effectType))
					{
                        tomSlaughter = (TomSlaughter)(object)value;
						tomSlaughter.SetClipArtItems(clipArtItems, ToolTipForm.staticVariables.language);
						listClipArt.SelectedIndex = tomSlaughter.ClipArtIndex;
					}
					else
					{
                        clipArt = (RenleZa.ClipArt)value;
                        clipArt.clipArtItems = clipArtItems;
                        listClipArt.SelectedIndex = clipArt.ClipArtIndex;
                    }

                    preview.Filter = value;
                    RefreshFilter();
                }
				catch (Exception exc)
				{
					MyMsgBox.ErrorBoxDev(this, exc);
				}

                // Reset after the try block, so an exception caught above still clears the flag.
                updating = false;
            }
		}
		void ResizeForm()
		{
			if (WindowState == FormWindowState.Minimized)
				return;

			// Centres the buttons. For example, a width of 810 and a panel2 width of 217 give a
			// Left of 296.
			panel2.Left = (panelButtons.ClientRectangle.Width - panel2.Width) / 2;
		}
		private void ClipArtSelectionForm_Load(object sender, System.EventArgs e)
		{
			ResizeForm();
		}
		private void preview_RandomValues(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			updating = true;

			try
            {
				if (TomSlaughter.IsTomSlaughter(effectType))
				{
					tomSlaughter.RandomValues();
					listClipArt.SelectedIndex = tomSlaughter.ClipArtIndex;
				}
				else
				{
					// Passes the smaller image side. For example, a 800x600 image passes 600.
					clipArt.RandomValues(true, Math.Min(preview.ImageSize.Width, preview.ImageSize.Height));
					listClipArt.SelectedIndex = clipArt.ClipArtIndex;
				}
				RefreshFilter();
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}

			updating = false;
			Cursor = Cursors.Default;
		}
		private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			// Assigns the preview's current filter back through the Filter setter, which resyncs
			// the title, the bound filter and the list selection.
			if (TomSlaughter.IsTomSlaughter(effectType))
                Filter = (TomSlaughter)(object)preview.Filter;
            else
                Filter = (RenleZa.ClipArt)preview.Filter;

			ResizeForm();
		}
		private void preview_RefreshForm(object sender, EventArgs e)
		{
			Refresh();
		}
		private void preview_Help(object sender, EventArgs e)
		{
			FormMain.ShowHelp(effectType);
		}
		void DrawItem(Graphics g, Rectangle rect, int index)
        {
            // Painting is skipped during updates; RefreshFilter invalidates the list afterwards so
            // it redraws.
            if (updating)
                return;

            try
            {
                g.SmoothingMode = SmoothingMode.None;
                g.FillRectangle(Brushes.DarkGray, rect);
                // The fill is one pixel narrower and shorter than the cell, leaving a dark gray
                // line on the right and bottom edges.
                g.FillRectangle(index == listClipArt.SelectedIndex ? SystemBrushes.Highlight : Brushes.White, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                g.SmoothingMode = SmoothingMode.AntiAlias;

                using (SolidBrush brush = new SolidBrush(clipArtItems[index].color))
                {
                    // Insets the shape by 3 pixels. In a 48x48 cell at (0,0), the path spans 41x41
                    // at (3,3).
                    GraphicsPath path = ShapeProvider.GetGraphicsPath(clipArtItems[index].gp, rect.X + 3, rect.Y + 3, rect.Width - 7, rect.Height - 7, 0);
                    // A selected shape is drawn white on the highlight colour; any other uses its
                    // own colour on white.
                    g.FillPath(index == listClipArt.SelectedIndex ? Brushes.White : brush, path);
                    path.Dispose();
                    path = null;
                }
            }
            catch (Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }
		void RefreshFilter()
		{
			preview.RefreshFilter();
            listClipArt.Invalidate();
        }
		private void listClipArt_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (updating)
                return;

			// Neither filter is bound until Filter is set, which covers the constructor's initial
			// selection.
			if (tomSlaughter == null && clipArt == null)
				return;

			Cursor = Cursors.WaitCursor;

			try
            {
                if (TomSlaughter.IsTomSlaughter(effectType))
					tomSlaughter.ClipArtIndex = listClipArt.SelectedIndex;
				else
					clipArt.ClipArtIndex = listClipArt.SelectedIndex;

				RefreshFilter();
			}
			catch (Exception exc)
			{
				MyMsgBox.ErrorBoxDev(this, exc);
			}

			Cursor = Cursors.Default;
		}

        private void listClipArt_DrawItem(object sender, DrawItemEventArgs e)
        {
            DrawItem(e.Graphics, e.Bounds, e.Index);
        }
    }
}
