using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen.Controls
{
    /// <summary>
    /// The animation panel: the frame strip, a scroll bar for strips wider than the panel, a
    /// play/stop button and the number of the current frame.
    /// </summary>
    public class AnimationControl : UserControl
    {
        public FramesControl framesControl;
        private HScrollBar scrollBar;
        private Button buttonPlay;
        private Label labelFrame;
        private bool updating;

        public AnimationControl()
        {
            buttonPlay = new Button();
            buttonPlay.Text = ">";
            buttonPlay.Size = new Size(32, 24);
            buttonPlay.Location = new Point(2, 2);
            buttonPlay.Click += new EventHandler(buttonPlay_Click);
            labelFrame = new Label();
            labelFrame.Location = new Point(38, 6);
            labelFrame.AutoSize = true;
            scrollBar = new HScrollBar();
            scrollBar.Dock = DockStyle.Bottom;
            scrollBar.ValueChanged += new EventHandler(scrollBar_ValueChanged);
            framesControl = new FramesControl();
            framesControl.Location = new Point(0, 28);
            framesControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            framesControl.AnimationControl = this;
            Controls.Add(framesControl);
            Controls.Add(scrollBar);
            Controls.Add(buttonPlay);
            Controls.Add(labelFrame);
            Size = new Size(400, 150);
            framesControl.Size = new Size(ClientSize.Width, ClientSize.Height - 28 - scrollBar.Height);
        }

        /// <summary>
        /// Playback stopped: the button offers to play again.
        /// </summary>
        public void AnimationStop()
        {
            buttonPlay.Text = ">";
        }

        /// <summary>
        /// Shows the number of the current frame.
        /// </summary>
        public void IndexChanged()
        {
            labelFrame.Text = (framesControl.Index + 1).ToString() + " / " + framesControl.Count.ToString();
        }

        /// <summary>
        /// Fits the scroll bar to the frames that do not fit in the strip.
        /// </summary>
        public void SetScrollBar()
        {
            updating = true;
            framesControl.GetScrollInfo();
            scrollBar.Visible = framesControl.Maximum > 0;
            scrollBar.Maximum = framesControl.Maximum;
            scrollBar.LargeChange = 1;
            scrollBar.Value = Math.Min(framesControl.Scroll, framesControl.Maximum);
            IndexChanged();
            updating = false;
        }

        private void scrollBar_ValueChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            framesControl.Scroll = scrollBar.Value;
            framesControl.Invalidate();
        }

        private void buttonPlay_Click(object sender, EventArgs e)
        {
            bool play = buttonPlay.Text == ">";
            if (framesControl.Play(play))
            {
                buttonPlay.Text = "||";
            }
        }
    }
}
