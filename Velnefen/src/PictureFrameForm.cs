/*
 * A dialog that lets the user choose one of a set of picture frames for a PictureFrame filter and
 * shows the result in a Preview control that fills most of the window. Assigning Filter binds the
 * filter to both the frame picker and the preview. A change in the picker, a random pick requested
 * by the preview, or activation of the form then re-runs the preview. The updating flag stops the
 * picker's change event from writing back while the form sets the index itself. Init loads the
 * language text and sets up the preview from shared static settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;
using PopArtLibrary;


namespace Velnefen
{
	public class PictureFrameForm : Form
	{
        public PictureFrame filter;

        /// <summary>
        /// True while the form sets the picker's index itself, so
        /// pictureFrameControl_SelectedIndexChanged ignores the event that follows instead of
        /// writing the index back and refreshing a second time.
        /// </summary>
        private bool updating;
        /// <summary>
        /// Stays at -1 until Init copies the shared language setting.
        /// </summary>
        int language = -1;

        private Panel panel1;
        private Button cancelButton;
        private Button okButton;
        private Preview preview;
        private PictureFrameControl pictureFrameControl;
        private Container components = null;



        // ######################  CONSTRUCTOR  FORM-INIT-LOAD-RESIZE  ####################


        public PictureFrameForm()
        {
            InitializeComponent();   // Required for Windows Form Designer support
            new SortTabIndex().Sort(this);
            Utility.SetWindowSize(this, false);
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.pictureFrameControl = new PictureFrameControl();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.preview = new Preview();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.pictureFrameControl);
            this.panel1.Controls.Add(this.okButton);
            this.panel1.Controls.Add(this.cancelButton);
            this.panel1.Dock = DockStyle.Right;
            this.panel1.Location = new Point(620, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(224, 566);
            this.panel1.TabIndex = 58;
            //
            // pictureFrameControl
            //
            this.pictureFrameControl.Location = new Point(8, 8);
            this.pictureFrameControl.Name = "pictureFrameControl";
            this.pictureFrameControl.SelectedIndex = -1;
            this.pictureFrameControl.Size = new Size(206, 135);
            this.pictureFrameControl.TabIndex = 0;
            this.pictureFrameControl.SelectedIndexChanged += new EventHandler(this.pictureFrameControl_SelectedIndexChanged);
            //
            // okButton
            //
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.ForeColor = SystemColors.ControlText;
            this.okButton.Location = new Point(8, 148);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(100, 28);
            this.okButton.TabIndex = 63;
            this.okButton.Text = "OK";
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.ForeColor = SystemColors.ControlText;
            this.cancelButton.Location = new Point(116, 148);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(100, 28);
            this.cancelButton.TabIndex = 64;
            this.cancelButton.Text = "Cancel";
            //
            // preview
            //
            this.preview.Cursor = Cursors.Default;
            this.preview.Dock = DockStyle.Fill;
            this.preview.Filter = null;
            this.preview.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.preview.Image = null;
            this.preview.Location = new Point(0, 0);
            this.preview.Name = "preview";
            this.preview.Size = new Size(620, 566);
            this.preview.TabIndex = 61;
            this.preview.RefreshControls += new RefreshControlsEventHandler(this.preview_RefreshControls);
            this.preview.Help += new EventHandler(this.preview_Help);
            this.preview.RandomValues += new EventHandler(this.preview_RandomValues);
            this.preview.RefreshForm += new EventHandler(this.preview_RefreshForm);
            //
            // PictureFrameForm
            //
            this.AutoScaleBaseSize = new Size(7, 20);
            this.ClientSize = new Size(844, 566);
            this.Controls.Add(this.preview);
            this.Controls.Add(this.panel1);
            this.Font = new Font("Segoe UI", 9F);
            this.Name = "PictureFrameForm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Picture Frame";
            this.Activated += new EventHandler(this.PictureFrameForm_Activated);
            this.Load += new EventHandler(this.PictureFrameForm_Load);
            this.Resize += new EventHandler(this.PictureFrameForm_Resize);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }



        public void Init()
        {
            language = ToolTipForm.staticVariables.language;

            cancelButton.Text = LP.Text(language, LanguageItem.Button_Cancel);
			 
			preview.Init(ToolTipForm.staticVariables, FormMain.randomImagesForm, true);

			Text = LP.Name(language, EffectType.PICTURE_FRAME);
		}



        /// <summary>
        /// Connect the preview control to the effect filter
        /// </summary>
        public IFilter Filter
        {
            set
            {
                // Any filter that is not a PictureFrame throws InvalidCastException here; null
                // passes the cast but then fails at filter.Index.
                filter = (PictureFrame)value;
                this.pictureFrameControl.PictureFrame = filter;

                // The picker's change event is ignored during this assignment; the preview is
                // refreshed once at the end instead.
                updating = true;
                this.pictureFrameControl.SelectedIndex = filter.Index;
                updating = false;

                preview.Filter = (IFilter) filter;
                RefreshFilter();
            }

            get
            {
                return filter;
            }
        }



        void RefreshFilter()
        {
            preview.RefreshFilter();
        }



        public Bitmap Image
        {
            set
            {
                Bitmap image = (Bitmap)value;
                preview.Image = image;
            }
        }



        void preview_Help(object sender, EventArgs e)
        {
            FormMain.ShowHelp(EffectType.PICTURE_FRAME);
        }



        private void PictureFrameForm_Load(object sender, EventArgs e)
        {
            ResizeForm();
        }



        private void ResizeForm()
        {
        }



        void preview_RandomValues(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;         
            updating = true;

			try
			{
				Random rand = new Random();
				// Assigns one random frame index to both the filter and the picker; updating keeps
				// the picker's event from refreshing again.
				filter.Index = pictureFrameControl.SelectedIndex = Utility.Rand(rand, PictureFrame.FRAME_COUNT);
				RefreshFilter();
			}
			catch (Exception e2)
			{
				MyMsgBox.ErrorBoxDev(this, e2);
			}
  
            // Runs after the catch as well, so the flag and cursor are reset whether or not the
            // refresh failed.
            updating = false;
            this.Cursor = Cursors.Default;
        }



        void preview_RefreshForm(object sender, EventArgs e)
        {
            this.Refresh();
        }



        private void PictureFrameForm_Resize(object sender, EventArgs e)
        {
            ResizeForm();
        }



        void preview_RefreshControls(object sender, RefreshControlsEventArgs e)
        {
            // Reassigning the property re-runs its setter, which resyncs the picker's index and
            // the preview with the filter's current state.
            Filter = Filter;
        }



        private void PictureFrameForm_Activated(object sender, EventArgs e)
        {
            RefreshFilter();
        }



        private void pictureFrameControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skip events raised by the form's own index assignments.
            if (updating)
                return;
            filter.Index = pictureFrameControl.SelectedIndex;
            RefreshFilter();
        }
 


    }
}
