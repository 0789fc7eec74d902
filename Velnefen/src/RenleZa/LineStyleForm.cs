/*
 * Edits a copy of a pen, plus gap and stitch colours, and shows the result on a sample line. Init
 * loads the controls from a BrushPen while updating is set, so the shared Changed handler stays
 * idle until the load is complete. Init then calls Changed once. After that, every control event
 * goes through Changed, which copies width, dash, join and colour into pen, enables the gap and
 * stitch pickers from their check boxes and repaints the sample. The caller reads pen and the
 * pickers once the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RenleZa.Controls;

namespace RenleZa
{
	/// <summary>
	/// Line style dialog: width, dash style and line join of the pen, its colour, an optional gap
	/// colour drawn under the dashes and an optional stitch colour, with a sample line. pen and
	/// the colour controls hold the result after OK.
	/// </summary>
	public class LineStyleForm : Form
	{
		private StaticVariables staticVariables;
		private HelpDelegate helpDelegate;
		private bool antialias;
		/// <summary>
		/// While true, Changed returns at once, so filling the controls one by one in Init never
		/// writes half-loaded values into pen.
		/// </summary>
		private bool updating;

		public Pen pen = new Pen(Color.Black, 1);
		public ColorAndPicker colorAndPicker1 = new ColorAndPicker();
		public ColorAndPicker colorAndPicker2 = new ColorAndPicker();
		public ColorAndPicker colorAndPicker3 = new ColorAndPicker();
		public CheckBox chkGapColor = new CheckBox();
		public CheckBox chkStitch = new CheckBox();
		private MyTrackbar trackWidth = new MyTrackbar();
		private ComboBox cmbDash = new ComboBox();
		private ComboBox cmbJoin = new ComboBox();
		private Label lblColor = new Label();
		private PictureBox picSample = new PictureBox();
		private Button btnOK = new Button();
		private Button btnCancel = new Button();
		private Button btnHelp = new Button();

		public LineStyleForm(StaticVariables staticVariables, HelpDelegate helpDelegate)
		{
			this.staticVariables = staticVariables;
			this.helpDelegate = helpDelegate;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			trackWidth.Location = new Point(8, 8);
			trackWidth.Size = new Size(380, 28);
			trackWidth.ValueChanged += new EventHandler(Changed);
			cmbDash.DropDownStyle = cmbJoin.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbDash.Location = new Point(8, 44);
			cmbDash.Size = new Size(180, 24);
			cmbDash.Items.AddRange(new object[] { DashStyle.Solid, DashStyle.Dash, DashStyle.Dot, DashStyle.DashDot, DashStyle.DashDotDot });
			cmbDash.SelectedIndexChanged += new EventHandler(Changed);
			cmbJoin.Location = new Point(208, 44);
			cmbJoin.Size = new Size(180, 24);
			cmbJoin.Items.AddRange(new object[] { LineJoin.Miter, LineJoin.Bevel, LineJoin.Round, LineJoin.MiterClipped });
			cmbJoin.SelectedIndexChanged += new EventHandler(Changed);
			lblColor.Location = new Point(8, 84);
			lblColor.Size = new Size(120, 20);
			colorAndPicker1.Location = new Point(136, 78);
			chkGapColor.Location = new Point(8, 116);
			chkGapColor.Size = new Size(120, 24);
			chkGapColor.CheckedChanged += new EventHandler(Changed);
			colorAndPicker2.Location = new Point(136, 112);
			chkStitch.Location = new Point(8, 150);
			chkStitch.Size = new Size(120, 24);
			chkStitch.CheckedChanged += new EventHandler(Changed);
			colorAndPicker3.Location = new Point(136, 146);
			colorAndPicker1.ColorChanged += new EventHandler(Changed);
			colorAndPicker2.ColorChanged += new EventHandler(Changed);
			colorAndPicker3.ColorChanged += new EventHandler(Changed);
			picSample.Location = new Point(8, 184);
			picSample.Size = new Size(380, 100);
			picSample.BackColor = Color.White;
			picSample.BorderStyle = BorderStyle.FixedSingle;
			picSample.Paint += new PaintEventHandler(picSample_Paint);
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(140, 296);
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(224, 296);
			btnHelp.Location = new Point(308, 296);
			btnHelp.Click += new EventHandler(btnHelp_Click);
			this.Controls.AddRange(new Control[] { trackWidth, cmbDash, cmbJoin, lblColor, colorAndPicker1, chkGapColor, colorAndPicker2,
				chkStitch, colorAndPicker3, picSample, btnOK, btnCancel, btnHelp });
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new Size(396, 330);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Starts from a copy of brushPen's pen and colours; antialias is used for the sample.
		/// </summary>
		public void Init(BrushPen brushPen, bool antialias)
		{
			updating = true;
			this.antialias = antialias;
			// With no StaticVariables the texts fall back to language 0.
			int language = staticVariables == null ? 0 : staticVariables.language;
			this.Text = LP.Text(language, LanguageItem.LineStyle);
			// The width is truncated to an int for the trackbar, so 2.7 shows as 2, and Changed
			// then writes 2 back into pen.
			trackWidth.Init(language, LanguageItem.Width, 1, 100, (int)brushPen.Width);
			lblColor.Text = LP.Text(language, LanguageItem.Color);
			chkGapColor.Text = LP.Text(language, LanguageItem.GapColor);
			chkStitch.Text = "Stitch";
			btnCancel.Text = LP.Text(language, LanguageItem.Cancel);
			btnHelp.Text = LP.Text(language, LanguageItem.Help);
			colorAndPicker1.Init(staticVariables);
			colorAndPicker2.Init(staticVariables);
			colorAndPicker3.Init(staticVariables);
			// The old pen is disposed and replaced by a clone, so edits here leave brushPen.pen
			// untouched.
			if (pen != null) pen.Dispose();
			pen = (Pen)brushPen.pen.Clone();
			colorAndPicker1.Color = brushPen.Color;
			colorAndPicker2.Color = brushPen.GapColor;
			chkGapColor.Checked = brushPen.UseGapColor;
			chkStitch.Checked = brushPen.Stitch;
			colorAndPicker3.Color = brushPen.StitchColor;
			// Custom is not in the list, so it shows as Solid, and the Changed call below turns a
			// custom dash into Solid on pen.
			cmbDash.SelectedItem = pen.DashStyle == DashStyle.Custom ? DashStyle.Solid : pen.DashStyle;
			cmbJoin.SelectedItem = pen.LineJoin;
			updating = false;
			// One pass with the guard cleared brings pen, the picker enablement and the sample
			// into line with the loaded controls.
			Changed(this, EventArgs.Empty);
		}

		private void Changed(object sender, EventArgs e)
		{
			if (updating) return;
			pen.Width = trackWidth.Value;
			// With no selection, the pen keeps its current dash or join.
			if (cmbDash.SelectedItem != null) pen.DashStyle = (DashStyle)cmbDash.SelectedItem;
			if (cmbJoin.SelectedItem != null) pen.LineJoin = (LineJoin)cmbJoin.SelectedItem;
			pen.Color = colorAndPicker1.Color;
			colorAndPicker2.Enabled = chkGapColor.Checked;
			colorAndPicker3.Enabled = chkStitch.Checked;
			picSample.Invalidate();
		}

		private void picSample_Paint(object sender, PaintEventArgs e)
		{
			if (antialias) e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			// A zigzag of three segments inside the 380 by 100 sample box.
			Point[] points = new Point[] { new Point(20, 80), new Point(120, 20), new Point(240, 80), new Point(360, 20) };
			if (chkGapColor.Checked)
			{
				// This solid copy has the same width and join as pen and is drawn first, so its
				// colour shows in the spaces between the dashes drawn over it.
				using (Pen gap = (Pen)pen.Clone())
				{
					gap.DashStyle = DashStyle.Solid;
					gap.Color = colorAndPicker2.Color;
					e.Graphics.DrawLines(gap, points);
				}
			}
			e.Graphics.DrawLines(pen, points);
			if (chkStitch.Checked)
			{
				// The stitch is a 1-pixel dashed line drawn on top of the main line.
				using (Pen stitch = new Pen(colorAndPicker3.Color, 1))
				{
					stitch.DashStyle = DashStyle.Dash;
					e.Graphics.DrawLines(stitch, points);
				}
			}
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			if (helpDelegate != null) helpDelegate(EffectType.ClipArtPen);
		}
	}
}
