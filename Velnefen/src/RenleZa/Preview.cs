/*
 * Renders a filtered preview of a source bitmap and lets the user change the filter from a tool
 * bar, a preset list and an opacity slider. Setting Filter loads the opacity and fills the preset
 * list. Setting Image renders at once. RefreshFilter clones the source, applies the filter, blends
 * the result by opacity and passes it to ShowImage, which owns and disposes the shown bitmap.
 * Every button that changes the filter first raises RefreshControls through OnRefreshControls and
 * then renders again. The updating flag keeps changes made from code out of the handlers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace RenleZa
{
	/// <summary>
	/// Shows Image with Filter applied. The tool bar offers random values, default values, undo,
	/// redo, fit/100 % and help; the favourites list offers the filter's presets, the slider its
	/// opacity. Whenever the preview itself changes the filter's values it raises RefreshControls
	/// so that the owner form reloads its controls from the filter.
	/// </summary>
	public class Preview : UserControl
	{
		private ToolStrip toolStrip = new ToolStrip();
		private ToolStripButton btnRandom = new ToolStripButton();
		private ToolStripButton btnDefault = new ToolStripButton();
		private ToolStripButton btnUndo = new ToolStripButton();
		private ToolStripButton btnRedo = new ToolStripButton();
		private ToolStripButton btnZoom = new ToolStripButton();
		private ToolStripButton btnHelp = new ToolStripButton();
		private Panel panelImage = new Panel();
		private PictureBox picture = new PictureBox();
		private ListBox listFavorites = new ListBox();
		private MyTrackbar trackOpacity = new MyTrackbar();

		private IFilter filter;
		private Bitmap image;
		/// <summary>
		/// The bitmap currently shown, owned by this control. ShowImage disposes it when a
		/// different bitmap replaces it.
		/// </summary>
		private Bitmap dstImg;
		private int language;
		private bool useUndo = true;
		private bool useFavorites = true;
		/// <summary>
		/// True while the list or slider is filled from code, so their handlers do not write the
		/// values back to the filter.
		/// </summary>
		private bool updating;

		public event EventHandler Help;
		public event EventHandler RefreshForm;
		public event EventHandler RandomValues;
		public event RefreshControlsEventHandler RefreshControls;

		public Preview()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			btnRandom.Click += new EventHandler(btnRandom_Click);
			btnDefault.Click += new EventHandler(btnDefault_Click);
			btnUndo.Click += new EventHandler(btnUndo_Click);
			btnRedo.Click += new EventHandler(btnRedo_Click);
			btnZoom.Click += new EventHandler(btnZoom_Click);
			btnHelp.Click += new EventHandler(btnHelp_Click);
			btnHelp.Alignment = ToolStripItemAlignment.Right;
			toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip.Renderer = new FlatToolStripRenderer();
			toolStrip.Items.AddRange(new ToolStripItem[] { btnRandom, btnDefault, new ToolStripSeparator(), btnUndo, btnRedo, new ToolStripSeparator(), btnZoom, btnHelp });

			picture.SizeMode = PictureBoxSizeMode.Zoom;
			picture.Dock = DockStyle.Fill;
			panelImage.AutoScroll = true;
			panelImage.Dock = DockStyle.Fill;
			panelImage.BackColor = SystemColors.ControlDark;
			panelImage.Controls.Add(picture);

			listFavorites.Dock = DockStyle.Right;
			listFavorites.Width = 160;
			listFavorites.IntegralHeight = false;
			listFavorites.Visible = false;
			listFavorites.SelectedIndexChanged += new EventHandler(listFavorites_SelectedIndexChanged);

			trackOpacity.Dock = DockStyle.Bottom;
			trackOpacity.Init("Opacity", 0, 100, 100);
			trackOpacity.SliderMouseUp += new EventHandler(trackOpacity_SliderMouseUp);

			this.Controls.Add(panelImage);
			this.Controls.Add(listFavorites);
			this.Controls.Add(trackOpacity);
			this.Controls.Add(toolStrip);
			this.Size = new Size(400, 300);
			this.ResumeLayout(false);
		}

		#region Init
		public void Init(StaticVariables staticVariables, bool useUndo)
		{
			Init(staticVariables, null, useUndo);
		}

		public void Init(StaticVariables staticVariables, Form randomImagesForm, bool useUndo)
		{
			// A null staticVariables falls back to language 0.
			this.language = staticVariables == null ? 0 : staticVariables.language;
			this.useUndo = useUndo;
			btnRandom.Text = LP.Text(language, LanguageItem.Random);
			btnDefault.Text = LP.Text(language, LanguageItem.Default);
			btnUndo.Text = "Undo";
			btnRedo.Text = "Redo";
			btnHelp.Text = LP.Text(language, LanguageItem.Help);
			trackOpacity.Init(language, LanguageItem.Opacity);
			btnUndo.Visible = btnRedo.Visible = useUndo;
			// Refills the presets, so names fetched before Init are replaced by names in the new
			// language.
			FillFavorites();
			UpdateButtons();
		}

		/// <summary>
		/// Shows or hides undo/redo and the favourites (preset) list.
		/// </summary>
		public void InitHistory(bool useUndo, bool useFavorites)
		{
			this.useUndo = useUndo;
			this.useFavorites = useFavorites;
			btnUndo.Visible = btnRedo.Visible = useUndo;
			// An empty preset list stays hidden even when favourites are enabled.
			listFavorites.Visible = useFavorites && listFavorites.Items.Count > 0;
			UpdateButtons();
		}

		public DockStyle DockFavorites
		{
			get { return listFavorites.Dock; }
			set { listFavorites.Dock = value; }
		}

		public bool OpacityVisible
		{
			get { return trackOpacity.Visible; }
			set { trackOpacity.Visible = value; }
		}

		public void DisableRandom()
		{
			btnRandom.Visible = false;
		}

		private void FillFavorites()
		{
			updating = true;
			listFavorites.Items.Clear();
			// With no filter, or a filter with no presets, the list is left empty and hidden.
			if (filter != null && filter.GetParamCount() > 0)
			{
				// GetParamName may set the preset on the filter it is asked, so a clone is asked.
				IFilter names = filter.Clone();
				for (int i = 0; i < filter.GetParamCount(); i++)
					listFavorites.Items.Add(names.GetParamName(language, i));
				names.Dispose();
			}
			listFavorites.Visible = useFavorites && listFavorites.Items.Count > 0;
			updating = false;
		}
		#endregion

		#region Properties
		public IFilter Filter
		{
			get { return filter; }
			set
			{
				filter = value;
				if (filter != null)
				{
					updating = true;
					// Set under updating, so loading the filter's opacity is not taken as a user
					// change.
					trackOpacity.Value = filter.GetFilterInfo().Opacity;
					updating = false;
				}
				FillFavorites();
				UpdateButtons();
			}
		}

		/// <summary>
		/// The source image; a new one is shown with the filter applied at once.
		/// </summary>
		public Bitmap Image
		{
			get { return image; }
			set
			{
				image = value;
				// Without a filter a clone is shown, because ShowImage later disposes whatever it
				// shows and must not dispose the caller's Image. With a filter, rendering here
				// adds no undo step.
				if (filter != null && image != null) RefreshFilter(false);
				else ShowImage(image == null ? null : (Bitmap)image.Clone());
			}
		}

		public Size ImageSize
		{
			get { return image == null ? Size.Empty : image.Size; }
		}
		#endregion

		#region Refresh
		public void RefreshFilter()
		{
			RefreshFilter(true);
		}

		/// <summary>
		/// Applies the filter to a copy of Image and shows it; addToHistory stores the filter's
		/// current values as a new undo step.
		/// </summary>
		public void RefreshFilter(bool addToHistory)
		{
			if (filter == null || image == null) return;
			// RefreshForm is raised before rendering, even when Apply then fails.
			if (RefreshForm != null) RefreshForm(this, EventArgs.Empty);
			Cursor cursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// Works on a clone because Apply takes the bitmap by ref and may change or replace
				// it, while image must stay intact for later renders.
				Bitmap bm = (Bitmap)image.Clone();
				filter.Apply(ref bm);
				int opacity = filter.GetFilterInfo().Opacity;
				if (opacity < 100)
				{
					// The result is laid over the source with the filter's opacity.
					Bitmap mix = (Bitmap)image.Clone();
					using (Graphics g = Graphics.FromImage(mix))
					using (ImageAttributes ia = new ImageAttributes())
					{
						ColorMatrix cm = new ColorMatrix();
						// Matrix33 scales alpha. For example, opacity 40 draws the result at 0.4
						// alpha over a clone of the source.
						cm.Matrix33 = opacity / 100f;
						ia.SetColorMatrix(cm);
						g.DrawImage(bm, new Rectangle(0, 0, mix.Width, mix.Height), 0, 0, bm.Width, bm.Height, GraphicsUnit.Pixel, ia);
					}
					bm.Dispose();
					bm = mix;
				}
				ShowImage(bm);
				// A step is stored only after a successful render. If Apply throws, the exception
				// goes to the trace and no step is added.
				if (addToHistory) filter.GetFilterInfo().AddToHistory();
			}
			catch (Exception ex)
			{
				MyMessageBox.ErrorBoxDev(this, ex);
			}
			this.Cursor = cursor;
			UpdateButtons();
		}

		private void ShowImage(Bitmap bm)
		{
			picture.Image = bm;
			// The same-object check matters because btnZoom_Click passes dstImg back in.
			if (dstImg != null && dstImg != bm) dstImg.Dispose();
			dstImg = bm;
			// In AutoSize mode the box is sized to the bitmap, which gives the panel its scroll
			// area.
			if (picture.SizeMode == PictureBoxSizeMode.AutoSize) picture.Size = bm == null ? Size.Empty : bm.Size;
		}

		/// <summary>
		/// Resets the filter to its default values and shows the result.
		/// </summary>
		public void Reload()
		{
			if (filter == null) return;
			filter.DefaultValues();
			// Restoring defaults counts as a new undo step.
			OnRefreshControls(true);
		}

		/// <summary>
		/// Shows the image at its real size, with scroll bars where it is larger than the view.
		/// </summary>
		public void Zoom100()
		{
			picture.Dock = DockStyle.None;
			picture.SizeMode = PictureBoxSizeMode.AutoSize;
			picture.Location = Point.Empty;
			btnZoom.Checked = true;
		}

		private void ZoomFit()
		{
			picture.SizeMode = PictureBoxSizeMode.Zoom;
			picture.Dock = DockStyle.Fill;
			btnZoom.Checked = false;
		}

		private void UpdateButtons()
		{
			FilterInfo info = filter == null ? null : filter.GetFilterInfo();
			btnUndo.Enabled = useUndo && info != null && info.CanUndo;
			btnRedo.Enabled = useUndo && info != null && info.CanRedo;
			btnRandom.Enabled = btnDefault.Enabled = filter != null;
			// The caption names the mode a click switches to.
			btnZoom.Text = btnZoom.Checked ? "Fit" : "100 %";
		}

		private void OnRefreshControls(bool addToHistory)
		{
			// Handlers see the new filter values before RefreshFilter raises RefreshForm and
			// redraws.
			if (RefreshControls != null) RefreshControls(this, new RefreshControlsEventArgs(addToHistory));
			RefreshFilter(addToHistory);
		}
		#endregion

		#region Events
		private void btnRandom_Click(object sender, EventArgs e)
		{
			// An owner that handles RandomValues makes the random values itself.
			if (RandomValues != null)
			{
				RandomValues(this, EventArgs.Empty);
				return;
			}
			if (filter == null) return;
			filter.RandomValues();
			OnRefreshControls(true);
		}

		private void btnDefault_Click(object sender, EventArgs e)
		{
			Reload();
		}

		private void btnUndo_Click(object sender, EventArgs e)
		{
			if (filter == null) return;
			filter.Undo();
			// Passes false so that moving through the history does not store a new step.
			OnRefreshControls(false);
		}

		private void btnRedo_Click(object sender, EventArgs e)
		{
			if (filter == null) return;
			filter.Redo();
			OnRefreshControls(false);
		}

		private void btnZoom_Click(object sender, EventArgs e)
		{
			if (btnZoom.Checked) ZoomFit();
			else Zoom100();
			// Shows the same bitmap again, so its size is recomputed for the new mode without
			// disposing it.
			ShowImage(dstImg);
			UpdateButtons();
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			if (Help != null) Help(this, EventArgs.Empty);
		}

		private void listFavorites_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedIndex is -1 when the selection is cleared.
			if (updating || filter == null || listFavorites.SelectedIndex < 0) return;
			// List positions match preset indices because FillFavorites adds the names in index
			// order.
			filter.SetParam(listFavorites.SelectedIndex);
			OnRefreshControls(true);
		}

		private void trackOpacity_SliderMouseUp(object sender, EventArgs e)
		{
			if (updating || filter == null) return;
			// The value is stored only on mouse up, so dragging the slider does not render at each
			// step.
			filter.GetFilterInfo().Opacity = trackOpacity.Value;
			RefreshFilter(true);
		}
		#endregion
	}
}
