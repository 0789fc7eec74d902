/*
 * Runs a Levels dialog that ties a filter's five integer parameters to trackbars and its three
 * boolean parameters to the Red/Green/Blue check boxes, with a before histogram (histogram1) and
 * an after histogram (histogram2). The Filter setter must run before any handler, because every
 * handler reads info, which only that setter assigns. Each control change writes its value into
 * info through SetIntParameter/SetBoolParameter together with the preview. It then asks for
 * histogram2 to be recomputed. That work is debounced through timerHistogram, which applies the
 * filter to the form's private copy of the source image.
 */
using PopArtLibrary;
using RenleZa;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Velnefen
{
    public class LevelsForm : Form
    {
        /// <summary>
        /// Same object handed to preview; the Help handler and the timer tick use this field, while
        /// the Filter getter reads preview.Filter instead.
        /// </summary>
        IFilter filter;
        /// <summary>
        /// Parameter holder returned by filter.GetFilterInfo(); it is the target of every control
        /// handler.
        /// </summary>
        FilterInfo info;
        /// <summary>
        /// True only while the Filter setter loads controls from info; every Set*Parameter call
        /// passes it along.
        /// </summary>
        bool updating;
        /// <summary>
        /// Clone of the image given to the Image setter, owned by this form; the timer filters it,
        /// and Dispose and the setter release it.
        /// </summary>
        Bitmap srcImg;
        /// <summary>
        /// Time of the latest histogram2 request, compared by the timer tick.
        /// </summary>
        DateTime dateTime = DateTime.Now;

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private Preview preview;
        private CheckBox checkBox3;
        private CheckBox checkBox2;
        private CheckBox checkBox1;
        private CheckBox chkLogarithmic;
        private Histogram histogram1;
        private Label lblMax2;
        private Label lblMin2;
        private Label lblMax1;
        private Label lblMin1;
        private Histogram histogram2;
        private MyTrackbar trackBar5;
        private MyTrackbar trackBar4;
        private MyTrackbar trackBar1;
        private MyTrackbar trackBar2;
        private RenleZa.Controls.ColorAndPicker colorAndPicker1;
        private RenleZa.Controls.ColorAndPicker colorAndPicker2;
        private Button btnReset;
        private RenleZa.Controls.ColorAndPicker colorAndPicker3;
        private RenleZa.Controls.ColorAndPicker colorAndPicker4;
        private Label lblInputLevels;
        private Label lblOutputLevels;
        private Label lblGamma;
        private MyTrackbar trackBar3;
        private Timer timerHistogram;
        private Panel panel1;
        private Panel panel2;
        private System.ComponentModel.IContainer components;

        public LevelsForm()
        {
            InitializeComponent();

            // Tab order is sorted only after InitializeComponent has created every control.
            new SortTabIndex().Sort(this);
            Utility.SetWindowSize(this, false);
        }

        protected override void Dispose(bool disposing)
        {
            // Released outside the disposing check, so the cloned bitmap is freed on both dispose
            // paths.
            Utility.DisposeImage(ref srcImg);

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Judging by their positions, trackBar1 and trackBar2 sit on the Min/Max input rows,
        /// trackBar3 on the gamma row, and trackBar4 and trackBar5 on the output Min/Max rows. The
        /// histogram timer ticks every 1000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lblMax2 = new Label();
            lblMin2 = new Label();
            lblMax1 = new Label();
            lblMin1 = new Label();
            chkLogarithmic = new CheckBox();
            checkBox2 = new CheckBox();
            checkBox3 = new CheckBox();
            checkBox1 = new CheckBox();
            cancelButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            panel1 = new Panel();
            panel2 = new Panel();
            btnReset = new Button();
            histogram1 = new Histogram();
            trackBar3 = new MyTrackbar();
            lblOutputLevels = new Label();
            lblGamma = new Label();
            colorAndPicker3 = new RenleZa.Controls.ColorAndPicker();
            colorAndPicker4 = new RenleZa.Controls.ColorAndPicker();
            trackBar5 = new MyTrackbar();
            lblInputLevels = new Label();
            trackBar4 = new MyTrackbar();
            trackBar1 = new MyTrackbar();
            histogram2 = new Histogram();
            trackBar2 = new MyTrackbar();
            colorAndPicker1 = new RenleZa.Controls.ColorAndPicker();
            colorAndPicker2 = new RenleZa.Controls.ColorAndPicker();
            timerHistogram = new Timer(components);
            preview = new Preview();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // lblMax2
            // 
            lblMax2.AutoSize = true;
            lblMax2.Location = new System.Drawing.Point(5, 489);
            lblMax2.Name = "lblMax2";
            lblMax2.Size = new System.Drawing.Size(37, 20);
            lblMax2.TabIndex = 122;
            lblMax2.Text = "Max";
            // 
            // lblMin2
            // 
            lblMin2.AutoSize = true;
            lblMin2.Location = new System.Drawing.Point(5, 457);
            lblMin2.Name = "lblMin2";
            lblMin2.Size = new System.Drawing.Size(34, 20);
            lblMin2.TabIndex = 121;
            lblMin2.Text = "Min";
            // 
            // lblMax1
            // 
            lblMax1.AutoSize = true;
            lblMax1.Location = new System.Drawing.Point(5, 217);
            lblMax1.Name = "lblMax1";
            lblMax1.Size = new System.Drawing.Size(37, 20);
            lblMax1.TabIndex = 120;
            lblMax1.Text = "Max";
            // 
            // lblMin1
            // 
            lblMin1.AutoSize = true;
            lblMin1.Location = new System.Drawing.Point(5, 185);
            lblMin1.Name = "lblMin1";
            lblMin1.Size = new System.Drawing.Size(34, 20);
            lblMin1.TabIndex = 119;
            lblMin1.Text = "Min";
            // 
            // chkLogarithmic
            // 
            chkLogarithmic.AutoSize = true;
            chkLogarithmic.Location = new System.Drawing.Point(48, 564);
            chkLogarithmic.Name = "chkLogarithmic";
            chkLogarithmic.Size = new System.Drawing.Size(110, 24);
            chkLogarithmic.TabIndex = 115;
            chkLogarithmic.Text = "Logarithmic";
            chkLogarithmic.CheckedChanged += new EventHandler(chkLog_CheckedChanged);
            // 
            // checkBox2
            // 
            checkBox2.AutoSize = true;
            checkBox2.Checked = true;
            checkBox2.CheckState = CheckState.Checked;
            checkBox2.Location = new System.Drawing.Point(149, 532);
            checkBox2.Name = "checkBox2";
            checkBox2.Size = new System.Drawing.Size(70, 24);
            checkBox2.TabIndex = 117;
            checkBox2.Text = "Green";
            checkBox2.CheckedChanged += new EventHandler(checkBox2_CheckedChanged);
            // 
            // checkBox3
            // 
            checkBox3.AutoSize = true;
            checkBox3.Checked = true;
            checkBox3.CheckState = CheckState.Checked;
            checkBox3.Location = new System.Drawing.Point(250, 532);
            checkBox3.Name = "checkBox3";
            checkBox3.Size = new System.Drawing.Size(60, 24);
            checkBox3.TabIndex = 118;
            checkBox3.Text = "Blue";
            checkBox3.CheckedChanged += new EventHandler(checkBox3_CheckedChanged);
            // 
            // checkBox1
            // 
            checkBox1.AutoSize = true;
            checkBox1.Checked = true;
            checkBox1.CheckState = CheckState.Checked;
            checkBox1.Location = new System.Drawing.Point(48, 532);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new System.Drawing.Size(57, 24);
            checkBox1.TabIndex = 116;
            checkBox1.Text = "Red";
            checkBox1.CheckedChanged += new EventHandler(checkBox1_CheckedChanged);
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
            cancelButton.Location = new System.Drawing.Point(216, 8);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(100, 28);
            cancelButton.TabIndex = 64;
            cancelButton.Text = "Cancel";
            // 
            // okButton
            // 
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.ForeColor = System.Drawing.SystemColors.ControlText;
            okButton.Location = new System.Drawing.Point(112, 8);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(100, 28);
            okButton.TabIndex = 63;
            okButton.Text = "OK";
            // 
            // panel1
            // 
            panel1.Controls.Add(panel2);
            panel1.Controls.Add(histogram1);
            panel1.Controls.Add(checkBox1);
            panel1.Controls.Add(lblMin1);
            panel1.Controls.Add(checkBox3);
            panel1.Controls.Add(lblMax1);
            panel1.Controls.Add(checkBox2);
            panel1.Controls.Add(trackBar3);
            panel1.Controls.Add(lblOutputLevels);
            panel1.Controls.Add(lblGamma);
            panel1.Controls.Add(colorAndPicker3);
            panel1.Controls.Add(colorAndPicker4);
            panel1.Controls.Add(trackBar5);
            panel1.Controls.Add(lblInputLevels);
            panel1.Controls.Add(trackBar4);
            panel1.Controls.Add(trackBar1);
            panel1.Controls.Add(histogram2);
            panel1.Controls.Add(chkLogarithmic);
            panel1.Controls.Add(trackBar2);
            panel1.Controls.Add(lblMax2);
            panel1.Controls.Add(colorAndPicker1);
            panel1.Controls.Add(lblMin2);
            panel1.Controls.Add(colorAndPicker2);
            panel1.Dock = DockStyle.Right;
            panel1.Location = new System.Drawing.Point(472, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(402, 644);
            panel1.TabIndex = 129;
            // 
            // panel2
            // 
            panel2.Controls.Add(cancelButton);
            panel2.Controls.Add(btnReset);
            panel2.Controls.Add(okButton);
            panel2.Location = new System.Drawing.Point(34, 596);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(326, 46);
            panel2.TabIndex = 129;
            // 
            // btnReset
            // 
            btnReset.ForeColor = System.Drawing.SystemColors.ControlText;
            btnReset.Location = new System.Drawing.Point(8, 8);
            btnReset.Name = "btnReset";
            btnReset.Size = new System.Drawing.Size(100, 28);
            btnReset.TabIndex = 116;
            btnReset.Text = "Reset";
            btnReset.Click += new EventHandler(btnReset_Click);
            // 
            // histogram1
            // 
            histogram1.BackColor = System.Drawing.SystemColors.Control;
            histogram1.Blue = true;
            histogram1.BorderStyle = BorderStyle.FixedSingle;
            histogram1.Gray = false;
            histogram1.Green = true;
            histogram1.IsLevels = true;
            histogram1.Location = new System.Drawing.Point(44, 32);
            histogram1.Max = 0;
            histogram1.Name = "histogram1";
            histogram1.Red = true;
            histogram1.Size = new System.Drawing.Size(312, 143);
            histogram1.TabIndex = 114;
            // 
            // trackBar3
            // 
            trackBar3.BackColor = System.Drawing.SystemColors.Control;
            trackBar3.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            trackBar3.GradientColor1 = System.Drawing.Color.Black;
            trackBar3.GradientColor2 = System.Drawing.Color.White;
            trackBar3.IsGradient = true;
            trackBar3.Location = new System.Drawing.Point(48, 244);
            trackBar3.Name = "trackBar3";
            trackBar3.Size = new System.Drawing.Size(308, 28);
            trackBar3.TabIndex = 127;
            trackBar3.SliderMouseUp += new EventHandler(trackBar3_SliderMouseUp);
            // 
            // lblOutputLevels
            // 
            lblOutputLevels.AutoSize = true;
            lblOutputLevels.ForeColor = System.Drawing.Color.Blue;
            lblOutputLevels.Location = new System.Drawing.Point(48, 284);
            lblOutputLevels.Name = "lblOutputLevels";
            lblOutputLevels.Size = new System.Drawing.Size(99, 20);
            lblOutputLevels.TabIndex = 126;
            lblOutputLevels.Text = "Output Levels";
            // 
            // lblGamma
            // 
            lblGamma.AutoSize = true;
            lblGamma.Location = new System.Drawing.Point(5, 249);
            lblGamma.Name = "lblGamma";
            lblGamma.Size = new System.Drawing.Size(40, 20);
            lblGamma.TabIndex = 128;
            lblGamma.Text = "Gam";
            // 
            // colorAndPicker3
            // 
            colorAndPicker3.Color = System.Drawing.Color.White;
            colorAndPicker3.ColorButtonVisible = false;
            colorAndPicker3.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            colorAndPicker3.Location = new System.Drawing.Point(364, 456);
            colorAndPicker3.Margin = new Padding(5);
            colorAndPicker3.Name = "colorAndPicker3";
            colorAndPicker3.Size = new System.Drawing.Size(28, 28);
            colorAndPicker3.TabIndex = 125;
            colorAndPicker3.ColorChanged += new EventHandler(colorAndPicker3_ColorChanged);
            // 
            // colorAndPicker4
            // 
            colorAndPicker4.Color = System.Drawing.Color.White;
            colorAndPicker4.ColorButtonVisible = false;
            colorAndPicker4.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            colorAndPicker4.Location = new System.Drawing.Point(364, 488);
            colorAndPicker4.Margin = new Padding(5);
            colorAndPicker4.Name = "colorAndPicker4";
            colorAndPicker4.Size = new System.Drawing.Size(28, 28);
            colorAndPicker4.TabIndex = 124;
            colorAndPicker4.ColorChanged += new EventHandler(colorAndPicker4_ColorChanged);
            // 
            // trackBar5
            // 
            trackBar5.BackColor = System.Drawing.SystemColors.Control;
            trackBar5.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            trackBar5.GradientColor1 = System.Drawing.Color.Black;
            trackBar5.GradientColor2 = System.Drawing.Color.White;
            trackBar5.IsGradient = true;
            trackBar5.Location = new System.Drawing.Point(48, 488);
            trackBar5.Name = "trackBar5";
            trackBar5.Size = new System.Drawing.Size(308, 28);
            trackBar5.TabIndex = 120;
            trackBar5.SliderMouseUp += new EventHandler(trackBar5_SliderMouseUp);
            // 
            // lblInputLevels
            // 
            lblInputLevels.AutoSize = true;
            lblInputLevels.ForeColor = System.Drawing.Color.Blue;
            lblInputLevels.Location = new System.Drawing.Point(44, 8);
            lblInputLevels.Name = "lblInputLevels";
            lblInputLevels.Size = new System.Drawing.Size(87, 20);
            lblInputLevels.TabIndex = 122;
            lblInputLevels.Text = "Input Levels";
            // 
            // trackBar4
            // 
            trackBar4.BackColor = System.Drawing.SystemColors.Control;
            trackBar4.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            trackBar4.GradientColor1 = System.Drawing.Color.Black;
            trackBar4.GradientColor2 = System.Drawing.Color.White;
            trackBar4.IsGradient = true;
            trackBar4.Location = new System.Drawing.Point(48, 456);
            trackBar4.Name = "trackBar4";
            trackBar4.Size = new System.Drawing.Size(308, 28);
            trackBar4.TabIndex = 119;
            trackBar4.SliderMouseUp += new EventHandler(trackBar4_SliderMouseUp);
            // 
            // trackBar1
            // 
            trackBar1.BackColor = System.Drawing.SystemColors.Control;
            trackBar1.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            trackBar1.GradientColor1 = System.Drawing.Color.Black;
            trackBar1.GradientColor2 = System.Drawing.Color.White;
            trackBar1.IsGradient = true;
            trackBar1.Location = new System.Drawing.Point(48, 180);
            trackBar1.Name = "trackBar1";
            trackBar1.Size = new System.Drawing.Size(308, 28);
            trackBar1.TabIndex = 117;
            trackBar1.SliderMouseUp += new EventHandler(trackBar1_SliderMouseUp);
            // 
            // histogram2
            // 
            histogram2.BackColor = System.Drawing.SystemColors.Control;
            histogram2.Blue = true;
            histogram2.BorderStyle = BorderStyle.FixedSingle;
            histogram2.Gray = false;
            histogram2.Green = true;
            histogram2.Location = new System.Drawing.Point(44, 308);
            histogram2.Max = 0;
            histogram2.Name = "histogram2";
            histogram2.Red = true;
            histogram2.Size = new System.Drawing.Size(312, 143);
            histogram2.TabIndex = 121;
            // 
            // trackBar2
            // 
            trackBar2.BackColor = System.Drawing.SystemColors.Control;
            trackBar2.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            trackBar2.GradientColor1 = System.Drawing.Color.Black;
            trackBar2.GradientColor2 = System.Drawing.Color.White;
            trackBar2.IsGradient = true;
            trackBar2.Location = new System.Drawing.Point(48, 212);
            trackBar2.Name = "trackBar2";
            trackBar2.Size = new System.Drawing.Size(308, 28);
            trackBar2.TabIndex = 118;
            trackBar2.SliderMouseUp += new EventHandler(trackBar2_SliderMouseUp);
            // 
            // colorAndPicker1
            // 
            colorAndPicker1.Color = System.Drawing.Color.White;
            colorAndPicker1.ColorButtonVisible = false;
            colorAndPicker1.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            colorAndPicker1.Location = new System.Drawing.Point(364, 180);
            colorAndPicker1.Margin = new Padding(5);
            colorAndPicker1.Name = "colorAndPicker1";
            colorAndPicker1.Size = new System.Drawing.Size(28, 28);
            colorAndPicker1.TabIndex = 123;
            colorAndPicker1.ColorChanged += new EventHandler(colorAndPicker1_ColorChanged);
            // 
            // colorAndPicker2
            // 
            colorAndPicker2.Color = System.Drawing.Color.White;
            colorAndPicker2.ColorButtonVisible = false;
            colorAndPicker2.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            colorAndPicker2.Location = new System.Drawing.Point(364, 212);
            colorAndPicker2.Margin = new Padding(5);
            colorAndPicker2.Name = "colorAndPicker2";
            colorAndPicker2.Size = new System.Drawing.Size(28, 28);
            colorAndPicker2.TabIndex = 122;
            colorAndPicker2.ColorChanged += new EventHandler(colorAndPicker2_ColorChanged);
            // 
            // timerHistogram
            // 
            timerHistogram.Interval = 1000;
            timerHistogram.Tick += new EventHandler(timerHistogram_Tick);
            // 
            // preview
            // 
            preview.Cursor = System.Windows.Forms.Cursors.Default;
            preview.Dock = DockStyle.Fill;
            preview.Filter = null;
            preview.Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            preview.Image = null;
            preview.Location = new System.Drawing.Point(0, 0);
            preview.Name = "preview";
            preview.Size = new System.Drawing.Size(472, 644);
            preview.TabIndex = 61;
            preview.RefreshControls += new RefreshControlsEventHandler(preview_RefreshControls);
            preview.Help += new EventHandler(preview_Help);
            preview.RefreshForm += new EventHandler(preview_RefreshForm);
            // 
            // LevelsForm
            // 
            AutoScaleBaseSize = new System.Drawing.Size(7, 20);
            ClientSize = new System.Drawing.Size(874, 644);
            Controls.Add(preview);
            Controls.Add(panel1);
            Font = new System.Drawing.Font("Segoe UI", 9.0F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            Name = "LevelsForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Levels";
            Load += new EventHandler(LevelsForm_Load);
            Resize += new EventHandler(LevelsForm_Resize);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Localizes captions and sets up the colour pickers and the preview from
        /// ToolTipForm.staticVariables.
        /// </summary>
        public void Init()
        {
            StaticVariables sv = ToolTipForm.staticVariables;
            int language = sv.language;
            colorAndPicker1.Init(sv);
            colorAndPicker2.Init(sv);
            colorAndPicker3.Init(sv);
            colorAndPicker4.Init(sv);

            cancelButton.Text = LP.Text(language, LanguageItem.CancelButton);
            btnReset.Text = LP.Text(language, LanguageItem.Reset);
            preview.Init(ToolTipForm.staticVariables, null, false);
            preview.DisableRandom();

            chkLogarithmic.Text = LP.Text(language, LanguageItem.Logarithmic);
            lblInputLevels.Text = LP.Text(language, LanguageItem.InputLevels);
            lblOutputLevels.Text = LP.Text(language, LanguageItem.OutputLevels);

            lblMin1.Text = lblMin2.Text = LP.Text(language, LanguageItem.Min);
            lblMax1.Text = lblMax2.Text = LP.Text(language, LanguageItem.Max);
        }

        public IFilter Filter
        {
            get { return preview.Filter; }
            set
            {
                filter = value;
                info = filter.GetFilterInfo();

                // Any CheckedChanged raised by the InitBoolParameter calls below runs with
                // updating set to true. Those handlers still call UpdateColor, so histogram
                // channel flags and trackbar gradients follow the loaded values.
                updating = true;
                int language = ToolTipForm.staticVariables.language;
                preview.Filter = filter;
                preview.Init(ToolTipForm.staticVariables, null, false);

                cancelButton.Text = LP.Text(language, LanguageItem.CancelButton);
                Text = filter.Name(language);

                // Parameter indices 1–5 map in order to trackBar1–trackBar5, and bool indices 1–3
                // map to the Red, Green and Blue boxes.
                info.InitIntParameter(1, language, trackBar1, false, true);
                info.InitIntParameter(2, language, trackBar2, false, true);
                info.InitIntParameter(3, language, trackBar3, false, true);
                info.InitIntParameter(4, language, trackBar4, false, true);
                info.InitIntParameter(5, language, trackBar5, false, true);
                info.InitBoolParameter(1, language, checkBox1);
                info.InitBoolParameter(2, language, checkBox2);
                info.InitBoolParameter(3, language, checkBox3);

                // Marks the current input-level settings (parameters 1 and 2) on the before
                // histogram.
                histogram1.SetInputLevels(info);

                UpdateHistogram2();
                updating = false;
            }
        }

        public Bitmap Image
        {
            set
            {
                try
                {
                    Utility.DisposeImage(ref srcImg);
                    // The copy keeps the filtered histogram independent of the bitmap given to the
                    // preview; a null value fails here and goes to the catch.
                    srcImg = (Bitmap)value.Clone();
                    preview.Image = value;

                    ImageStatistics stat = new ImageStatistics(value);
                    if (stat != null)
                    {
                        if (!stat.IsGrayscale)
                        {
                            // Per-channel arrays are filled only for colour images; Values always
                            // gets the red channel, which for a grayscale image carries the single
                            // tone curve.
                            histogram1.Max = 0;
                            histogram1.RedValues = stat.Red.Values;
                            histogram1.GreenValues = stat.Green.Values;
                            histogram1.BlueValues = stat.Blue.Values;
                        }

                        histogram1.Values = stat.Red.Values;
                    }
                    else
                        histogram1.Values = null;
                    UpdateHistogram2();
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
            }
        }

        /// <summary>
        /// Only timestamps the request and starts the timer; the real work happens in
        /// timerHistogram_Tick.
        /// </summary>
        public void UpdateHistogram2()
        {
            dateTime = DateTime.Now;
            timerHistogram.Start();
        }

        private void timerHistogram_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            // A tick does the work only if the last request is over 100 ms old. With a request at
            // t=0 and a tick at t=1000, 100 < 1000 and it runs. If another request arrives at
            // t=950, 1050 < 1000 fails, the timer stays running, and the next tick retries.
            if (dateTime.AddMilliseconds(100) < now)
            {
                dateTime = now;
                timerHistogram.Stop();
                try
                {
                    ImageStatistics stat = null;
                    if (filter != null && srcImg != null)
                    {
                        // Apply yields a new bitmap that is needed only for statistics, so it is
                        // disposed right away.
                        Bitmap b = filter.Apply(srcImg);
                        stat = new ImageStatistics(b);
                        Utility.DisposeImage(ref b);
                    }

                    if (stat != null)
                    {
                        if (!stat.IsGrayscale)
                        {
                            histogram2.Max = 0;
                            histogram2.RedValues = stat.Red.Values;
                            histogram2.GreenValues = stat.Green.Values;
                            histogram2.BlueValues = stat.Blue.Values;
                        }

                        histogram2.Values = stat.Red.Values;
                    }
                    else
                        histogram2.Values = null;
                    // Forces a repaint because the value arrays were replaced.
                    histogram2.Invalidate();
                }
                catch (Exception ex)
                {
                    MyMsgBox.ErrorBoxDev(this, ex);
                }
            }
        }

        private void LevelsForm_Load(object sender, EventArgs e)
        {
            ResizeForm();
        }

        private void ResizeForm()
        {
            if (WindowState == FormWindowState.Minimized)
                return;

            // Centres the button strip in panel1 and pins it to the bottom. With widths 402 and
            // 326, Left = 38 and Top = 644 − 46 = 598.
            panel2.Left = (panel1.Width - panel2.Width)/2;
            panel2.Top = panel1.Bottom - panel2.Height;
        }

        private void preview_RefreshForm(object sender, EventArgs e)
        {
            Refresh();
        }

        private void LevelsForm_Resize(object sender, EventArgs e)
        {
            ResizeForm();
        }

        private void chkLog_CheckedChanged(object sender, EventArgs e)
        {
            histogram1.LogView = histogram2.LogView = chkLogarithmic.Checked;
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            info.SetBoolParameter(this, preview, updating, 1, checkBox1.Checked);
            UpdateColor(1);
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            info.SetBoolParameter(this, preview, updating, 2, checkBox2.Checked);
            UpdateColor(2);
        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            info.SetBoolParameter(this, preview, updating, 3, checkBox3.Checked);
            UpdateColor(3);
        }

        private void UpdateColor(int index)
        {
            if (index == 1)
            {
                // Histogram channel visibility follows the check box for the channel that changed.
                histogram1.Red = histogram2.Red = checkBox1.Checked;
            }
            else if (index == 2)
            {
                histogram1.Green = histogram2.Green = checkBox2.Checked;
            }
            else if (index == 3)
            {
                histogram1.Blue = histogram2.Blue = checkBox3.Checked;
            }

            MyTrackbar a, b, c;
            a = trackBar1;
            b = trackBar2;
            c = trackBar4;
            // The gradient end colour of the four level trackbars (not gamma) shows the active
            // channels. For example, Red+Blue gives (255,0,255), and no channel gives black.
            trackBar5.GradientColor2 = c.GradientColor2 = b.GradientColor2 = a.GradientColor2 =
                Color.FromArgb(checkBox1.Checked ? 255 : 0,
                checkBox2.Checked ? 255 : 0, checkBox3.Checked ? 255 : 0);

            UpdateHistogram2();
        }

        private void trackBar1_SliderMouseUp(object sender, EventArgs e)
        {
            trackBar1_SliderMouseUp();
        }

        private void trackBar2_SliderMouseUp(object sender, EventArgs e)
        {
            trackBar2_SliderMouseUp();
        }

        private void trackBar3_SliderMouseUp(object sender, EventArgs e)
        {
            trackBar3_SliderMouseUp();
        }

        private void trackBar4_SliderMouseUp(object sender, EventArgs e)
        {
            trackBar4_SliderMouseUp();
        }

        /// <summary>
        /// Parameterless overloads let the colour pickers reuse the same update after setting Value
        /// in code. Parameters 1 and 2 also move the input markers on histogram1.
        /// </summary>
        private void trackBar1_SliderMouseUp()
        {
            info.SetIntParameter(this, preview, updating, 1, trackBar1.Value, false);

            histogram1.SetInputLevels(info);
            UpdateHistogram2();
        }

        private void trackBar2_SliderMouseUp()
        {
            info.SetIntParameter(this, preview, updating, 2, trackBar2.Value, false);

            histogram1.SetInputLevels(info);
            UpdateHistogram2();
        }

        private void trackBar3_SliderMouseUp()
        {
            info.SetIntParameter(this, preview, updating, 3, trackBar3.Value, false);
            UpdateHistogram2();
        }

        private void trackBar4_SliderMouseUp()
        {
            info.SetIntParameter(this, preview, updating, 4, trackBar4.Value, false);
            UpdateHistogram2();
        }

        private void trackBar5_SliderMouseUp(object sender, EventArgs e)
        {
            // No parameterless form exists for trackBar5, so colorAndPicker_ColorChanged calls
            // this handler directly with EventArgs.Empty.
            info.SetIntParameter(this, preview, updating, 5, trackBar5.Value, false);
            UpdateHistogram2();
        }

        private void colorAndPicker1_ColorChanged(object sender, EventArgs e)
        {
            colorAndPicker_ColorChanged(colorAndPicker1.Color, 1);
        }

        private void colorAndPicker2_ColorChanged(object sender, EventArgs e)
        {
            colorAndPicker_ColorChanged(colorAndPicker2.Color, 2);
        }

        private void colorAndPicker3_ColorChanged(object sender, EventArgs e)
        {
            colorAndPicker_ColorChanged(colorAndPicker3.Color, 3);
        }

        private void colorAndPicker4_ColorChanged(object sender, EventArgs e)
        {
            colorAndPicker_ColorChanged(colorAndPicker4.Color, 4);
        }

        /// <summary>
        /// Turns a picked colour into one level by averaging the components of the channels enabled
        /// in info, then applies it as if the slider had been released. For (200,100,50) with Red
        /// and Blue on, (200+50)/2 = 125. With no channel on, nothing changes. Index 3 and 4 target
        /// the output trackbars 4 and 5.
        /// </summary>
        private void colorAndPicker_ColorChanged(Color color, int index)
        {
            int colorSum = 0;
            int colorCount = 0;
            if (info.Bool1)
            {
                colorSum += color.R;
                colorCount++;
            }

            if (info.Bool2)
            {
                colorSum += color.G;
                colorCount++;
            }

            if (info.Bool3)
            {
                colorSum += color.B;
                colorCount++;
            }

            if (colorCount == 0)
            {
            }
            else if (index == 1)
            {
                trackBar1.Value = colorSum / colorCount;
                trackBar1_SliderMouseUp();
            }
            else if (index == 2)
            {
                trackBar2.Value = colorSum / colorCount;
                trackBar2_SliderMouseUp();
            }
            else if (index == 3)
            {
                trackBar4.Value = colorSum / colorCount;
                trackBar4_SliderMouseUp();
            }
            else if (index == 4)
            {
                trackBar5.Value = colorSum / colorCount;
                trackBar5_SliderMouseUp(this, EventArgs.Empty);
            }
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            preview.Reload();
        }

        private void preview_Help(object sender, EventArgs e)
        {
            // Uses the field, so this needs the Filter setter to have run.
            FormMain.ShowHelp(filter.GetEffectType());
        }

        private void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
        {
            // Assigning the getter's value back re-runs the setter, reloading every control and
            // both histograms from the filter's current parameters.
            Filter = Filter;
        }

        void preview_RandomValues(object sender, EventArgs e)
        {
        }
    }
}
