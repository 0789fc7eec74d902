/*
 * PreviewForm1 builds a fixed pool of parameter controls once and lets the filter's FilterInfo
 * label, fill and show them. Each control's Tag holds its parameter number, so one handler per
 * kind of control passes the number and new value to the matching FilterInfo Set method together
 * with the preview. Setting Filter reads the FilterInfo, fills the controls and renders if an
 * image is present. The preview's RefreshControls event fills the controls again from the filter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AdobeColorPicker;
using RenleZa.Controls;
using EventHandler = System.EventHandler;

namespace RenleZa
{
	/// <summary>
	/// Effect dialog: the image with the effect applied, and a control for every parameter of the
	/// effect's FilterInfo (a slider per int, a check box per bool, a colour button and eyedropper
	/// per colour, a list per list parameter, a text box and font button for the string). The
	/// preview's tool bar gives random values, default values, undo/redo and help. OK and Cancel
	/// close the dialog; "Layers" (DialogResult.Yes) asks for the result as layers and is shown
	/// only for effects that can export layers. The other numbered preview forms are this dialog.
	/// </summary>
	public class PreviewForm1 : Form
	{
		protected StaticVariables staticVariables;
		protected HelpDelegate helpDelegate;
		protected Form randomImagesForm;
		protected int language;
		protected IFilter filter;
		protected FilterInfo info;
		/// <summary>
		/// True only while LoadControls fills the controls; every Set call gets it, so changes made
		/// by filling can be told from the user's.
		/// </summary>
		protected bool updating;

		protected Preview preview;
		private Panel panelRight;
		private FlowLayoutPanel panelControls;
		private Panel panelButtons;
		/// <summary>
		/// The pool sizes cap the controls per kind: six sliders, five check boxes, six colour rows
		/// and three list rows.
		/// </summary>
		private MyTrackbar[] tracks = new MyTrackbar[6];
		private CheckBox[] checks = new CheckBox[5];
		private Panel[] colorRows = new Panel[6];
		private Label[] colorLabels = new Label[6];
		private ButtonColor[] colorButtons = new ButtonColor[6];
		private ButtonPick[] pickButtons = new ButtonPick[6];
		private Panel[] listRows = new Panel[3];
		private Label[] listLabels = new Label[3];
		private ComboBox[] lists = new ComboBox[3];
		private TextBox txtString;
		private Button btnFont;
		private Button btnOK;
		private Button btnCancel;
		private Button btnLayers;
		/// <summary>
		/// Zero-based colour row waiting for an eyedropper click, or -1 when no pick is pending.
		/// </summary>
		private int pickIndex = -1;

		public PreviewForm1(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
		{
			InitializeComponent();
			Init(staticVariables, randomImagesForm, helpDelegate);
		}

		/// <summary>
		/// Leaves staticVariables, help and preview uninitialised and language at 0 until Init is
		/// called.
		/// </summary>
		protected PreviewForm1()
		{
			InitializeComponent();
		}

		#region Designer
		private void InitializeComponent()
		{
			this.SuspendLayout();
			preview = new Preview();
			preview.Dock = DockStyle.Fill;
			preview.RefreshControls += new RefreshControlsEventHandler(preview_RefreshControls);
			preview.Help += new EventHandler(preview_Help);
			preview.RefreshForm += new EventHandler(preview_RefreshForm);

			panelControls = new FlowLayoutPanel();
			panelControls.FlowDirection = FlowDirection.TopDown;
			panelControls.WrapContents = false;
			panelControls.AutoScroll = true;
			panelControls.Dock = DockStyle.Fill;
			panelControls.Padding = new Padding(4);

			for (int i = 0; i < tracks.Length; i++)
			{
				tracks[i] = new MyTrackbar();
				tracks[i].Size = new Size(400, 28);
				tracks[i].Tag = i + 1;
				tracks[i].ValueChanged += new EventHandler(track_ValueChanged);
				tracks[i].SliderMouseUp += new EventHandler(track_SliderMouseUp);
				panelControls.Controls.Add(tracks[i]);
			}
			for (int i = 0; i < checks.Length; i++)
			{
				checks[i] = new CheckBox();
				checks[i].AutoSize = true;
				checks[i].Tag = i + 1;
				checks[i].CheckedChanged += new EventHandler(check_CheckedChanged);
				panelControls.Controls.Add(checks[i]);
			}
			for (int i = 0; i < colorRows.Length; i++)
			{
				colorRows[i] = new Panel();
				colorRows[i].Size = new Size(400, 32);
				colorLabels[i] = new Label();
				colorLabels[i].Location = new Point(0, 8);
				colorLabels[i].Size = new Size(300, 20);
				colorButtons[i] = new ButtonColor();
				colorButtons[i].Location = new Point(304, 2);
				colorButtons[i].Tag = i + 1;
				colorButtons[i].Click += new EventHandler(colorButton_Click);
				colorButtons[i].BackColorChanged += new EventHandler(colorButton_BackColorChanged);
				pickButtons[i] = new ButtonPick();
				pickButtons[i].Location = new Point(336, 2);
				pickButtons[i].Tag = i;
				pickButtons[i].Click += new EventHandler(pickButton_Click);
				colorRows[i].Controls.Add(colorLabels[i]);
				colorRows[i].Controls.Add(colorButtons[i]);
				colorRows[i].Controls.Add(pickButtons[i]);
				panelControls.Controls.Add(colorRows[i]);
			}
			for (int i = 0; i < listRows.Length; i++)
			{
				listRows[i] = new Panel();
				listRows[i].Size = new Size(400, 30);
				listLabels[i] = new Label();
				listLabels[i].Location = new Point(0, 6);
				listLabels[i].Size = new Size(150, 20);
				lists[i] = new ComboBox();
				lists[i].DropDownStyle = ComboBoxStyle.DropDownList;
				lists[i].Location = new Point(154, 2);
				lists[i].Size = new Size(240, 24);
				lists[i].Tag = i + 1;
				lists[i].SelectedIndexChanged += new EventHandler(list_SelectedIndexChanged);
				listRows[i].Controls.Add(listLabels[i]);
				listRows[i].Controls.Add(lists[i]);
				panelControls.Controls.Add(listRows[i]);
			}
			txtString = new TextBox();
			txtString.Multiline = true;
			txtString.Size = new Size(400, 60);
			txtString.TextChanged += new EventHandler(txtString_TextChanged);
			btnFont = new Button();
			btnFont.Text = "Font";
			btnFont.Click += new EventHandler(btnFont_Click);
			panelControls.Controls.Add(txtString);
			panelControls.Controls.Add(btnFont);

			btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(96, 8);
			btnCancel = new Button();
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(180, 8);
			btnLayers = new Button();
			btnLayers.DialogResult = DialogResult.Yes;
			btnLayers.Location = new Point(264, 8);
			btnLayers.Size = new Size(100, 23);
			panelButtons = new Panel();
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Height = 40;
			panelButtons.Controls.Add(btnOK);
			panelButtons.Controls.Add(btnCancel);
			panelButtons.Controls.Add(btnLayers);

			panelRight = new Panel();
			panelRight.Dock = DockStyle.Right;
			panelRight.Width = 440;
			panelRight.Controls.Add(panelControls);
			panelRight.Controls.Add(panelButtons);

			this.Controls.Add(preview);
			this.Controls.Add(panelRight);
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(1000, 600);
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		#region Init
		public void Init(StaticVariables staticVariables, Form randomImagesForm, HelpDelegate helpDelegate)
		{
			this.staticVariables = staticVariables;
			this.randomImagesForm = randomImagesForm;
			this.helpDelegate = helpDelegate;
			// Without StaticVariables the texts fall back to language 0.
			this.language = staticVariables == null ? 0 : staticVariables.language;
			btnCancel.Text = LP.Text(language, LanguageItem.Cancel);
			btnLayers.Text = LP.Text(language, LanguageItem.Layers);
			preview.Init(staticVariables, randomImagesForm, true);
		}

		public IFilter Filter
		{
			get { return filter; }
			set
			{
				filter = value;
				// The FilterInfo is taken once per filter; every control handler writes through
				// this field.
				info = filter.GetFilterInfo();
				preview.Filter = filter;
				this.Text = filter.Name(language);
				LoadControls();
				// With no image yet there is nothing to render.
				if (preview.Image != null) preview.RefreshFilter(false);
			}
		}

		public Bitmap Image
		{
			get { return preview.Image; }
			set { preview.Image = value; }
		}

		/// <summary>
		/// Fills every control from the filter's current values, without rendering.
		/// </summary>
		private void LoadControls()
		{
			// Layout is suspended so the many visibility changes cause one layout pass.
			updating = true;
			panelControls.SuspendLayout();
			try
			{
				for (int i = 0; i < tracks.Length; i++) info.InitIntParameter(i + 1, language, tracks[i]);
				for (int i = 0; i < checks.Length; i++) info.InitBoolParameter(i + 1, language, checks[i]);
				for (int i = 0; i < colorRows.Length; i++)
				{
					info.InitColorParameter(i + 1, language, colorLabels[i], colorButtons[i], pickButtons[i]);
					// colorPar is zero-based while InitColorParameter takes the 1-based number; a
					// row shows only for an existing parameter not marked Hide.
					colorRows[i].Visible = info.colorPar[i] != null && !info.colorPar[i].Hide;
				}
				for (int i = 0; i < listRows.Length; i++)
				{
					info.InitListParameter(i + 1, language, listLabels[i], lists[i]);
					listRows[i].Visible = info.listPar[i] != null && !info.listPar[i].Hide;
				}
				info.InitStringParameter(language, txtString, btnFont);
				btnLayers.Visible = info.ExportAsLayers;
			}
			catch (Exception ex)
			{
				// The exception is caught, so ResumeLayout and the reset of updating below still
				// run.
				MyMessageBox.ErrorBoxDev(this, ex);
			}
			panelControls.ResumeLayout();
			updating = false;
		}
		#endregion

		#region Parameter controls
		private void track_ValueChanged(object sender, EventArgs e)
		{
			MyTrackbar track = (MyTrackbar)sender;
			info.SetIntParameter(this, preview, updating, (int)track.Tag, track.Value, true);
		}

		private void track_SliderMouseUp(object sender, EventArgs e)
		{
			MyTrackbar track = (MyTrackbar)sender;
			// Same call as ValueChanged but with false as the last argument once the slider is
			// released.
			info.SetIntParameter(this, preview, updating, (int)track.Tag, track.Value, false);
		}

		private void check_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox check = (CheckBox)sender;
			info.SetBoolParameter(this, preview, updating, (int)check.Tag, check.Checked);
		}

		private void colorButton_Click(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			using (ColorPickerForm form = new ColorPickerForm(button.BackColor, staticVariables))
			{
				// Setting BackColor raises BackColorChanged, so the picked colour reaches the
				// filter through colorButton_BackColorChanged, as the eyedropper's does.
				if (form.ShowDialog() == DialogResult.OK) button.BackColor = form.PrimaryColor;
			}
		}

		private void colorButton_BackColorChanged(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			info.SetColorParameter(this, preview, updating, (int)button.Tag, button.BackColor);
		}

		/// <summary>
		/// Pick mode: the next click anywhere on the screen takes the colour under the mouse.
		/// </summary>
		private void pickButton_Click(object sender, EventArgs e)
		{
			pickIndex = (int)((Button)sender).Tag;
			// Capture sends the next mouse press to this form, wherever it happens, so OnMouseDown
			// can end the pick.
			this.Capture = true;
			this.Cursor = Cursors.Cross;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Pick mode is cleared before anything else, so any button ends it; only the left
			// button takes a colour.
			if (pickIndex < 0) return;
			int index = pickIndex;
			pickIndex = -1;
			this.Capture = false;
			this.Cursor = Cursors.Default;
			// pickIndex indexes colorButtons directly: pick button Tag 2 sets colorButtons[2],
			// whose Tag 3 makes it colour parameter 3. e.Location is in client coordinates, hence
			// PointToScreen.
			if (e.Button == MouseButtons.Left) colorButtons[index].BackColor = ColorAndPicker.ScreenColor(PointToScreen(e.Location));
		}

		private void list_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox list = (ComboBox)sender;
			info.SetListParameter(this, preview, updating, (int)list.Tag, list.SelectedIndex);
		}

		private void txtString_TextChanged(object sender, EventArgs e)
		{
			// The single string parameter is always number 1.
			info.SetStringParameter(this, preview, updating, 1, txtString.Text);
		}

		private void btnFont_Click(object sender, EventArgs e)
		{
			info.SetFont(this, preview);
		}
		#endregion

		#region Preview events
		private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
		{
			// The controls are refilled whatever e.AddToHistory says.
			LoadControls();
		}

		private void preview_Help(object sender, EventArgs e)
		{
			// Help needs both a delegate and a filter; otherwise the button does nothing.
			if (helpDelegate != null && filter != null) helpDelegate(filter.GetEffectType());
		}

		private void preview_RefreshForm(object sender, EventArgs e)
		{
			this.Refresh();
		}
		#endregion
	}
}
