/*
 * A user control that wraps an owner-drawn drop-down listing PictureFrame.FRAME_COUNT frame
 * styles. Each item is drawn as a preview of the assigned PictureFrame applied to a shared white
 * thumbnail, and each preview is rendered on first draw and cached by index. Choosing an item sets
 * pictureFrame.Index and raises SelectedIndexChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using RenleZa;


namespace PopArtLibrary
{
    public partial class PictureFrameControl : UserControl
    {
        PictureFrame pictureFrame;
        public event EventHandler SelectedIndexChanged;
        Bitmap[] frameImg;
        Bitmap thumbImg;
        /// <summary>
        /// Set while the constructor selects the first item, so the handler neither touches
        /// pictureFrame nor raises SelectedIndexChanged.
        /// </summary>
        bool updating = false;


        #region Constructors

        public PictureFrameControl()
        {
            InitializeComponent();

            new SortTabIndex().Sort(this);

            frameImg = new Bitmap[PictureFrame.FRAME_COUNT];
            for (int i = 0; i < PictureFrame.FRAME_COUNT; i++)
            {
                cmbFrame.Items.Add(i.ToString());
            }

            updating = true;
            cmbFrame.SelectedIndex = 0;
            updating = false;
        }

        #endregion

        #region Properties

        public PictureFrame PictureFrame
        {
            set { pictureFrame = value; }
        }

        public int SelectedIndex
        {
            get { return cmbFrame.SelectedIndex; }
            set { cmbFrame.SelectedIndex = value; }
        }
        #endregion

        private void cmbFrame_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (pictureFrame == null || e.Index == -1)
                return;

            try
            {
                // Drawing switches the shared PictureFrame to this item's index to render its
                // preview, so afterwards Index holds the last drawn item rather than the
                // selection.
                pictureFrame.Index = e.Index;

                Rectangle rect = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + 4, e.Bounds.Width - 8, e.Bounds.Height - 8);

                if (frameImg[e.Index] == null)
                {
                    // One thumbnail, sized from the first drawn item's inset bounds, serves every
                    // preview.
                    if (thumbImg == null)
                        thumbImg = MyImage.NewImage(rect.Width, rect.Height, Color.White, 180, 180);

                    frameImg[e.Index] = pictureFrame.Apply(thumbImg);
                }

                rect.Width = Math.Min(rect.Width, frameImg[e.Index].Width);
                rect.Height = Math.Min(rect.Height, frameImg[e.Index].Height);

                // Centres the preview inside the bounds inset by 4 pixels: with bounds 152 wide
                // and a preview 100 wide, X = 4 + (144 - 100) / 2 = 26 past the bounds' left edge.
                rect.X = e.Bounds.X + 4 + (e.Bounds.Width - 8 - rect.Width) / 2;
                rect.Y = e.Bounds.Y + 4 + (e.Bounds.Height - 8 - rect.Height) / 2;

                e.Graphics.DrawImage(frameImg[e.Index], rect, 0, 0,
                    frameImg[e.Index].Width, frameImg[e.Index].Height, GraphicsUnit.Pixel);
            }
            catch (Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        private void cmbFrame_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updating)
                return;

            try
            {
                // Re-applies the chosen index, which drawing may have changed.
                if (pictureFrame != null)
                    pictureFrame.Index = cmbFrame.SelectedIndex;

                Utility.RaiseEvent(this, SelectedIndexChanged);
            }
            catch (Exception exc)
            {
                MyMsgBox.ErrorBoxDev(this, exc);
            }
        }

        private void PictureFrameControl_Resize(object sender, EventArgs e)
        {
            cmbFrame.Width = this.ClientRectangle.Width;
        }
    }
}
