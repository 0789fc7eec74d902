/*
 * Shows a drop-down of picture-frame styles in which each item is drawn as a thumbnail: a blank
 * white image passed through the assigned PictureFrame at that item's index. Thumbnails are built
 * the first time an item is drawn and then cached per index, all from one shared blank base image.
 * Choosing an item sets the frame's Index and raises SelectedIndexChanged. The PictureFrame must
 * be assigned before items can draw; until then DrawItem draws nothing.
 */
namespace PopArtLibrary
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    public class PictureFrameControl : UserControl
    {
        /// <summary>
        /// One cached thumbnail per frame index, sized to PictureFrame.FRAME_COUNT; an entry stays
        /// null until its item is first drawn.
        /// </summary>
        private Bitmap[] frameImg;
        private ComboBox cmbFrame;

        public event EventHandler SelectedIndexChanged;

        #region Private Variables

        private PictureFrame pictureFrame = null;

        /// <summary>
        /// Blank base image, created at the inset size of the first item drawn and reused for every
        /// later thumbnail.
        /// </summary>
        private Bitmap thumbImg = null;

        /// <summary>
        /// While true, the selection handler neither touches the frame's Index nor raises
        /// SelectedIndexChanged.
        /// </summary>
        private bool updating = false;

        private IContainer components = null;

        #endregion

        #region Constructor & Destructor

        public PictureFrameControl()
        {
            InitializeComponent();

            new RenleZa.SortTabIndex().Sort(this);

            this.frameImg = new Bitmap[PictureFrame.FRAME_COUNT];

            for (int i = 0; i < PictureFrame.FRAME_COUNT; ++i)
            {
                cmbFrame.Items.Add(i.ToString());
            }

            // Guards the initial selection so it is not treated as a user choice.
            updating = true;
            cmbFrame.SelectedIndex = 0;
            updating = false;
        }

        #endregion

        #region Public Properties

        public PictureFrame PictureFrame
        {
            set
            {
                this.pictureFrame = value;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return cmbFrame.SelectedIndex;
            }
            set
            {
                cmbFrame.SelectedIndex = value;
            }
        }

        #endregion

        #region Event Handlers

        private void cmbFrame_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (pictureFrame == null || e.Index == -1) return;

            try
            {
                // Index is set to the item being drawn before Apply builds its thumbnail, and the
                // shared PictureFrame keeps that index once drawing ends.
                pictureFrame.Index = e.Index;
                // Insets the item by 4 pixels per side; with bounds 152x120 this gives 144x112.
                Rectangle rect = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + 4, e.Bounds.Width - 8, e.Bounds.Height - 8);

                if (frameImg[e.Index] == null)
                {
                    // The base is sized only once, so items with other bounds still reuse the
                    // first size.
                    if (thumbImg == null) thumbImg = RenleZa.MyImage.NewImage(rect.Width, rect.Height, Color.White, 180, 180);
                    frameImg[e.Index] = pictureFrame.Apply(thumbImg);
                }

                // Shrinks the target to the thumbnail's size and centres it in the inset; an inset
                // width of 144 with a 100-wide image gives X = bounds.X + 4 + 22.
                rect.Width = Math.Min(rect.Width, frameImg[e.Index].Width);
                rect.Height = Math.Min(rect.Height, frameImg[e.Index].Height);
                rect.X = e.Bounds.X + 4 + (e.Bounds.Width - 8 - rect.Width) / 2;
                rect.Y = e.Bounds.Y + 4 + (e.Bounds.Height - 8 - rect.Height) / 2;

                e.Graphics.DrawImage(frameImg[e.Index], rect, 0, 0, frameImg[e.Index].Width, frameImg[e.Index].Height, GraphicsUnit.Pixel);
            }
            catch (Exception ex) { RenleZa.MyMsgBox.ErrorBoxDev(this, ex); }
        }

        private void cmbFrame_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updating) return;

            try
            {
                if (pictureFrame != null)
                {
                    // Index follows the selection before the event is raised, so handlers already
                    // see the new index.
                    pictureFrame.Index = cmbFrame.SelectedIndex;
                }
                RenleZa.Utility.RaiseEvent(this, this.SelectedIndexChanged);
            }
            catch (Exception ex) { RenleZa.MyMsgBox.ErrorBoxDev(this, ex); }
        }

        private void PictureFrameControl_Resize(object sender, EventArgs e)
        {
            // Keeps the combo box as wide as the control's client area.
            cmbFrame.Width = ClientRectangle.Width;
        }

        #endregion

        #region Vitual Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Forms Designer generated code

        /// <summary>
        /// ItemHeight 120 with OwnerDrawFixed sets the bounds height each DrawItem call receives.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbFrame = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            this.cmbFrame.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbFrame.IntegralHeight = false;
            this.cmbFrame.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFrame.ItemHeight = 120;
            this.cmbFrame.Location = new System.Drawing.Point(0, 0);
            this.cmbFrame.MaxDropDownItems = 6;
            this.cmbFrame.Name = "cmbFrame";
            this.cmbFrame.Size = new System.Drawing.Size(152, 126);
            this.cmbFrame.TabIndex = 86;
            this.cmbFrame.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbFrame_DrawItem);
            this.cmbFrame.SelectedIndexChanged += new System.EventHandler(this.cmbFrame_SelectedIndexChanged);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.cmbFrame);
            this.Name = "PictureFrameControl";
            this.Size = new System.Drawing.Size(162, 137);
            this.Resize += new System.EventHandler(this.PictureFrameControl_Resize);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
