using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen.Controls
{
    /// <summary>
    /// A one-line effect picker: a list of effects, a button that shuffles the effect's settings
    /// and a small preview of the effect on Image. SetImage asks the owner for an image before a
    /// preview when none is set; FilterChanged tells it the effect or its settings changed.
    /// </summary>
    public class EffectControl : UserControl
    {
        private static readonly EffectType[] effects = new EffectType[] {
            EffectType.GaussianBlur, EffectType.Sharpen, EffectType.UnsharpMask, EffectType.BrightnessContrast, EffectType.Hue,
            EffectType.Halftone, EffectType.Dots, EffectType.NeonArt, EffectType.Lichtenstein, EffectType.Photobend, EffectType.Median };

        private ComboBox comboEffect;
        private Button buttonRandom;
        private PictureBox picPreview;
        private PopArtLibrary.FilterCollection filterCollection = new PopArtLibrary.FilterCollection();
        private Bitmap image;
        private bool updating;

        public event EventHandler FilterChanged;
        public event EventHandler SetImage;

        public EffectControl()
        {
            comboEffect = new ComboBox();
            comboEffect.DropDownStyle = ComboBoxStyle.DropDownList;
            comboEffect.Location = new Point(0, 2);
            comboEffect.Width = 200;
            comboEffect.SelectedIndexChanged += new EventHandler(comboEffect_SelectedIndexChanged);
            buttonRandom = new Button();
            buttonRandom.Text = "?";
            buttonRandom.Location = new Point(204, 0);
            buttonRandom.Size = new Size(28, 26);
            buttonRandom.Click += new EventHandler(buttonRandom_Click);
            picPreview = new PictureBox();
            picPreview.Location = new Point(236, 0);
            picPreview.Size = new Size(40, 26);
            picPreview.SizeMode = PictureBoxSizeMode.Zoom;
            Controls.Add(comboEffect);
            Controls.Add(buttonRandom);
            Controls.Add(picPreview);
        }

        /// <summary>
        /// Fills the list in the program's language and selects row index (-1 selects none).
        /// </summary>
        public void Init(int index)
        {
            updating = true;
            int language = ToolTipForm.staticVariables.language;
            comboEffect.Items.Clear();
            for (int i = 0; i < effects.Length; i++)
            {
                comboEffect.Items.Add(LP.Name(language, effects[i]));
            }
            comboEffect.SelectedIndex = Math.Min(index, effects.Length - 1);
            updating = false;
        }

        /// <summary>
        /// As Init(index), but selects effectType when the list holds it.
        /// </summary>
        public void Init(int index, EffectType effectType)
        {
            int i = Array.IndexOf(effects, effectType);
            Init(i >= 0 ? i : index);
        }

        /// <summary>
        /// The selected effect with its current settings, or null when none is selected.
        /// </summary>
        public IFilter Filter
        {
            get
            {
                if (comboEffect.SelectedIndex < 0)
                {
                    return null;
                }
                return filterCollection.GetFilter(effects[comboEffect.SelectedIndex]);
            }
        }

        public Bitmap Image
        {
            get { return image; }
            set { image = value; }
        }

        public void RandomValues()
        {
            IFilter filter = Filter;
            if (filter != null)
            {
                filter.RandomValues();
            }
        }

        /// <summary>
        /// Shows the selected effect on a small copy of Image.
        /// </summary>
        public void Preview()
        {
            IFilter filter = Filter;
            if (picPreview.Image != null)
            {
                picPreview.Image.Dispose();
                picPreview.Image = null;
            }
            if (filter == null || image == null)
            {
                return;
            }
            try
            {
                using (Bitmap thumb = MyImage.CreateThumbnail(image, picPreview.Width * 2, picPreview.Height * 2))
                {
                    picPreview.Image = filter.Apply(thumb);
                }
            }
            catch (Exception e)
            {
                MyMessageBox.ErrorBoxDev(e);
            }
        }

        private void Changed()
        {
            if (updating)
            {
                return;
            }
            if (image == null)
            {
                Util.RaiseEvent(this, SetImage);
            }
            else
            {
                Preview();
            }
            Util.RaiseEvent(this, FilterChanged);
        }

        private void comboEffect_SelectedIndexChanged(object sender, EventArgs e)
        {
            Changed();
        }

        private void buttonRandom_Click(object sender, EventArgs e)
        {
            RandomValues();
            Changed();
        }
    }
}
