/*
 * Declares what every filter offers: Init, Clone and Dispose, Open and Save, Undo and Redo,
 * parameters read by index with names per language, several Apply forms and two Draw forms, and
 * getters and setters for size, shape and brush. The main window passes filters to the Document to
 * apply, and keeps the last one through SetLastFilter.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Velnefen;

namespace RenleZa
{
    /// <summary>
    /// IFilter interface
    /// </summary>
    public interface IFilter
    {
        void Init();
        void Dispose();
        IFilter Clone();

        //File stuff
        void Open(string file);
        void Open(int index);
        string Save();

        //Common filter interface
        FilterInfo GetFilterInfo();
        void Undo();
        void Redo();
        bool DefaultValues();
        void RandomValues();
        int GetParamCount();
        int GetParamMainIndex();
        void SetParam(int index);
        string GetParamName(int language, int index);
        /// <summary>
        /// The Apply forms differ in how the image comes back: returned from one source, returned
        /// from two sources with two ints, written with an original image passed alongside and no
        /// result, or replaced through a ref parameter.
        /// </summary>
        Bitmap Apply(Bitmap srcImg);

        Bitmap Apply(Bitmap srcImg, Document doc, Velnefen.LayerNode aNode, bool antialias, bool useGraphics, bool invert);

        Bitmap Apply(Bitmap srcImg1, Bitmap srcImg2, int par1, int par2);
        void Apply(Bitmap srcImg, Bitmap orgImg);
        void Apply(ref Bitmap srcImg);
        /// <summary>
        /// Both Draw forms take the target Graphics, a layout rectangle, a path and a rotation
        /// angle. The longer one adds a first rectangle and update and thumbnail flags.
        /// </summary>
        void Draw(Graphics g, RectangleF layoutRectangle0, RectangleF layoutRectangle, bool update, bool isThumb, GraphicsPath layoutGraphicsPath, float rotationAngle);
        void Draw(Graphics g, RectangleF layoutRectangle, GraphicsPath layoutGraphicsPath, float rotationAngle);

        void IsPreview(bool preview);
        void ScaleFilter(float aScale, int par1);
        void ScaleBack();
        string Name(int language);
        EffectType GetEffectType();

        int PresetCount();

        int GetWidth();
        void SetWidth(int width);
        int GetHeight();
        void SetHeight(int height);
        ShapeType GetShapeType();
        void SetShapeType(ShapeType shapeType);
        int GetBrushIndex();
        void SetBrushIndex(int index);
        bool GetBrushInvert();
        void SetBrushInvert(bool invert);

        /// <summary>
        /// Layer export, clip art, the effect brush and the online data path.
        /// </summary>
        void ExportLayers(bool exportLayers);
        List<LayerInfo> GetLayerInfo(int language);
        void SetClipArtItems(List<ClipArtItem> clipArtItems, int index);
        EffectBrushType GetEffectBrushType();
        void IsOnline(bool isOnline);
        void ServerPath(string serverPath);
    }
}
