using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Shows a result bitmap that the owner form renders itself (FitPicture), fitted to the view
	/// or at real size (SizeMode Normal, with scroll bars), under a tool bar with random, default,
	/// undo/redo, open/save, zoom and help. With EventsOnly, or for a Filter that is no IFilter,
	/// the buttons only raise their events; otherwise random, default, undo and redo change the
	/// IFilter and raise RefreshControls so the owner reloads its controls and renders again.
	/// </summary>
	public class PreviewControl : UserControl
	{
		private ToolStrip toolStrip = new ToolStrip();
		private ToolStripButton btnRandom = new ToolStripButton();
		private ToolStripButton btnDefault = new ToolStripButton();
		private ToolStripButton btnUndo = new ToolStripButton();
		private ToolStripButton btnRedo = new ToolStripButton();
		private ToolStripButton btnOpen = new ToolStripButton();
		private ToolStripButton btnSave = new ToolStripButton();
		private ToolStripButton btnZoom = new ToolStripButton();
		private ToolStripButton btnHelp = new ToolStripButton();
		private Panel panelImage = new Panel();
		private PictureBox picture = new PictureBox();
		private PictureBoxSizeMode sizeMode = PictureBoxSizeMode.Zoom;

		private object filter;
		private Bitmap image;
		private bool eventsOnly;

		public event EventHandler Help;
		public event EventHandler RandomValues;
		public event EventHandler DefaultValues;
		public event EventHandler OpenFilter;
		public event EventHandler SaveFilter;
		public event EventHandler SizeModeChanged;
		public event RefreshControlsEventHandler RefreshControls;

		public PreviewControl()
		{
			this.SuspendLayout();
			btnRandom.Text = "Random";
			btnDefault.Text = "Default";
			btnUndo.Text = "Undo";
			btnRedo.Text = "Redo";
			btnOpen.Text = "Open";
			btnSave.Text = "Save";
			btnHelp.Text = "Help";
			btnHelp.Alignment = ToolStripItemAlignment.Right;
			btnRandom.Click += new EventHandler(btnRandom_Click);
			btnDefault.Click += new EventHandler(btnDefault_Click);
			btnUndo.Click += new EventHandler(btnUndo_Click);
			btnRedo.Click += new EventHandler(btnRedo_Click);
			btnOpen.Click += new EventHandler(btnOpen_Click);
			btnSave.Click += new EventHandler(btnSave_Click);
			btnZoom.Click += new EventHandler(btnZoom_Click);
			btnHelp.Click += new EventHandler(btnHelp_Click);
			toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip.Renderer = new FlatToolStripRenderer();
			toolStrip.Items.AddRange(new ToolStripItem[] { btnRandom, btnDefault, new ToolStripSeparator(), btnUndo, btnRedo, new ToolStripSeparator(), btnOpen, btnSave, new ToolStripSeparator(), btnZoom, btnHelp });
			btnOpen.Visible = btnSave.Visible = false;

			panelImage.AutoScroll = true;
			panelImage.Dock = DockStyle.Fill;
			panelImage.BackColor = SystemColors.ControlDark;
			panelImage.Controls.Add(picture);
			this.Controls.Add(panelImage);
			this.Controls.Add(toolStrip);
			this.Size = new Size(400, 300);
			this.ResumeLayout(false);
			ApplySizeMode();
		}

		public void Init(StaticVariables staticVariables)
		{
			Init(staticVariables, null);
		}

		public void Init(StaticVariables staticVariables, Form randomImagesForm)
		{
			int language = staticVariables == null ? 0 : staticVariables.language;
			btnRandom.Text = LP.Text(language, LanguageItem.Random);
			btnDefault.Text = LP.Text(language, LanguageItem.Default);
			btnOpen.Text = LP.Text(language, LanguageItem.Open);
			btnHelp.Text = LP.Text(language, LanguageItem.Help);
			UpdateButtons();
		}

		/// <summary>
		/// useUndo shows undo and redo, useFile the open and save buttons.
		/// </summary>
		public void InitHistory(bool useUndo, bool useFile)
		{
			btnUndo.Visible = btnRedo.Visible = useUndo;
			btnOpen.Visible = btnSave.Visible = useFile;
		}

		#region Properties
		public object Filter
		{
			get { return filter; }
			set { filter = value; UpdateButtons(); }
		}

		/// <summary>
		/// The source image of the owner; the shown bitmap comes from FitPicture.
		/// </summary>
		public Bitmap Image
		{
			get { return image; }
			set { image = value; }
		}

		public bool EventsOnly
		{
			get { return eventsOnly; }
			set { eventsOnly = value; }
		}

		public bool ShowToolbar
		{
			get { return toolStrip.Visible; }
			set { toolStrip.Visible = value; }
		}

		/// <summary>
		/// Normal shows the bitmap at real size with scroll bars; the other modes fit it to the view.
		/// </summary>
		public PictureBoxSizeMode SizeMode
		{
			get { return sizeMode; }
			set
			{
				if (sizeMode == value) return;
				sizeMode = value;
				ApplySizeMode();
				if (SizeModeChanged != null) SizeModeChanged(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Picture
		private void ApplySizeMode()
		{
			if (sizeMode == PictureBoxSizeMode.Normal)
			{
				picture.Dock = DockStyle.None;
				picture.SizeMode = PictureBoxSizeMode.AutoSize;
				picture.Location = Point.Empty;
			}
			else
			{
				picture.SizeMode = sizeMode;
				picture.Dock = DockStyle.Fill;
			}
			btnZoom.Text = sizeMode == PictureBoxSizeMode.Normal ? "Fit" : "100 %";
		}

		public void FitPicture(Bitmap bm, bool refresh)
		{
			FitPicture(bm, refresh, false, false);
		}

		/// <summary>
		/// Shows bm. refresh repaints at once; keepPosition keeps the scroll position at real
		/// size; addToHistory stores the IFilter's current values as a new undo step.
		/// </summary>
		public void FitPicture(Bitmap bm, bool refresh, bool keepPosition, bool addToHistory)
		{
			Point scroll = panelImage.AutoScrollPosition;
			picture.Image = bm;
			ApplySizeMode();
			if (keepPosition) panelImage.AutoScrollPosition = new Point(-scroll.X, -scroll.Y);
			IFilter f = filter as IFilter;
			if (addToHistory && f != null) f.GetFilterInfo().AddToHistory();
			UpdateButtons();
			if (refresh) picture.Refresh();
		}

		/// <summary>
		/// At real size, scrolls so that the image point (x, y) is in the middle of the view.
		/// </summary>
		public void MoveImage(int x, int y)
		{
			panelImage.AutoScrollPosition = new Point(Math.Max(0, x - panelImage.ClientSize.Width / 2), Math.Max(0, y - panelImage.ClientSize.Height / 2));
		}

		private void UpdateButtons()
		{
			IFilter f = filter as IFilter;
			btnUndo.Enabled = eventsOnly || f == null || f.GetFilterInfo().CanUndo;
			btnRedo.Enabled = eventsOnly || f == null || f.GetFilterInfo().CanRedo;
		}

		private void Changed(bool addToHistory)
		{
			if (RefreshControls != null) RefreshControls(this, new RefreshControlsEventArgs(addToHistory));
			UpdateButtons();
		}
		#endregion

		#region Events
		private void btnRandom_Click(object sender, EventArgs e)
		{
			IFilter f = filter as IFilter;
			if (RandomValues != null) RandomValues(this, EventArgs.Empty);
			else if (!eventsOnly && f != null)
			{
				f.RandomValues();
				Changed(true);
			}
		}

		private void btnDefault_Click(object sender, EventArgs e)
		{
			IFilter f = filter as IFilter;
			if (DefaultValues != null) DefaultValues(this, EventArgs.Empty);
			else if (!eventsOnly && f != null)
			{
				f.DefaultValues();
				Changed(true);
			}
		}

		private void btnUndo_Click(object sender, EventArgs e)
		{
			IFilter f = filter as IFilter;
			if (f == null) return;
			f.Undo();
			Changed(false);
		}

		private void btnRedo_Click(object sender, EventArgs e)
		{
			IFilter f = filter as IFilter;
			if (f == null) return;
			f.Redo();
			Changed(false);
		}

		private void btnOpen_Click(object sender, EventArgs e)
		{
			if (OpenFilter != null) OpenFilter(this, EventArgs.Empty);
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			if (SaveFilter != null) SaveFilter(this, EventArgs.Empty);
		}

		private void btnZoom_Click(object sender, EventArgs e)
		{
			SizeMode = sizeMode == PictureBoxSizeMode.Normal ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.Normal;
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			if (Help != null) Help(this, EventArgs.Empty);
		}
		#endregion
	}
}
