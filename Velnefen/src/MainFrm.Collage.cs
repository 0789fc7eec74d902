using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;
using PopArtLibrary;
using CollageMaker;

namespace Velnefen
{
    public partial class FormMain
    {
        #region Collage

        /// <summary>
        /// Collage mode: collageControl covers the canvas and shows the open images (at most
        /// Collage.MAX_PHOTOS) in a template. Effects go to the photo last clicked, through
        /// AddCollageEffectBitmap; the Warhol dialog works on the collage from its Collage tab.
        /// The collage command enters the mode and, given again, makes the collage a document.
        /// </summary>
        private CollageControl collageControl = null;
        private bool isCollage = false;

        /// <summary>
        /// Also kept in staticVariables.isCollage, which the effect dialogs read.
        /// </summary>
        public bool IsCollage
        {
            get { return isCollage; }
        }

        /// <summary>
        /// The photo effects in collage mode work on.
        /// </summary>
        private Bitmap CollagePhoto
        {
            get { return collageControl.effectPhoto[collageControl.CurrentPhoto]; }
        }

        public void AddCollageEffectBitmap(IFilter filter, Bitmap bm, Bitmap mask, bool addToHistory)
        {
            filter.IsPreview(false);
            collageControl.AddEffectBitmap(filter.Apply(bm), collageControl.CurrentPhoto, true);
        }

        /// <summary>
        /// The commands the collage takes; false for every other one.
        /// </summary>
        private bool CollageCommand(EffectType effectType)
        {
            if (effectType == EffectType.PhotoCollage)
            {
                if (IsCollage)
                    CollageToDocument(effectType);
                else if (doc != null)
                    CollageStart();
                return true;
            }
            if (!IsCollage || effectType != EffectType.VelnefenWarhol || doc == null)
                return false;
            VelnefenWarholForm f = new VelnefenWarholForm(this, staticVariables, ShowHelp, false);
            f.Init(true, collageControl, images, imageNames, GetBasicWarhol(0), doc.GetBasicWarhol(0), doc.Path);
            f.Image = CollagePhoto;
            // The dialog renders the photos again from copies of them; on cancel the copies come back.
            if (f.ShowDialog(this) != DialogResult.OK)
                for (int i = 0; i < Collage.MAX_PHOTOS; i++)
                    if (collageControl.GetWarholSource(i) != null)
                        collageControl.AddEffectBitmap(MyImage.Clone(collageControl.GetWarholSource(i)), i, true);
            f.Dispose();
            collageControl.Invalidate();
            return true;
        }

        private void CollageStart()
        {
            if (collageControl == null)
            {
                collageControl = new CollageControl();
                collageControl.Dock = DockStyle.Fill;
                workspace.Parent.Controls.Add(collageControl);
                collageControl.BringToFront();
            }
            Bitmap[] bms = images;
            for (int i = 0; i < Collage.MAX_PHOTOS; i++)
                collageControl.AddEffectBitmap(i < bms.Length ? bms[i] : null, i, true);
            collageControl.PhotoCount = bms.Length;
            collageControl.ResetCollage();
            collageControl.Visible = isCollage = staticVariables.isCollage = true;
        }

        /// <summary>
        /// The collage becomes an image of its own, twice as wide as the largest photo side (at
        /// most 2000 pixels) in the collage's aspect ratio, as the Warhol dialog renders it.
        /// </summary>
        private void CollageToDocument(EffectType effectType)
        {
            int side = 0;
            foreach (Bitmap photo in collageControl.effectPhoto)
                if (photo != null)
                    side = Math.Max(side, Math.Max(photo.Width, photo.Height));
            Size a = collageControl.GetAspectRatio();
            int w = Math.Min(2000, 2 * side);
            Bitmap bm = MyImage.NewImage(w, a.Height * w / a.Width, 180f, 180f);
            collageControl.DrawBitmap(bm);
            collageControl.Visible = isCollage = staticVariables.isCollage = false;
            AddDocument(new Document(this, "", bm), effectType);
        }

        #endregion
    }
}
