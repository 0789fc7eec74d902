/*
 * A dialog that edits an MCShape filter with a live preview. Setting Filter hands the filter to
 * the preview and fills the controls through LoadControls. Any later change in a control writes
 * the values back to the filter and renders the preview again. The updating flag mutes the
 * handlers while controls are filled from code. Init must run before Filter is set, because
 * LoadControls labels the trackbars in the language that Init stores.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;
using RenleZa.Controls;

namespace Velnefen
{
	/// <summary>
	/// Dialog of the multi-colour shapes (a grid of shapes in several colours): the picture, the
	/// shape, the number of shapes along the shorter side, their size, the number of colours and
	/// the colours (the first one is the background), the opacity, whether the background is
	/// painted and whether the shapes run out over the edges, OK and Cancel.
	/// </summary>
	public class MCShapeForm : Form
	{
		private int language = -1;
		private MCShape filter;
		/// <summary>
		/// While true, control_Changed and color_ColorChanged return at once, so filling the
		/// controls does not write half-loaded values back to the filter.
		/// </summary>
		private bool updating;

		private Preview preview;
		private Panel panel1;
		private Panel panel2;
		private Label lblShape;
		private ComboBox cmbShape;
		private MyTrackbar trackCount;
		private MyTrackbar trackSize;
		private MyTrackbar trackColors;
		private MyTrackbar trackOpacity;
		private CheckBox chkBackground;
		private CheckBox chkFillOut;
		private FlowLayoutPanel panelColors;
		/// <summary>
		/// There is one picker for each possible colour; only the first ColorCount of them are
		/// visible.
		/// </summary>
		private ColorAndPicker[] colors = new ColorAndPicker[MCShape.MAX_COLORS];
		private Button okButton;
		private Button cancelButton;

		public MCShapeForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.preview = new Preview();
			this.panel1 = new Panel();
			this.panel2 = new Panel();
			this.lblShape = new Label();
			this.cmbShape = new ComboBox();
			this.trackCount = new MyTrackbar();
			this.trackSize = new MyTrackbar();
			this.trackColors = new MyTrackbar();
			this.trackOpacity = new MyTrackbar();
			this.chkBackground = new CheckBox();
			this.chkFillOut = new CheckBox();
			this.panelColors = new FlowLayoutPanel();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// preview
			// 
			this.preview.Dock = DockStyle.Fill;
			this.preview.OpacityVisible = false;
			this.preview.RefreshControls += new RefreshControlsEventHandler(this.preview_RefreshControls);
			this.preview.Help += new EventHandler(this.preview_Help);
			this.preview.RefreshForm += new EventHandler(this.preview_RefreshForm);
			// 
			// lblShape, cmbShape
			// 
			this.lblShape.Location = new Point(8, 12);
			this.lblShape.Size = new Size(100, 20);
			this.cmbShape.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbShape.Location = new Point(112, 8);
			this.cmbShape.Size = new Size(180, 24);
			this.cmbShape.SelectedIndexChanged += new EventHandler(this.control_Changed);
			// 
			// trackCount, trackSize, trackColors, trackOpacity
			// 
			MyTrackbar[] tracks = { this.trackCount, this.trackSize, this.trackColors, this.trackOpacity };
			for (int i = 0; i < tracks.Length; i++)
			{
				tracks[i].Location = new Point(8, 44 + 36 * i);
				tracks[i].Size = new Size(284, 28);
				tracks[i].SliderMouseUp += new EventHandler(this.control_Changed);
			}
			// 
			// chkBackground, chkFillOut
			// 
			this.chkBackground.AutoSize = true;
			this.chkBackground.Location = new Point(8, 192);
			this.chkBackground.CheckedChanged += new EventHandler(this.control_Changed);
			this.chkFillOut.AutoSize = true;
			this.chkFillOut.Location = new Point(150, 192);
			this.chkFillOut.CheckedChanged += new EventHandler(this.control_Changed);
			// 
			// panelColors
			// 
			this.panelColors.Location = new Point(8, 224);
			this.panelColors.Size = new Size(284, 80);
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = new ColorAndPicker();
				colors[i].Tag = i;
				colors[i].ColorChanged += new EventHandler(this.color_ColorChanged);
				this.panelColors.Controls.Add(colors[i]);
			}
			// 
			// okButton, cancelButton
			// 
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(8, 8);
			this.okButton.Size = new Size(100, 28);
			this.okButton.Text = "OK";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(112, 8);
			this.cancelButton.Size = new Size(100, 28);
			this.cancelButton.Text = "Cancel";
			this.panel2.Controls.Add(this.okButton);
			this.panel2.Controls.Add(this.cancelButton);
			this.panel2.Dock = DockStyle.Bottom;
			this.panel2.Height = 44;
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new Control[] { this.lblShape, this.cmbShape, this.trackCount, this.trackSize, this.trackColors, this.trackOpacity,
				this.chkBackground, this.chkFillOut, this.panelColors, this.panel2 });
			this.panel1.Dock = DockStyle.Right;
			this.panel1.Width = 300;
			// 
			// MCShapeForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(888, 560);
			this.Controls.Add(this.preview);
			this.Controls.Add(this.panel1);
			this.Font = new Font("Segoe UI", 9F);
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "MC Shape";
			this.ResumeLayout(false);
		}

		public void Init()
		{
			language = ToolTipForm.staticVariables.language;
			// The shapes keep their settings outside the FilterInfo, so there is no undo history.
			preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, false);
			foreach (ColorAndPicker color in colors)
				color.Init(ToolTipForm.staticVariables);
			this.Text = LP.Name(language, EffectType.MCShape);
			cancelButton.Text = LP.Text(language, LanguageItem.Cancel);
			lblShape.Text = LP.Text(language, LanguageItem.Shape);
			chkBackground.Text = LP.Text(language, LanguageItem.Background);
			chkFillOut.Text = LP.Text(language, LanguageItem.FillOut);
		}

		public IFilter Filter
		{
			get { return filter; }
			set
			{
				filter = (MCShape)value;
				preview.Filter = filter;
				LoadControls();
			}
		}

		public Bitmap Image
		{
			set { preview.Image = value; }
		}

		/// <summary>
		/// Fills the controls from the filter, without rendering. The colours are read from the
		/// filter's saved settings, where they follow the seven values of its layout.
		/// </summary>
		private void LoadControls()
		{
			updating = true;
			cmbShape.Items.Clear();
			// The items are rebuilt in the order of SHAPE_TYPE, so combo index i maps back to
			// SHAPE_TYPE[i] in control_Changed.
			foreach (ShapeType shapeType in filter.SHAPE_TYPE)
				cmbShape.Items.Add(LP.SplitWords(shapeType.ToString()));
			// If the filter's type is not in SHAPE_TYPE, IndexOf gives -1, which leaves no
			// selection.
			cmbShape.SelectedIndex = Array.IndexOf(filter.SHAPE_TYPE, filter.Type);
			trackCount.Init(LP.Text(language, LanguageItem.Count), 1, 100, filter.TotCount);
			trackSize.Init(LP.Text(language, LanguageItem.Size) + " (%)", 1, 200, filter.Size);
			trackColors.Init(LP.Text(language, LanguageItem.Colors), 1, MCShape.MAX_COLORS, filter.ColorCount);
			trackOpacity.Init(LP.Text(language, LanguageItem.Opacity) + " (%)", 0, 100, filter.Opacity);
			chkBackground.Checked = filter.Background;
			chkFillOut.Checked = filter.FillOut;
			// The saved string holds '|'-separated fields, and the colours begin at field 7:
			// colour 0 is saved[7] and colour 2 is saved[9], each an ARGB integer.
			string[] saved = filter.Save().Split('|');
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i].Color = Color.FromArgb(int.Parse(saved[7 + i]));
				colors[i].Visible = i < filter.ColorCount;
			}
			updating = false;
		}

		/// <summary>
		/// This handler is raised by the combo, both checkboxes and the trackbars, which fire only
		/// on slider mouse-up, so dragging a slider renders nothing until release.
		/// </summary>
		private void control_Changed(object sender, EventArgs e)
		{
			if (updating)
				return;
			// With no selection (-1), the filter keeps its current type.
			if (cmbShape.SelectedIndex >= 0)
				filter.Type = filter.SHAPE_TYPE[cmbShape.SelectedIndex];
			filter.TotCount = trackCount.Value;
			filter.Size = trackSize.Value;
			filter.ColorCount = trackColors.Value;
			filter.Opacity = trackOpacity.Value;
			filter.Background = chkBackground.Checked;
			filter.FillOut = chkFillOut.Checked;
			// Pickers beyond the count are hidden; for example, ColorCount 3 shows colors[0] to
			// colors[2].
			for (int i = 0; i < colors.Length; i++)
				colors[i].Visible = i < filter.ColorCount;
			preview.RefreshFilter();
		}

		private void color_ColorChanged(object sender, EventArgs e)
		{
			if (updating)
				return;
			ColorAndPicker color = (ColorAndPicker)sender;
			// The Tag is the colour index assigned when the pickers were created.
			filter.SetColor((int)color.Tag, color.Color);
			preview.RefreshFilter();
		}

		private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			// Whenever the preview raises RefreshControls, every control is re-read from the
			// filter.
			LoadControls();
		}

		private void preview_Help(object sender, EventArgs e)
		{
			FormMain.ShowHelp(EffectType.MCShape);
		}

		private void preview_RefreshForm(object sender, EventArgs e)
		{
			Refresh();
		}
	}
}
