/*
 * Gathers the library's shared settings: a node limit, relative image paths written with leading
 * backslashes, embedded resource names and folder prefixes, a grid color, and the crack and wall
 * file lists. The static Bitmap properties each pass a full resource name to FromResource.
 * FromResource resolves that name against the executing assembly through MyImage.FromResource.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using RenleZa;

namespace PopArtLibrary
{
    public class MySettings
    {
        public MySettings() { }

        #region Constants

        public const int MAX_NODES = 5000;

        public const string WARHOL_SIGNATURE_FILE = @"\Resources\Images\warhol-signature.png";

        public const string CAR_FILE = "PopArtLibrary.Resources.VelnefenWarhol.car";

        /// <summary>
        /// Ends with a dot, so it works as a prefix: appending "che.bmp" gives exactly the name the
        /// Che property loads.
        /// </summary>
        public const string ANDYWARHOL_FOLDER = "PopArtLibrary.Resources.VelnefenWarhol.";

        public const string CLOTHES_PEG_FILE = @"\Resources\Images\clothes-peg.png";

        public const string PUSHPIN1_FILE = @"\Resources\Images\pushpin1.png";

        public const string PUSHPIN2_FILE = @"\Resources\Images\pushpin2.png";

        public const string STICKER1_FILE = @"\Resources\Images\sticker1.png";

        public const string STICKER2_FILE = @"\Resources\Images\sticker2.png";

        public const string STAMP_FILE = @"\Resources\Images\stamp.png";

        public const string TRIANGULAR_STAMP_FILE = @"\Resources\Images\triangular-stamp.png";

        public const string ENVELOPE_FILE = @"\Resources\Images\envelope.png";

        public const string DOLLAR_BILL_FILE = @"\Resources\Images\100-Dollar-Bill.jpg";

        public const string DOLLAR_BILL_MASK = @"\Resources\Images\100-Dollar-Bill-mask.png";

        public const string FRAME_FILE = "PopArtLibrary.Resources.Frames.WRM";

        public const string TEXTURES_PATH = "PopArtLibrary.Resources.Textures.";

        /// <summary>
        /// The value ends in a space, so any appended text follows "Graphic " directly; trimming it
        /// would change every name built from it.
        /// </summary>
        public const string PATTERN_FILE = "PopArtLibrary.Resources.Patterns.Graphic ";

        public const int ANIMATION_DEFAULT_DURATION = 200;

        /// <summary>
        /// Color cannot be const, so this and the lists below are mutable static fields shared by
        /// all users of the class.
        /// </summary>
        public static Color GRID_COLOR = Color.Gray;

        #region Painting frames

        /// <summary>
        /// Must equal the number of entries in CRACK_FILES (6 here); both are mutable, and nothing
        /// here keeps them in step.
        /// </summary>
        public static int CRACK_COUNT = 6;

        public static string CRACK_PATH = @"\Resources\Cracks\";

        public static string[] CRACK_FILES = new string[] {
            "crack1.jpg", "crack2.jpg", "crack3.jpg", "crack4.jpg", "crack5.jpg", "crack6.jpg"
            };

        /// <summary>
        /// Likewise must match the fifteen names in WALL_FILES.
        /// </summary>
        public static int WALL_COUNT = 15;

        public static string WALL_PATH = @"\Resources\Walls\";

        /// <summary>
        /// Dotted prefix for wall images as embedded resource names, while WALL_PATH holds the
        /// backslash path form of the same folder.
        /// </summary>
        public static string WALL_PATH_SMALL = "PopArtLibrary.Resources.Walls.";

        public static string[] WALL_FILES = new string[]{
			"wall-1.jpg", "wall-2.jpg", "wall-3.jpg", "wall-4.jpg", "wall-5.jpg", "wall-6.jpg", "wall-7.jpg", "wall-8.jpg", "wall-9.jpg", "wall-10.jpg", "wall-11.jpg", "wall-12.jpg", "wall-13.jpg", "wall-14.jpg", "wall-15.jpg"
			};

        public const string IMAGES_FOLDER = "PopArtLibrary.Resources.Images.";

        #endregion

        #region Images

        /// <summary>
        /// The executing assembly is the one containing this class, so only resources embedded in
        /// this library resolve, and the name must be the full manifest name.
        /// </summary>
        private static Bitmap FromResource(string name)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            return MyImage.FromResource(assembly, name);
        }

        /// <summary>
        /// Every image property calls FromResource on each read; no bitmap is cached in this class.
        /// </summary>
        public static Bitmap Che
        {
            get { return FromResource("PopArtLibrary.Resources.VelnefenWarhol.che.bmp"); }
        }

        public static Bitmap Marilyn
        {
            get { return FromResource("PopArtLibrary.Resources.VelnefenWarhol.marilyn.bmp"); }
        }

        public static Bitmap Coupe
        {
            get { return FromResource("PopArtLibrary.Resources.VelnefenWarhol.sl-coupe.png"); }
        }

        public static Bitmap Selfportret
        {
            get { return FromResource("PopArtLibrary.Resources.VelnefenWarhol.velnefen.bmp"); }
        }

        public static Bitmap Coca
        {
            get { return FromResource("PopArtLibrary.Resources.VelnefenWarhol.coca.bmp"); }
        }

        /// <summary>
        /// This is a different resource from Selfportret: it loads velnefen2.bmp, while Selfportret
        /// loads velnefen.bmp.
        /// </summary>
        public static Bitmap Selfportrait
        {
            get { return FromResource("PopArtLibrary.Resources.VelnefenWarhol.velnefen2.bmp"); }
        }

        public static Bitmap Mao
        {
            get { return FromResource("PopArtLibrary.Resources.VelnefenWarhol.mao.bmp"); }
        }

        public static Bitmap Dollarsign
        {
            get { return FromResource("PopArtLibrary.Resources.VelnefenWarhol.dollarsign.bmp"); }
        }

        public static Bitmap Filmstrip
        {
            get { return FromResource("PopArtLibrary.Resources.Images.filmstrip.png"); }
        }

        public static Bitmap Stampsheet
        {
            get { return FromResource("PopArtLibrary.Resources.Images.stampsheet.png"); }
        }
        public static Bitmap StampLandscape
        {
            get { return FromResource("PopArtLibrary.Resources.Images.stamp_landscape.png"); }
        }
        public static Bitmap AceRuminations
        {
            get { return FromResource("PopArtLibrary.Resources.Images.Ace.bmp"); }
        }

        public static Bitmap JohnRuminations
        {
            get { return FromResource("PopArtLibrary.Resources.Images.John.bmp"); }
        }

        public static Bitmap JapRuminations
        {
            get { return FromResource("PopArtLibrary.Resources.Images.Jap.bmp"); }
        }
        #endregion

        #endregion

    }
}
