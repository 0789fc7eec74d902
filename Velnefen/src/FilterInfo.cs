/*
 * Holds the parameter set of one image effect and connects it to the dialog controls, the undo
 * history and the saved text. Int, bool, colour, list and string values live in fixed-size slot
 * arrays, where a null slot means the effect has no such parameter; constructors and Initialize
 * overloads fill the slots and then take a first snapshot. AddToHistory, Undo, Redo and
 * DefaultValues move between snapshots and restore them through Copy. Save and Open turn the
 * values into separator-joined text that is read back by position, and Clone uses that text to
 * copy one filter into another. The Init*Parameter methods load values into WinForms controls
 * using 1-based indices, and the Set*Parameter methods write control changes back and ask the
 * Preview to refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// Parameter objects passed in are stored by reference, so a caller holding one sees edits made
    /// through the properties. Once Undo, Redo or DefaultValues runs, Copy puts clones into the
    /// slots and that link ends.
    /// </summary>
    public class FilterInfo
    {
        /// <summary>
        /// Used as the fallback text in the Text methods through LP.Name when the requested
        /// parameter slot is empty.
        /// </summary>
        public EffectType effectType = EffectType.Effect;

        /// <summary>
        /// Set by Init and Initialize. SetIntParameter drops live updates flagged as fast unless
        /// this is true.
        /// </summary>
        bool isFast;
        /// <summary>
        /// Stored by Init and Initialize and public for other code; no method here reads it.
        /// </summary>
        public bool previewSingle;

        // common parameters
        int opacity = 100;
        /// <summary>
        /// Save writes it as an integer, Open parses it back, and Copy restores it from a snapshot.
        /// The flags combine, so Bold with Italic is stored as 3.
        /// </summary>
        public FontStyle fontStyle = FontStyle.Regular;
        /// <summary>
        /// Seven int slots. Init fills only the first five, one constructor fills the sixth, and
        /// Initialize can fill all seven from an array. A null slot reads as 0 through Int1 to
        /// Int7, and Save and Open skip it.
        /// </summary>
        public IntParameter[] intPar = new IntParameter[7];
        /// <summary>
        /// Seven bool slots, filled like the int slots. Init sets the first five; Initialize can
        /// fill all seven.
        /// </summary>
        public BoolParameter[] boolPar = new BoolParameter[7];
        /// <summary>
        /// Seven colour slots. Init sets the first six. A null slot reads as black.
        /// </summary>
        public ColorParameter[] colorPar = new ColorParameter[7];
        /// <summary>
        /// Per-cell colour grid, indexed [x, y]. It is the only grid that Save, Open, RandomColors,
        /// ClearColors and the undo restore in Copy work with.
        /// </summary>
        public Color[,] colors1;
        /// <summary>
        /// Second colour grid. Only the accessors and SetColors(ref ...) in this class touch it,
        /// and Save and Open do not write it.
        /// </summary>
        public Color[,] colors2;
        /// <summary>
        /// Int grids. New cells start at 0 when SetInts allocates them, and Save and Open do not
        /// write them.
        /// </summary>
        public int[,] ints1;
        public int[,] ints2;
        /// <summary>
        /// Set only by the Initialize overload that takes points. Initialize and Copy leave it
        /// untouched.
        /// </summary>
        public PointF[,] points;
        public FilterParameter[] filterPar = new FilterParameter[5];
        public Filter filter1;

        // how the preview dialog shows and exports the effect
        bool fill20;// the preview may be used (Filter.CAN_USE_PREVIEW_YES)
        public bool ExportAsLayers;
        public bool ExportAsSVG;
        public bool Maximized;
        /// <summary>
        /// CloneFavorites copies this list into a new list for the target filter, so later edits to
        /// either list leave the other unchanged.
        /// </summary>
        public List<string> favorites = new List<string>();// parameter sets kept by the user (texts of Save)
        /// <summary>
        /// Three list slots. The stored Value is the item number counted from the parameter's
        /// Minimum, as InitListParameter and SetListParameter show.
        /// </summary>
        public ListParameter[] listPar = new ListParameter[3];
        /// <summary>
        /// A single text slot. Save replaces the separator in its value before writing it, and Open
        /// restores the separator.
        /// </summary>
        public StringParameter[] stringPar = new StringParameter[1];

        // Edit Text parameters
        public string familyName="Arial";
        /// <summary>
        /// Kept in points, because SetFont reads it from and writes it to a FontDialog font in
        /// point units.
        /// </summary>
        public float emSize=10;

        /// <summary>
        /// Undo history holds up to 1000 snapshots; hisIndex points at the current one and is -1
        /// until the first snapshot.
        /// </summary>
        FIHistory[] history = new FIHistory[1000];
        /// <summary>
        /// CanUndo's getter can also set this to 0.
        /// </summary>
        int hisIndex = -1;

        /// <summary>
        /// Supplies the field separator, Split and the colour, float and size formatters. Save and
        /// Open must use the same helpers so that the fields line up.
        /// </summary>
        FilterIO filterIO = new FilterIO();

        /// <summary>
        /// The constructors that call Init place their arguments by position: ints into slots 0 to
        /// 4, bools into 0 to 4 and colours into 0 to 5. Any slot not passed stays null.
        /// </summary>
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle)  // no int, no bool, no color
        {
            Init(effectType, isFast, previewSingle, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1)  // no bool, no colors
        {
            Init(effectType, isFast, previewSingle, int1, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2)  // no bool, no color
        {
            Init(effectType, isFast, previewSingle, int1, int2, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, IntParameter int3)  // no bool, no color
        {
            Init(effectType, isFast, previewSingle, int1, int2, int3, null, null, null, null, null, null, null, null, null, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4)  // no bool, no color
        {
            Init(effectType, isFast, previewSingle, int1, int2, int3, int4, null, null, null, null, null, null, null, null, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5)  // no bool, no color
        {
            Init(effectType, isFast, previewSingle, int1, int2, int3, int4, int5, null, null, null, null, null, null, null, null, null, null, null);
        }

        /// <summary>
        /// Here int4 fills slot 3 and bool1 fills bool slot 0, so Int5 reads 0 and Bool2 reads
        /// false for such an effect.
        /// </summary>
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, BoolParameter bool1)
        {
            Init(effectType, isFast, previewSingle, int1, int2, int3, int4, null, bool1, null, null, null, null, null, null, null, null, null, null);
        }

        /// <summary>
        /// Only the five colour slots are used, so Save writes five colour fields and then the font
        /// fields.
        /// </summary>
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5)  // no bool, no int
        {
            Init(effectType, isFast, previewSingle, null, null, null, null, null, null, null, null, null, null, color1, color2, color3, color4, color5, null);
        }

        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, BoolParameter bool1)
        {
            Init(effectType, isFast, previewSingle, int1, null, null, null, null, bool1, null, null, null, null, null, null, null, null, null, null);
        }

        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, BoolParameter bool1, ColorParameter color1)
        {
            Init(effectType, isFast, previewSingle, int1, null, null, null, null, bool1, null, null, null, null, color1, null, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, BoolParameter bool1, BoolParameter bool2, ColorParameter color1)
        {
            Init(effectType, isFast, previewSingle, int1, null, null, null, null, bool1, bool2, null, null, null, color1, null, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, BoolParameter bool1, BoolParameter bool2, ColorParameter color1, ColorParameter color2)
        {
            Init(effectType, isFast, previewSingle, int1, null, null, null, null, bool1, bool2, null, null, null, color1, color2, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, BoolParameter bool1, BoolParameter bool2)
        {
            Init(effectType, isFast, previewSingle, int1, int2, null, null, null, bool1, bool2, null, null, null, null, null, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, BoolParameter bool1, BoolParameter bool2, ColorParameter color1)
        {
            Init(effectType, isFast, previewSingle, int1, int2, null, null, null, bool1, bool2, null, null, null, color1, null, null, null, null, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, BoolParameter bool1, BoolParameter bool2, ColorParameter color1, ColorParameter color2)
        {
            Init(effectType, isFast, previewSingle, int1, int2, null, null, null, bool1, bool2, null, null, null, color1, color2, null, null, null, null);
        }
        /// <summary>
        /// Bools 4 and 5 are passed as null, so Bool4 and Bool5 read false.
        /// </summary>
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5)
        {
            Init(effectType, isFast, previewSingle, int1, int2, int3, int4, null, bool1, bool2, bool3, null, null, color1, color2, color3, color4, color5, null);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5, ColorParameter color6)
        {
            Init(effectType, isFast, previewSingle, int1, int2, int3, int4, null, bool1, bool2, bool3, null, null, color1, color2, color3, color4, color5, color6);
        }
        /// <summary>
        /// Lists, string and font are set before Init because Init ends with a history snapshot
        /// that must include them. Int6 and color6 are not taken here and stay null.
        /// </summary>
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5,
            ListParameter list1, ListParameter list2, ListParameter list3, StringParameter string1, string familyName, float emSize, FontStyle fontStyle)
        {
            this.listPar[0] = list1;
            this.listPar[1] = list2;
            this.listPar[2] = list3;
            this.stringPar[0] = string1;
            this.familyName = familyName;
            this.emSize = emSize;
            this.fontStyle = fontStyle;
            // Int6 and color6 are passed as null.
            Init(effectType, isFast, previewSingle, int1, int2, int3, int4, int5, bool1, bool2, bool3, bool4, bool5, color1, color2, color3, color4, color5, null);
        }

        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5, IntParameter int6,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5, ColorParameter color6,
            ListParameter list1, ListParameter list2, ListParameter list3)
        {
            // Set before Init for the same reason: the first snapshot, used by DefaultValues, must
            // include int6 and the lists.
            this.intPar[5] = int6;
            this.listPar[0] = list1;
            this.listPar[1] = list2;
            this.listPar[2] = list3;

            // Init does not overwrite slot 5 or the lists, so the values set above survive into
            // the first snapshot.
            Init(effectType, isFast, previewSingle, int1, int2, int3, int4, int5, bool1, bool2, bool3, bool4, bool5, color1, color2, color3, color4, color5, color6);
        }

        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5,
            ListParameter list1, int maxSize)
        {
            // Lists 2 and 3 are not taken by this constructor and stay null.
            this.listPar[0] = list1;

            // The grid is filled with white before Init so the first snapshot records it. colors
            // is always null at this point in a constructor.
            if (this.colors1 == null)
            {
                // A maxSize of 0 gives an empty 0 by 0 grid. Save then still writes the grid size
                // fields but no cells.
                this.colors1 = new Color[maxSize, maxSize];
                for (int x = 0; x < maxSize; x++)
                {
                    for (int y = 0; y < maxSize; y++)
                    {
                        this.colors1[x, y] = Color.White;
                    }
                }
            }


            // Init runs after the grid is filled so that the first snapshot, which DefaultValues
            // restores, sees the white grid.
            Init(effectType, isFast, previewSingle, int1, int2, int3, int4, int5, bool1, bool2, bool3, bool4, bool5, color1, color2, color3, color4, color5, null);
        }

        /// <summary>
        /// The constructors that take fill20 go through Initialize, which builds new slot arrays
        /// and resets the history, instead of going through Init.
        /// </summary>
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, bool fill20)
        {
            Initialize(effectType, isFast, previewSingle, fill20);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2)
        {
            Initialize(effectType, isFast, previewSingle, fill20, int1, int2);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4)
        {
            Initialize(effectType, isFast, previewSingle, fill20, int1, int2, int3, int4);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, BoolParameter bool1, BoolParameter bool2, ColorParameter color1, ColorParameter color2)
        {
            Initialize(effectType, isFast, previewSingle, fill20, int1, bool1, bool2, color1, color2);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, BoolParameter bool1, BoolParameter bool2, ColorParameter color1, ColorParameter color2)
        {
            Initialize(effectType, isFast, previewSingle, fill20, int1, int2, bool1, bool2, color1, color2);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5)
        {
            // There is no bool4 in this signature, so null is passed for it.
            Initialize(effectType, isFast, previewSingle, fill20, int1, int2, int3, int4, bool1, bool2, bool3, null, color1, color2, color3, color4, color5);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5, IntParameter int6,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5, ColorParameter color6,
            ListParameter list1, ListParameter list2, ListParameter list3)
        {
            // Bool6 is passed as null, so only bools 1 to 5 can be present.
            Initialize(effectType, isFast, previewSingle, fill20, int1, int2, int3, int4, int5, int6, bool1, bool2, bool3, bool4, bool5, null, color1, color2, color3, color4, color5, color6, list1, list2, list3);
        }
        public FilterInfo(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5, IntParameter int6,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5, BoolParameter bool6,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5, ColorParameter color6,
            ListParameter list1, ListParameter list2, ListParameter list3)
        {
            Initialize(effectType, isFast, previewSingle, fill20, int1, int2, int3, int4, int5, int6, bool1, bool2, bool3, bool4, bool5, bool6, color1, color2, color3, color4, color5, color6, list1, list2, list3);
        }

        /// <summary>
        /// Values outside 0 to 100 are clamped rather than rejected: -5 becomes 0 and 150 becomes
        /// 100.
        /// </summary>
        public int Opacity  // [0, 100]
        {
            get { return this.opacity; }
            set
            {
                if (value < 0)
                {
                    this.opacity = 0;
                }
                else if (value > 100)
                {
                    this.opacity = 100;
                }
                else
                {
                    this.opacity = value;
                }
            }
        }

        /// <summary>
        /// These helpers make absent parameters read as 0, false, black or 0 and ignore writes, so
        /// callers never need null checks.
        /// </summary>
        int GetInt(int index)
        {
            // Negative indices are not guarded. Every caller in this class passes a constant from
            // 0 to 6.
            return (index < this.intPar.Length && this.intPar[index] != null) ? this.intPar[index].Value : 0;
        }
        void SetInt(int index, int value)
        {
            if (index < this.intPar.Length && this.intPar[index] != null)
            {
                this.intPar[index].Value = value;
            }
        }
        bool GetBool(int index)
        {
            return (index < this.boolPar.Length && this.boolPar[index] != null) ? this.boolPar[index].Value : false;
        }
        void SetBool(int index, bool value)
        {
            if (index < this.boolPar.Length && this.boolPar[index] != null)
            {
                this.boolPar[index].Value = value;
            }
        }

        Color GetColor(int index)
        {
            return (index < this.colorPar.Length && this.colorPar[index] != null) ? this.colorPar[index].Value : Color.Black;
        }
        void SetColor(int index, Color value)
        {
            if (index < this.colorPar.Length && this.colorPar[index] != null)
            {
                this.colorPar[index].Value = value;
            }
        }

        /// <summary>
        /// Returns the raw stored value, which already includes the list's Minimum.
        /// </summary>
        int GetList(int index)
        {
            return (index < this.listPar.Length && this.listPar[index] != null) ? this.listPar[index].Value : 0;
        }
        void SetList(int index, int value)
        {
            if (index < this.listPar.Length && this.listPar[index] != null)
            {
                this.listPar[index].Value = value;
            }
        }

        /// <summary>
        /// The 1-based property names map to 0-based slots; Int1 reads slot 0. Writing a value does
        /// not add an undo snapshot, so code that wants an undo step must call AddToHistory itself.
        /// </summary>
        public int Int1
        {
            get { return GetInt(0); }
            set { SetInt(0, value); }
        }
        public int Int2
        {
            get { return GetInt(1); }
            set { SetInt(1, value); }
        }
        public int Int3
        {
            get { return GetInt(2); }
            set { SetInt(2, value); }
        }
        public int Int4
        {
            get { return GetInt(3); }
            set { SetInt(3, value); }
        }
        public int Int5
        {
            get { return GetInt(4); }
            set { SetInt(4, value); }
        }
        public int Int6
        {
            get { return GetInt(5); }
            set { SetInt(5, value); }
        }
        public int Int7
        {
            get { return GetInt(6); }
            set { SetInt(6, value); }
        }

        /// <summary>
        /// Bool properties follow the same 1-based to 0-based mapping. An absent slot reads false
        /// and ignores writes.
        /// </summary>
        public bool Bool1
        {
            get { return GetBool(0); }
            set { SetBool(0, value); }
        }
        public bool Bool2
        {
            get { return GetBool(1); }
            set { SetBool(1, value); }
        }
        public bool Bool3
        {
            get { return GetBool(2); }
            set { SetBool(2, value); }
        }
        public bool Bool4
        {
            get { return GetBool(3); }
            set { SetBool(3, value); }
        }
        public bool Bool5
        {
            get { return GetBool(4); }
            set { SetBool(4, value); }
        }
        public bool Bool6
        {
            get { return GetBool(5); }
            set { SetBool(5, value); }
        }
        public bool Bool7
        {
            get { return GetBool(6); }
            set { SetBool(6, value); }
        }

        /// <summary>
        /// Colour properties follow the same mapping. An absent slot reads Color.Black.
        /// </summary>
        public Color Color1
        {
            get { return GetColor(0); }
            set { SetColor(0, value); }
        }
        public Color Color2
        {
            get { return GetColor(1); }
            set { SetColor(1, value); }
        }
        public Color Color3
        {
            get { return GetColor(2); }
            set { SetColor(2, value); }
        }
        public Color Color4
        {
            get { return GetColor(3); }
            set { SetColor(3, value); }
        }
        public Color Color5
        {
            get { return GetColor(4); }
            set { SetColor(4, value); }
        }
        public Color Color6
        {
            get { return GetColor(5); }
            set { SetColor(5, value); }
        }
        public Color Color7
        {
            get { return GetColor(6); }
            set { SetColor(6, value); }
        }

        /// <summary>
        /// List properties follow the same mapping. An absent list reads 0, even when a list would
        /// count from a non-zero Minimum.
        /// </summary>
        public int List1
        {
            get { return GetList(0); }
            set { SetList(0, value); }
        }
        public int List2
        {
            get { return GetList(1); }
            set { SetList(1, value); }
        }
        public int List3
        {
            get { return GetList(2); }
            set { SetList(2, value); }
        }

        /// <summary>
        /// Only slot 0 is exposed. A missing text parameter reads as the empty string and ignores
        /// writes.
        /// </summary>
        public string String1
        {
            get
            {
                return (this.stringPar[0] != null) ? this.stringPar[0].Value : "";
            }
            set
            {
                if (this.stringPar[0] != null)
                {
                    this.stringPar[0].Value = value;
                }
            }
        }
        /// <summary>
        /// The value is stored as given, with no check that the font family exists.
        /// </summary>
        public string FamilyName
        {
            get { return this.familyName; }
            set { this.familyName = value; }
        }

        #region Initialize
        /// <summary>
        /// Initialize sets up an info that already exists: every int, bool, colour and list slot
        /// is replaced by the given parameters (missing ones become empty), and the history starts
        /// again, so DefaultValues returns to these values. Points, strings and filterPar are kept.
        /// </summary>
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter[] ints, BoolParameter[] bools, ColorParameter[] colors, params ListParameter[] lists)
        {
            // Parameter objects are stored by reference, not cloned. The fresh arrays drop every
            // earlier slot, so passing two ints leaves Int3 to Int7 reading 0.
            this.effectType = effectType;
            this.isFast = isFast;
            this.previewSingle = previewSingle;
            this.fill20 = fill20;
            this.intPar = new IntParameter[7];
            this.boolPar = new BoolParameter[7];
            this.colorPar = new ColorParameter[7];
            this.listPar = new ListParameter[3];
            // Longer input arrays are cut to the slot count. Nine ints fill slots 0 to 6, and the
            // last two are ignored.
            if (ints != null) Array.Copy(ints, this.intPar, Math.Min(ints.Length, this.intPar.Length));
            if (bools != null) Array.Copy(bools, this.boolPar, Math.Min(bools.Length, this.boolPar.Length));
            if (colors != null) Array.Copy(colors, this.colorPar, Math.Min(colors.Length, this.colorPar.Length));
            // When the params array is called with no list arguments, it is empty rather than
            // null, so nothing is copied and all three list slots stay null.
            if (lists != null) Array.Copy(lists, this.listPar, Math.Min(lists.Length, this.listPar.Length));
            // The snapshot is taken after all slots are set, so DefaultValues returns to exactly
            // these parameters.
            ResetHistory();
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20)
        {
            // With all three arrays null, every slot ends up empty.
            Initialize(effectType, isFast, previewSingle, fill20, null, null, null);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter[] ints)
        {
            Initialize(effectType, isFast, previewSingle, fill20, ints, null, null);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter[] ints, BoolParameter[] bools)
        {
            Initialize(effectType, isFast, previewSingle, fill20, ints, bools, null);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter[] ints, ColorParameter[] colors)
        {
            Initialize(effectType, isFast, previewSingle, fill20, ints, null, colors);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, BoolParameter[] bools, ColorParameter[] colors)
        {
            Initialize(effectType, isFast, previewSingle, fill20, null, bools, colors);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, ListParameter[] lists)
        {
            Initialize(effectType, isFast, previewSingle, fill20, null, null, null, lists);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1)
        {
            // The one-element array fills slot 0 only.
            Initialize(effectType, isFast, previewSingle, fill20, new IntParameter[] { int1 });
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2)
        {
            Initialize(effectType, isFast, previewSingle, fill20, new IntParameter[] { int1, int2 });
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4)
        {
            Initialize(effectType, isFast, previewSingle, fill20, new IntParameter[] { int1, int2, int3, int4 });
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, BoolParameter bool1, BoolParameter bool2, ColorParameter color1, ColorParameter color2)
        {
            // Int1, bools 1 and 2 and colours 1 and 2 fill the first slots of their arrays.
            Initialize(effectType, isFast, previewSingle, fill20, new IntParameter[] { int1 }, new BoolParameter[] { bool1, bool2 }, new ColorParameter[] { color1, color2 });
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, BoolParameter bool1, BoolParameter bool2, ColorParameter color1, ColorParameter color2)
        {
            // List1 is passed as null, which becomes a one-element list array holding null, so
            // List1 reads 0.
            Initialize(effectType, isFast, previewSingle, fill20, int1, int2, bool1, bool2, color1, color2, null);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, BoolParameter bool1, BoolParameter bool2, ColorParameter color1, ColorParameter color2, ListParameter list1)
        {
            Initialize(effectType, isFast, previewSingle, fill20, new IntParameter[] { int1, int2 }, new BoolParameter[] { bool1, bool2 }, new ColorParameter[] { color1, color2 }, list1);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5, BoolParameter bool6,
            ColorParameter color1, ColorParameter color2, PointF[,] points)
        {
            // Points must be set here because Initialize leaves the field alone. Copy does not
            // restore it on undo either.
            this.points = points;
            Initialize(effectType, isFast, previewSingle, fill20, new IntParameter[] { int1, int2 }, new BoolParameter[] { bool1, bool2, bool3, bool4, bool5, bool6 }, new ColorParameter[] { color1, color2 });
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5)
        {
            // Colours 6 and 7 are passed as null.
            Initialize(effectType, isFast, previewSingle, fill20, int1, int2, int3, int4, bool1, bool2, bool3, bool4, color1, color2, color3, color4, color5, null, null);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5, ColorParameter color6, ColorParameter color7)
        {
            Initialize(effectType, isFast, previewSingle, fill20, new IntParameter[] { int1, int2, int3, int4 }, new BoolParameter[] { bool1, bool2, bool3, bool4 },
                new ColorParameter[] { color1, color2, color3, color4, color5, color6, color7 });
        }
        /// <summary>
        /// The colour grid colors1 is made maxSize by maxSize and filled with white before the
        /// first snapshot, as the constructor with maxSize does.
        /// </summary>
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5,
            ListParameter list1, ListParameter list2, int maxSize)
        {
            // Unlike the maxSize constructor, SetColors keeps an existing grid that is already
            // large enough, including its colours. Only a missing or smaller grid is replaced with
            // a white one.
            SetColors(ref this.colors1, maxSize);
            Initialize(effectType, isFast, previewSingle, fill20, new IntParameter[] { int1, int2, int3, int4, int5 }, new BoolParameter[] { bool1, bool2, bool3, bool4, bool5 },
                new ColorParameter[] { color1, color2, color3, color4, color5 }, list1, list2);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5, IntParameter int6,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5, ColorParameter color6,
            ListParameter list1, ListParameter list2, ListParameter list3)
        {
            // Bool6 is passed as null, so this overload never sets Bool6.
            Initialize(effectType, isFast, previewSingle, fill20, int1, int2, int3, int4, int5, int6, bool1, bool2, bool3, bool4, bool5, null, color1, color2, color3, color4, color5, color6, list1, list2, list3);
        }
        public void Initialize(EffectType effectType, bool isFast, bool previewSingle, bool fill20, IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5, IntParameter int6,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5, BoolParameter bool6,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5, ColorParameter color6,
            ListParameter list1, ListParameter list2, ListParameter list3)
        {
            Initialize(effectType, isFast, previewSingle, fill20, new IntParameter[] { int1, int2, int3, int4, int5, int6 }, new BoolParameter[] { bool1, bool2, bool3, bool4, bool5, bool6 },
                new ColorParameter[] { color1, color2, color3, color4, color5, color6 }, list1, list2, list3);
        }

        /// <summary>
        /// Initialize keeps stringPar and the font, so calling this method and Initialize in either
        /// order ends with a first snapshot holding both. Each call clears undo and redo.
        /// </summary>
        public void InitializeString(StringParameter string1, string familyName, float emSize, FontStyle fontStyle)
        {
            this.stringPar[0] = string1;
            this.familyName = familyName;
            this.emSize = emSize;
            this.fontStyle = fontStyle;
            ResetHistory();
        }

        void ResetHistory()
        {
            // A new array of the same length (1000) discards every snapshot, including any redo
            // chain.
            this.history = new FIHistory[this.history.Length];
            this.hisIndex = -1;
            // With hisIndex at -1, AddToHistory stores the first snapshot in slot 0.
            AddToHistory();
        }
        #endregion

        #region Grids
        /// <summary>
        /// Grids of per-cell values (one per tile or panel), indexed [x, y]. A grid is made size by
        /// size when missing or smaller; new colour cells are white.
        /// </summary>
        public void SetColors(ref Color[,] colors, int size)
        {
            // The grid is kept when both dimensions are at least size, even if larger. Example: an
            // existing 12 by 12 grid with size 10 stays 12 by 12.
            if (colors != null && colors.GetLength(0) >= size && colors.GetLength(1) >= size)
            {
                return;
            }
            // A replacement grid does not copy old cells. An 8 by 8 grid grown to size 10 becomes
            // 10 by 10, all white.
            colors = new Color[size, size];
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    colors[x, y] = Color.White;
                }
            }
        }
        public void SetInts(ref int[,] ints, int size)
        {
            // A replaced int grid starts with every cell 0, and the old values are lost.
            if (ints == null || ints.GetLength(0) < size || ints.GetLength(1) < size)
            {
                ints = new int[size, size];
            }
        }
        public Color GetColor1(int x, int y)
        {
            // These grid accessors do not check for null or bounds. The grid must first be made by
            // SetColors or SetInts, or by the constructor and Initialize overloads that take a
            // size.
            return this.colors1[x, y];
        }
        public void SetColor1(Color color, int x, int y)
        {
            this.colors1[x, y] = color;
        }
        public Color GetColor2(int x, int y)
        {
            return this.colors2[x, y];
        }
        public void SetColor2(Color color, int x, int y)
        {
            this.colors2[x, y] = color;
        }
        public int GetInt1(int x, int y)
        {
            return this.ints1[x, y];
        }
        public void SetInt1(int value, int x, int y)
        {
            this.ints1[x, y] = value;
        }
        public int GetInt2(int x, int y)
        {
            return this.ints2[x, y];
        }
        public void SetInt2(int value, int x, int y)
        {
            this.ints2[x, y] = value;
        }
        /// <summary>
        /// Gives every cell of colors1 a random PMS colour; the flag is passed on to
        /// PMS.RandomColor.
        /// </summary>
        public void RandomColors(Random rand, bool flag)
        {
            // Without a grid, nothing happens.
            if (this.colors1 == null)
            {
                return;
            }
            for (int x = 0; x < this.colors1.GetLength(0); x++)
            {
                for (int y = 0; y < this.colors1.GetLength(1); y++)
                {
                    // Every cell gets an independent draw from the same Random, so a seeded Random
                    // repeats the same pattern.
                    this.colors1[x, y] = ColorSpace.PMS.RandomColor(rand, flag);
                }
            }
        }
        #endregion

        /// <summary>
        /// Init overwrites only int and bool slots 0 to 4 and colour slots 0 to 5. It leaves the
        /// other slots, the lists, the text and the grid as they are. For that reason, constructors
        /// set those fields before calling Init, so the first snapshot includes them.
        /// </summary>
        public void Init(EffectType effectType, bool isFast, bool previewSingle,
            IntParameter int1, IntParameter int2, IntParameter int3, IntParameter int4, IntParameter int5,
            BoolParameter bool1, BoolParameter bool2, BoolParameter bool3, BoolParameter bool4, BoolParameter bool5,
            ColorParameter color1, ColorParameter color2, ColorParameter color3, ColorParameter color4, ColorParameter color5, ColorParameter color6)
        {
            this.effectType = effectType;
            this.isFast = isFast;
            this.previewSingle = previewSingle;

            this.intPar[0] = int1;
            this.intPar[1] = int2;
            this.intPar[2] = int3;
            this.intPar[3] = int4;
            this.intPar[4] = int5;

            this.boolPar[0] = bool1;
            this.boolPar[1] = bool2;
            this.boolPar[2] = bool3;
            this.boolPar[3] = bool4;
            this.boolPar[4] = bool5;
            
            this.colorPar[0] = color1;
            this.colorPar[1] = color2;
            this.colorPar[2] = color3;
            this.colorPar[3] = color4;
            this.colorPar[4] = color5;
            this.colorPar[5] = color6;

            // Every constructor ends here, so history slot 0 always holds the starting values used
            // by DefaultValues.
            AddToHistory();
        }

        /// <summary>
        /// Restores a snapshot into this object. A null entry in the snapshot leaves the current
        /// parameter object in place rather than clearing it, and each copied parameter is cloned
        /// so later edits never change the stored history.
        /// </summary>
        void Copy(FIHistory his)
        {
            // A null snapshot leaves every value unchanged.
            if (his == null)
            {
                return;
            }
            // Each loop runs over this object's slot count and indexes the snapshot's arrays with
            // the same index.
            for (int i = 0; i < this.intPar.Length; i++)
            {
                if (his.intPar[i] != null)
                {
                    this.intPar[i] = his.intPar[i].Clone();
                }
            }
            for (int i = 0; i < this.boolPar.Length; i++)
            {
                if (his.boolPar[i] != null)
                {
                    this.boolPar[i] = his.boolPar[i].Clone();
                }
            }
            for (int i = 0; i < this.colorPar.Length; i++)
            {
                if (his.colorPar[i] != null)
                {
                    this.colorPar[i] = his.colorPar[i].Clone();
                }
            }
            for (int i = 0; i < this.listPar.Length; i++)
            {
                if (his.listPar[i] != null)
                {
                    this.listPar[i] = his.listPar[i].Clone();
                }
            }
            for (int i = 0; i < this.stringPar.Length; i++)
            {
                if (his.stringPar[i] != null)
                {
                    this.stringPar[i] = his.stringPar[i].Clone();
                }
            }
            // The font fields are restored even when the slots are not, so undo always brings back
            // the font.
            this.familyName = his.familyName;
            this.emSize = his.emSize;
            this.fontStyle = his.fontStyle;
            // The colour grid is reallocated at the snapshot's size, so undo can also shrink a
            // grid that Open enlarged.
            if (his.colors != null)
            {
                this.colors1 = new Color[his.colors.GetLength(0), his.colors.GetLength(1)];
                for (int x = 0; x < this.colors1.GetLength(0); x++)
                {
                    for (int y = 0; y < this.colors1.GetLength(1); y++)
                    {
                        this.colors1[x, y] = his.colors[x, y];
                    }
                }
            }
        }

        public bool DefaultValues()
        {
            try
            {
                // Reset restores slot 0, the snapshot Init took at construction; if the history
                // has been shifted after more than 1000 steps, slot 0 holds an older user state
                // instead.
                if (this.history[0] != null)
                {
                    // Only values change here. hisIndex stays where it was and no snapshot is
                    // added, so a later Undo or Redo moves relative to the position before the
                    // reset.
                    Copy(this.history[0]);
                    return true;
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
            // False means slot 0 was empty or Copy threw and the error was reported.
            return false;
        }

        public void AddToHistory()
        {
            try
            {
                // The first branch runs while there is room after the current slot, so snapshots 0
                // to 999 fill up one by one.
                if (this.hisIndex < this.history.Length - 1)  // 1000 steps
                {
                    this.hisIndex++;
                    // The snapshot is built from the current values of this object.
                    this.history[this.hisIndex] = new FIHistory(this);

                    // A new snapshot ends the redo chain: every later slot is cleared up to the
                    // first empty one, because Redo and CanRedo stop only at a null slot.
                    for (int k = this.hisIndex + 1; k < this.history.Length; k++)
                    {
                        if (this.history[k] == null)
                        {
                            break;
                        }
                        this.history[k] = null;
                    }
                }
                else
                {
                    // When all 1000 slots are full, the oldest snapshot is dropped by shifting
                    // every entry down one place, so the first remaining slot is no longer the
                    // construction-time state.
                    for (int k = 1; k < this.history.Length; k++)
                    {
                        this.history[k - 1] = this.history[k];
                    }
                    // After the shift, slot 998 holds what was in slot 999, and slot 999 gets the
                    // new snapshot.
                    this.hisIndex = this.history.Length - 1;
                    this.history[this.hisIndex] = new FIHistory(this);
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }

        public void Undo()
        {
            try
            {
                // At slot 0, or when the previous slot is empty, nothing changes. Undo restores
                // only what Copy handles: parameters, text, font and colors1.
                if (this.hisIndex > 0 && this.history[this.hisIndex - 1] != null)
                {
                    this.hisIndex--;
                    Copy(this.history[this.hisIndex]);
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }
        public void Redo()
        {
            try
            {
                // The bound check stops at slot 999, and an empty next slot marks the end of the
                // redo chain.
                if (this.hisIndex + 1 < this.history.Length && this.history[this.hisIndex + 1] != null)
                {
                    this.hisIndex++;
                    Copy(this.history[this.hisIndex]);
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }

        public bool CanUndo
        {
            get
            {
                // Uses the same condition as Undo, so a true result means Undo will move back one
                // step.
                if (this.hisIndex > 0 && this.history[this.hisIndex - 1] != null)
                {
                    return true;
                }
                // Reading CanUndo has a side effect: when undo is not possible, hisIndex is reset
                // to 0, so the next AddToHistory writes into slot 1.
                this.hisIndex = 0;
                return false;
            }
        }
        public bool CanRedo
        {
            get
            {
                // Uses the same condition as Redo and, unlike CanUndo, changes nothing.
                return (this.hisIndex + 1 < this.history.Length && this.history[this.hisIndex + 1] != null);
            }
        }

        public void RandomValues(Random rand)
        {
            try
            {
                // RandomInt checks for null and hidden slots itself, so every slot can be passed
                // to it.
                for (int i = 0; i < this.intPar.Length; i++)
                {
                    RandomInt(this.intPar[i], rand);
                }
                for (int i = 0; i < this.boolPar.Length; i++)
                {
                    // Hidden bool parameters are skipped, just as hidden int, colour and list
                    // parameters are.
                    if (this.boolPar[i] != null && !this.boolPar[i].Hide)
                    {
                        // The Transparent switch is never randomised, so random values do not
                        // change whether the result keeps transparency.
                        if (this.boolPar[i].Name() != LanguageItem.Transparent)
                        {
                            // Next(100) returns 0 to 99, so true comes up for 51 to 99 and the
                            // odds are 49 in 100.
                            this.boolPar[i].Value = (rand.Next(100) > 50);
                        }
                    }
                }
                for (int i = 0; i < this.colorPar.Length; i++)
                {
                    if (this.colorPar[i] != null && !this.colorPar[i].Hide)
                    {
                        // This uses the one-argument RandomColor, while RandomColors passes a flag
                        // as well.
                        this.colorPar[i].Value = ColorSpace.PMS.RandomColor(rand);
                    }
                }
                for (int i = 0; i < this.listPar.Length; i++)
                {
                    // None of these random writes adds a history snapshot. The caller decides
                    // whether to record one.
                    if (this.listPar[i] != null && !this.listPar[i].Hide)
                    {
                        // Next(Maximum) returns 0 to Maximum-1 and ignores Minimum, which matches
                        // the combo item count only when Minimum is 0.
                        this.listPar[i].Value = rand.Next(this.listPar[i].Maximum);
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }

        public void RandomInt(IntParameter par, Random rand)
        {
            try
            {
                if (par != null && !par.Hide)
                {
                    // Both the name and the exact 0 to 255 range must match. A threshold with any
                    // other range uses the general formula below.
                    if (par.Name() == LanguageItem.Threshold && par.Minimum == 0 && par.Maximum == 255)
                    {
                        // A threshold with range 0 to 255 gets a value from 60 to 159 rather than
                        // the full range, presumably to avoid results that are all black or all
                        // white.
                        par.Value = 60 + rand.Next(100);
                    }
                    else
                    {
                        // Otherwise the value is drawn from the middle 80% of the range. Example:
                        // Minimum 0, Maximum 100 gives b = 100, and Value = 10 + Next(81), so 10
                        // to 90.
                        int b = par.Maximum - par.Minimum;
                        par.Value = par.Minimum + b / 10 + rand.Next(b * 4 / 5 + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }

        /// <summary>
        /// Returns name and description pairs, alternately, for every visible parameter that has a
        /// description, or null when there are none.
        /// </summary>
        public LanguageItem[] Options()
        {
            try
            {
                // The pairs come in slot order: ints, then bools, colours, lists and finally the
                // text.
                List<LanguageItem> options = new List<LanguageItem>();
                for (int i = 0; i < this.intPar.Length; i++)
                {
                    if (this.intPar[i] != null && !this.intPar[i].Hide)
                    {
                        if (this.intPar[i].Description != LanguageItem.Null)
                        {
                            options.Add(this.intPar[i].Name());
                            options.Add(this.intPar[i].Description);
                        }
                    }
                }
                for (int i = 0; i < this.boolPar.Length; i++)
                {
                    if (this.boolPar[i] != null && !this.boolPar[i].Hide)
                    {
                        if (this.boolPar[i].Description != LanguageItem.Null)
                        {
                            options.Add(this.boolPar[i].Name());
                            options.Add(this.boolPar[i].Description);
                        }
                    }
                }
                for (int i = 0; i < this.colorPar.Length; i++)
                {
                    if (this.colorPar[i] != null && !this.colorPar[i].Hide)
                    {
                        if (this.colorPar[i].Description != LanguageItem.Null)
                        {
                            options.Add(this.colorPar[i].Name());
                            options.Add(this.colorPar[i].Description);
                        }
                    }
                }
                for (int i = 0; i < this.listPar.Length; i++)
                {
                    if (this.listPar[i] != null && !this.listPar[i].Hide)
                    {
                        if (this.listPar[i].Description != LanguageItem.Null)
                        {
                            options.Add(this.listPar[i].Name());
                            options.Add(this.listPar[i].Description);
                        }
                    }
                }
                for (int i = 0; i < this.stringPar.Length; i++)
                {
                    if (this.stringPar[i] != null && !this.stringPar[i].Hide)
                    {
                        if (this.stringPar[i].Description != LanguageItem.Null)
                        {
                            options.Add(this.stringPar[i].Name());
                            options.Add(this.stringPar[i].Description);
                        }
                    }
                }
                // An empty list and a caught exception both end in a null return, so callers must
                // handle null.
                if (options.Count > 0)
                {
                    return options.ToArray();
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
            return null;
        }

        public string Save()
        {
            // The first field written has no leading separator, because each append checks whether
            // str is still empty.
            string str = "";
            try
            {

                // Null parameters are skipped both here and in Open, so a string only loads back
                // into a FilterInfo built with the same set of parameters.
                for (int i = 0; i < this.intPar.Length; i++)
                {
                    if (this.intPar[i] != null)
                    {
                        // Int values are written with ToString and read back in Open with
                        // int.Parse.
                        str += (str == "" ? "" : this.filterIO.SEPERATOR) + this.intPar[i].Value.ToString();
                    }
                }
                for (int i = 0; i < this.boolPar.Length; i++)
                {
                    if (this.boolPar[i] != null)
                    {
                        // bool.ToString writes True or False, and bool.Parse in OpenBool reads
                        // either word regardless of case.
                        str += (str == "" ? "" : this.filterIO.SEPERATOR) + this.boolPar[i].Value.ToString();
                    }
                }
                for (int i = 0; i < this.colorPar.Length; i++)
                {
                    if (this.colorPar[i] != null)
                    {
                        // FilterIO.StringToColor in Open is the reader for this colour format.
                        str += (str == "" ? "" : this.filterIO.SEPERATOR) + this.filterIO.SaveColor1(this.colorPar[i].Value);
                    }
                }
                for (int i = 0; i < this.listPar.Length; i++)
                {
                    if (this.listPar[i] != null)
                    {
                        str += (str == "" ? "" : this.filterIO.SEPERATOR) + this.listPar[i].Value.ToString();
                    }
                }
                // The order here (ints, bools, colours, lists, family name, size, style, then grid
                // size and cells column by column, then texts) must match Open exactly, because
                // fields carry no names and are read back by position only.
                str += (str == "" ? "" : this.filterIO.SEPERATOR) + this.familyName;
                // Once the family name is written, str is never empty, so the later fields always
                // need a leading separator.
                str += this.filterIO.SEPERATOR + this.filterIO.SaveFloat1(this.emSize, 1);
                // The style is written as its integer flag value. Open casts the parsed integer
                // back to FontStyle.
                str += this.filterIO.SEPERATOR + ((int)this.fontStyle);
                if (this.colors1 != null)
                {
                    // Open reads the width and then the height as separate fields at this point,
                    // before any cell.
                    str += this.filterIO.SEPERATOR + this.filterIO.SaveInt2(this.colors1.GetLength(0), this.colors1.GetLength(1));
                    for (int x = 0; x < this.colors1.GetLength(0); x++)
                    {
                        for (int y = 0; y < this.colors1.GetLength(1); y++)
                        {
                            // The x loop is outside, so a 2 by 2 grid is written as (0,0), (0,1),
                            // (1,0), (1,1). Open fills cells in the same order.
                            str += this.filterIO.SEPERATOR + this.filterIO.SaveColor1(this.colors1[x, y]);
                        }
                    }
                }
                // The texts come last, so a string saved before they were written still opens;
                // a separator inside a text is kept as "<pipe/>".
                for (int i = 0; i < this.stringPar.Length; i++)
                {
                    if (this.stringPar[i] != null)
                    {
                        str += this.filterIO.SEPERATOR + this.stringPar[i].Value.Replace(this.filterIO.SEPERATOR, "<pipe/>");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the build, and the text built so far is returned.
                MyMessageBox.ErrorBoxDev(ex);
            }
            return str;
        }

        public int Open(string file)
        {
            // Loading through this overload always records an undo step.
            return Open(file, true);
        }

        public int Open(string file, bool addToHistory)
        {
            int index = 0;
            try
            {
                string[] stack = this.filterIO.Split(file);
                // When Split returns no fields, nothing is changed and 0 is returned.
                if (stack.Length == 0)
                {
                    return index;
                }

                // Each call consumes a field only for a non-null slot. OpenInt, OpenBool and
                // OpenList advance the index before parsing, so a bad field is still consumed and
                // later fields stay aligned.
                for (int i = 0; i < this.intPar.Length; i++)
                {
                    OpenInt(this.intPar[i], stack, ref index);
                }
                for (int i = 0; i < this.boolPar.Length; i++)
                {
                    OpenBool(this.boolPar[i], stack, ref index);
                }
                for (int i = 0; i < this.colorPar.Length; i++)
                {
                    if (this.colorPar[i] != null && index < stack.Length)
                    {
                        // Unlike the other slot fields, a colour that fails to convert here goes
                        // to the outer handler, and loading ends at that point.
                        this.colorPar[i].Value = FilterIO.StringToColor(stack[index++]);
                    }
                }
                for (int i = 0; i < this.listPar.Length; i++)
                {
                    OpenList(this.listPar[i], stack, ref index);
                }
                // The font fields are read without bounds checks; a short or truncated string
                // throws here and the outer catch reports it, leaving the parameters already read
                // in place.
                this.familyName = stack[index++];
                // The invariant culture is used because Save writes the size through SaveFloat1,
                // so a decimal comma in the user's locale must not change parsing.
                this.emSize = float.Parse(stack[index++], System.Globalization.NumberFormatInfo.InvariantInfo);
                this.fontStyle = (FontStyle)int.Parse(stack[index++]);
                // Grid fields are read only when this object already has colors1. The saved text
                // and this object must agree on having a grid, or the text fields will be read
                // from grid data.
                if (this.colors1 != null)
                {
                    int width = this.colors1.GetLength(0);
                    int height = this.colors1.GetLength(1);
                    int newWidth = width;
                    int newHeight = height;

                    // A bad or missing width and height leaves newWidth and newHeight at the
                    // current grid size, so the cells are still read at that size.
                    try
                    {
                        newWidth = int.Parse(stack[index++]);
                        newHeight = int.Parse(stack[index++]);
                        // The grid only ever grows to hold the loaded size; a smaller saved grid
                        // fills its top-left part and the remaining cells stay white.
                        if (newWidth > width || newHeight > height)
                        {
                            // Example: a current 8 by 8 grid and a saved 10 by 6 grid give a new
                            // 10 by 8 grid.
                            this.colors1 = new Color[Math.Max(width, newWidth), Math.Max(height, newHeight)];
                        }
                    }
                    catch (Exception ex)
                    {
                        MyMessageBox.ErrorBoxDev(ex);
                    }
                    width = this.colors1.GetLength(0);
                    height = this.colors1.GetLength(1);
                    // Every cell is set to white first, so cells not covered by the loaded grid,
                    // or whose value fails to parse, end up white rather than keeping old colours.
                    for (int x = 0; x < width; x++)
                    {
                        for (int y = 0; y < height; y++)
                        {
                            this.colors1[x, y] = Color.White;
                        }
                    }
                    // The loops cover the saved size, not the grid size. A 4 by 4 saved grid in an
                    // 8 by 8 grid consumes 16 fields and fills only the top-left corner.
                    for (int x = 0; x < newWidth; x++)
                    {
                        for (int y = 0; y < newHeight; y++)
                        {
                            // A cell that cannot be read is skipped silently, keeping its white
                            // value, so a truncated grid still loads the cells before the break.
                            try
                            {
                                // The index advances even when the read fails, so a text shorter
                                // than the grid leaves the index past the last field, and the text
                                // slot below is not read.
                                this.colors1[x, y] = FilterIO.StringToColor(stack[index++]);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                for (int i = 0; i < this.stringPar.Length; i++)
                {
                    // A missing text field leaves the current text as it is, because of the index
                    // check.
                    if (this.stringPar[i] != null && index < stack.Length)
                    {
                        this.stringPar[i].Value = stack[index++].Replace("<pipe/>", this.filterIO.SEPERATOR);
                    }
                }

                // Passing false lets a caller load values without recording an undo step, for
                // example when it records one itself afterwards.
                if (addToHistory)
                {
                    AddToHistory();
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
            // The return value is the number of fields consumed, letting a caller continue reading
            // from the same split string.
            return index;
        }

        public void OpenInt(IntParameter par, string[] s, ref int i)
        {
            try
            {
                // A null slot or a used-up field list consumes nothing, matching Save, which
                // writes nothing for a null slot.
                if (par != null && i < s.Length)
                {
                    par.Value = int.Parse(s[i++]);
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }

        public void OpenBool(BoolParameter par, string[] s, ref int i)
        {
            try
            {
                if (par != null && i < s.Length)
                {
                    // The field is consumed before parsing, so a value other than True or False is
                    // reported and the next field is still read.
                    par.Value = bool.Parse(s[i++]);
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }

        public void OpenList(ListParameter par, string[] s, ref int i)
        {
            try
            {
                if (par != null && i < s.Length)
                {
                    // The stored number is taken as written. Save wrote the raw Value, including
                    // the list's Minimum.
                    par.Value = int.Parse(s[i++]);
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(ex);
            }
        }

        /// <summary>
        /// Copies the settings by saving to text and loading that text into the target, so the
        /// target must have a matching parameter layout.
        /// </summary>
        /// <summary>
        /// The favourite parameter sets (texts of Save) go with the stored filter when a dialog's
        /// clone is dropped.
        /// </summary>
        public void CloneFavorites(IFilter copy)
        {
            // The new list holds the same strings, so adding to or removing from either list
            // leaves the other unchanged.
            copy.GetFilterInfo().favorites = new List<string>(this.favorites);
        }

        public IFilter Clone(IFilter copy)
        {
            // The copy gets exactly the fields that this object's layout writes. Its own Open must
            // read them in the same order.
            string fileName = Save();
            copy.Open(fileName);
            // The same object passed in is returned, now holding the loaded values.
            return copy;
        }
        public T Clone<T>(T copy) where T : IFilter
        {
            // The generic form returns the argument with its own type, so callers need no cast.
            Clone((IFilter)copy);
            return copy;
        }

        /// <summary>
        /// Builds a status text such as "Name = value unit" for one int parameter, or the effect
        /// name when that parameter does not exist.
        /// </summary>
        public string Text(int language, int intIndex)
        {
            // intIndex is 1-based, so Text(language, 2) describes slot 1. An index of 0 or above 7
            // returns the effect name.
            int intIndex1 = intIndex - 1;
            if (intIndex1 >= 0 && intIndex1 < this.intPar.Length && this.intPar[intIndex1] != null)
            {
                return this.intPar[intIndex1].Name(language) + " = " + this.intPar[intIndex1].ValueUnit;
            }
            return LP.Name(language, this.effectType);
        }

        public string Text(int language, int intIndex1, int intIndex2)
        {
            string text1 = "", text2 = "";
            int intIndex = intIndex1 - 1;
            // Each index is checked on its own, so one missing parameter does not hide the other.
            if (intIndex >= 0 && intIndex < this.intPar.Length && this.intPar[intIndex] != null)
            {
                text1 = this.intPar[intIndex].Name(language) + " = " + this.intPar[intIndex].ValueUnit;
            }
            intIndex = intIndex2 - 1;
            if (intIndex >= 0 && intIndex < this.intPar.Length && this.intPar[intIndex] != null)
            {
                text2 = this.intPar[intIndex].Name(language) + " = " + this.intPar[intIndex].ValueUnit;
            }
            // Neither parameter gives the effect name; one gives just its text; both are joined by
            // a comma.
            if (text1 == "" && text2 == "")
            {
                return LP.Name(language, this.effectType);
            }
            else if (text1 != "" && text2 != "")
            {
                return text1 + ", " + text2;
            }
            else
            {
                return text1 + text2;
            }
        }

        public string TextIntBool(int language, int intIndex, int boolIndex)
        {
            // The int part falls back to the effect name, and the bool is appended after it when
            // present.
            string text = Text(language, intIndex);
            int boolIndex1 = boolIndex - 1;
            if (boolIndex1 >= 0 && boolIndex1 < this.boolPar.Length && this.boolPar[boolIndex1] != null)
            {
                // Bools are written as 1 or 0, not as True or False.
                text += ", " + this.boolPar[boolIndex1].Name(language) + " = " + (this.boolPar[boolIndex1].Value ? "1" : "0");
            }
            return text;
        }
        public string TextIntBool(int language, int intIndex, int boolIndex1, int boolIndex2)
        {
            // Builds on the single-bool form, so a missing first bool just leaves out its part.
            string text = TextIntBool(language, intIndex, boolIndex1);
            int boolIndex = boolIndex2 - 1;
            if (boolIndex >= 0 && boolIndex < this.boolPar.Length && this.boolPar[boolIndex] != null)
            {
                text += ", " + this.boolPar[boolIndex].Name(language) + " = " + (this.boolPar[boolIndex].Value ? "1" : "0");
            }
            return text;
        }

        /// <summary>
        /// These wrappers only forward to the Text methods under names that state the shape of the
        /// text.
        /// </summary>
        public string TextInt1(int language, int intIndex)
        {
            return Text(language, intIndex);
        }
        public string TextInt2(int language, int intIndex1, int intIndex2)
        {
            return Text(language, intIndex1, intIndex2);
        }
        public string TextInt12(int language)
        {
            return Text12(language);
        }
        public string TextInt123(int language)
        {
            return Text123(language);
        }
        public string TextInt1Bool1(int language, int intIndex, int boolIndex)
        {
            return TextIntBool(language, intIndex, boolIndex);
        }
        public string TextInt1Bool2(int language, int intIndex, int boolIndex1, int boolIndex2)
        {
            return TextIntBool(language, intIndex, boolIndex1, boolIndex2);
        }
        public string TextInt2Bool1(int language, int intIndex1, int intIndex2, int boolIndex)
        {
            // A missing bool adds nothing, because BoolText returns an empty string.
            return Text(language, intIndex1, intIndex2) + BoolText(language, boolIndex, ", ");
        }
        /// <summary>
        /// Text of one bool parameter (1-based), or the effect name when it does not exist.
        /// </summary>
        public string TextBool1(int language, int boolIndex)
        {
            string text = BoolText(language, boolIndex, "");
            return text == "" ? LP.Name(language, this.effectType) : text;
        }
        string BoolText(int language, int boolIndex, string separator)
        {
            // The index is 1-based like the other Text methods. The separator is added only when
            // the bool exists.
            boolIndex--;
            if (boolIndex >= 0 && boolIndex < this.boolPar.Length && this.boolPar[boolIndex] != null)
            {
                return separator + this.boolPar[boolIndex].Name(language) + " = " + (this.boolPar[boolIndex].Value ? "1" : "0");
            }
            return "";
        }
        public string TextList1(int language)
        {
            // Passes the stored List1 value, which is 0 when there is no first list; the effect
            // name is returned in that case anyway.
            return TextList1(language, List1);
        }
        /// <summary>
        /// Text of the first list parameter at the given entry, or the effect name without a list.
        /// </summary>
        public string TextList1(int language, int index)
        {
            return this.listPar[0] != null ? this.listPar[0].Text(language, index) : LP.Name(language, this.effectType);
        }
        public string TextList12(int language)
        {
            // The second list's text is added only when that list exists. Without a first list,
            // TextList1 gives the effect name.
            return this.listPar[1] != null ? TextList1(language) + ", " + this.listPar[1].Text(language) : TextList1(language);
        }
        public string TextList1Bool1(int language, int listIndex, int boolIndex)
        {
            listIndex--;
            // listIndex is 1-based. A missing list falls back to the effect name, and the bool
            // text is appended in either case.
            string text = (listIndex >= 0 && listIndex < this.listPar.Length && this.listPar[listIndex] != null) ? this.listPar[listIndex].Text(language) : LP.Name(language, this.effectType);
            return text + BoolText(language, boolIndex, ", ");
        }

        public string Text12(int language)
        {
            // Both ints must exist. If int 1 is missing but int 2 exists, the fallback
            // Text(language, 1) gives the effect name, not int 2.
            if (this.intPar[0] != null && this.intPar[1] != null)
            {
                return this.intPar[0].Name(language) + " = " + this.intPar[0].ValueUnit + ", " + this.intPar[1].Name(language) + " = " + this.intPar[1].ValueUnit;
            }
            return Text(language, 1);
        }
        public string Text123(int language)
        {
            // If any of the three is missing, the text falls back to Text12, which needs only the
            // first two.
            if (this.intPar[0] != null && this.intPar[1] != null && this.intPar[2] != null)
            {
                return this.intPar[0].Name(language) + " = " + this.intPar[0].ValueUnit + ", " + this.intPar[1].Name(language) + " = " + this.intPar[1].ValueUnit + ", " + this.intPar[2].Name(language) + " = " + this.intPar[2].ValueUnit;
            }
            return Text12(language);
        }
        
        public void InitIntParameter(int index, int language, MyTrackbar trackBar)
        {
            // Shows the parameter's name on the trackbar.
            InitIntParameter(index, language, trackBar, true);
        }
        public void InitIntParameter(int index, int language, MyTrackbar trackBar, bool setName)
        {
            // Indices here and in the Set and Text methods are 1-based, matching the Int1 to Int6
            // style names; 0 or out-of-range indices hide the control or fall back to the effect
            // name.
            index--;
            // Index 0, negative or above 7 gives null, and the trackbar is then hidden.
            IntParameter par = (index >= 0 && index < this.intPar.Length) ? this.intPar[index] : null;
            if (par != null && !par.Hide)
            {
                if (!setName)
                {
                    trackBar.Init("", par.Minimum, par.Maximum, par.Value);
                }
                else
                {
                    // Counts visible int parameters to decide whether to pass the list of labels.
                    int count = 0;
                    for (int i = 0; i < this.intPar.Length; i++)
                    {
                        if (this.intPar[i] != null && !this.intPar[i].Hide)
                        {
                            count++;
                        }
                    }
                    // With more than one visible int parameter, every visible label is passed to
                    // the trackbar, in array order; a single parameter gets none.
                    if (count > 1)
                    {
                        string[] labels = new string[count];
                        int j = 0;
                        for (int i = 0; i < this.intPar.Length; i++)
                        {
                            if (this.intPar[i] != null && !this.intPar[i].Hide)
                            {
                                labels[j++] = this.intPar[i].NameUnit(language);
                            }
                        }
                        // The current parameter's name goes in its own argument, and the full
                        // label list is passed as well.
                        trackBar.Init(par.NameUnit(language), par.Minimum, par.Maximum, par.Value, labels);
                    }
                    else
                    {
                        trackBar.Init(par.NameUnit(language), par.Minimum, par.Maximum, par.Value);
                    }
                }
                trackBar.Visible = true;
                // The gradient colours are written only when IsGradient is true. Otherwise the
                // trackbar keeps the colours it had.
                trackBar.IsGradient = par.IsGradient;
                if (par.IsGradient)
                {
                    trackBar.GradientColor1 = par.Color1;
                    trackBar.GradientColor2 = par.Color2;
                }
            }
            else
            {
                // A hidden or missing parameter hides the trackbar.
                trackBar.Visible = false;
            }
        }

        /// <summary>
        /// With setVisible false the trackbar keeps the visibility it had.
        /// </summary>
        public void InitIntParameter(int index, int language, MyTrackbar trackBar, bool setName, bool setVisible)
        {
            // The visibility is saved before the inner call, which always sets Visible.
            bool visible = trackBar.Visible;
            InitIntParameter(index, language, trackBar, setName);
            if (!setVisible)
            {
                trackBar.Visible = visible;
            }
        }
        /// <summary>
        /// The name and unit go to the label (when there is one) instead of the trackbar.
        /// </summary>
        public void InitIntParameter(int index, int language, MyTrackbar trackBar, Label label)
        {
            // With setName false, the trackbar gets an empty name.
            InitIntParameter(index, language, trackBar, false);
            if (label != null)
            {
                // The same 1-based check as the inner call, done without changing index. The
                // label's visibility follows the trackbar.
                IntParameter par = (index > 0 && index <= this.intPar.Length) ? this.intPar[index - 1] : null;
                label.Visible = trackBar.Visible;
                if (par != null)
                {
                    label.Text = par.NameUnit(language);
                }
            }
        }

        public void InitBoolParameter(int index, int language, CheckBox checkBox)
        {
            index--;
            // Index is 1-based. A missing or hidden bool hides the check box.
            BoolParameter par = (index >= 0 && index < this.boolPar.Length) ? this.boolPar[index] : null;
            if (par != null && !par.Hide)
            {
                checkBox.Text = par.Name(language);
                checkBox.Checked = par.Value;
                checkBox.Visible = true;
            }
            else
            {
                checkBox.Visible = false;
            }
        }
        public void InitColorParameter(int index, int language, Label label, Button button, Button btnPick)
        {
            index--;
            // The colour swatch and the pick button are shown or hidden together with the label.
            ColorParameter par = (index >= 0 && index < this.colorPar.Length) ? this.colorPar[index] : null;
            if (par != null && !par.Hide)
            {
                label.Text = par.Name(language);
                button.BackColor = par.Value;
                label.Visible = button.Visible = btnPick.Visible = true;
            }
            else
            {
                label.Visible = button.Visible = btnPick.Visible = false;
            }
        }
        public void InitListParameter(int index, int language, Label label, ComboBox cmbList)
        {
            index--;
            // Index is 1-based. A missing or hidden list hides both the label and the combo box.
            ListParameter par = (index >= 0 && index < this.listPar.Length) ? this.listPar[index] : null;
            if (par != null && !par.Hide)
            {
                label.Text = par.Name(language);
                cmbList.Items.Clear();
                // Item sources are tried in order: Items, StringItems, EffectItems, and only then
                // plain numbers.
                if (par.Items != null)
                {
                    // With Items or StringItems set, Maximum items are added starting from index
                    // 0, so those arrays must hold at least Maximum entries.
                    for (int i = 0; i < par.Maximum; i++)
                    {
                        cmbList.Items.Add(LP.Text(language, par.Items[i]));
                    }
                }
                else if (par.StringItems != null)
                {
                    for (int i = 0; i < par.Maximum; i++)
                    {
                        cmbList.Items.Add(par.StringItems[i]);
                    }
                }
                else if (par.EffectItems != null)
                {
                    for (int i = 0; i < par.Maximum; i++)
                    {
                        cmbList.Items.Add(LP.Name(language, par.EffectItems[i]));
                    }
                }
                else
                {
                    // Plain numbers run from Minimum to Maximum minus 1. With Minimum 1, Maximum 5
                    // and a non-empty Unit, the items are the numbers 1 to 4, each followed by a
                    // space and the unit.
                    for (int i = par.Minimum; i < par.Maximum; i++)
                    {
                        cmbList.Items.Add(i.ToString() + (par.Unit.Length > 0 ? " " : "") + par.Unit);
                    }
                }
                // SelectedIndex is counted from Minimum because the plain-number list starts at
                // Minimum; SetListParameter adds Minimum back when storing.
                cmbList.SelectedIndex = par.Value - par.Minimum;
                // In the example above, a Value of 3 selects index 2.
                label.Visible = cmbList.Visible = true;
            }
            else
            {
                label.Visible = cmbList.Visible = false;
            }
        }

        public void InitStringParameter(int language, TextBox textBox, Button btnFont)
        {
            // Only the first string parameter is shown, because there is one text box.
            StringParameter par = this.stringPar[0];
            // A missing or hidden text parameter also hides the font button.
            if (par != null && !par.Hide)
            {
                textBox.Text = par.Value;
                textBox.Visible = true;
                btnFont.Visible = true;
            }
            else
            {
                textBox.Visible = false;
                btnFont.Visible = false;
            }
        }

        public void SetIntParameter(Form form, Preview preview, bool updating, int index, int value, bool isFast)
        {
            // During programmatic updates of the controls no value is stored. Fast, live changes
            // are dropped when the effect was not built with isFast, so slow effects only react to
            // the final value.
            if (updating || (isFast && !this.isFast))
            {
                return;
            }
            // The wait cursor is shown only for the final, full-quality refresh, and fast drag
            // updates do not flicker the cursor.
            if (!isFast)
            {
                form.Cursor = Cursors.WaitCursor;
            }
            try
            {
                // Index is 1-based. An out-of-range index stores nothing, but the preview is still
                // refreshed.
                index--;
                if (index >= 0 && index < this.intPar.Length && this.intPar[index] != null)
                {
                    this.intPar[index].Value = value;
                }
                // The flag passed to RefreshFilter is the reverse of isFast, so a fast update asks
                // for the lighter refresh.
                preview.RefreshFilter(!isFast);
            }
            catch (Exception ex)
            {
                // The error is reported and execution continues, so the cursor below is still
                // reset after a failure.
                MyMessageBox.ErrorBoxDev(form, ex);
            }
            if (!isFast)
            {
                form.Cursor = Cursors.Default;
            }
        }
        public void SetBoolParameter(Form form, Preview preview, bool updating, int index, bool value)
        {
            if (updating)
            {
                return;
            }
            // Bool, colour and list changes have no fast path. They always show the wait cursor
            // and pass true to RefreshFilter.
            form.Cursor = Cursors.WaitCursor;
            try
            {
                index--;
                if (index >= 0 && index < this.boolPar.Length && this.boolPar[index] != null)
                {
                    // No undo snapshot is added by any Set method here.
                    this.boolPar[index].Value = value;
                }
                preview.RefreshFilter(true);
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(form, ex);
            }
            form.Cursor = Cursors.Default;
        }
        public void SetColorParameter(Form form, Preview preview, bool updating, int index, Color color)
        {
            if (updating)
            {
                return;
            }
            form.Cursor = Cursors.WaitCursor;
            try
            {
                index--;
                if (index >= 0 && index < this.colorPar.Length && this.colorPar[index] != null)
                {
                    this.colorPar[index].Value = color;
                }
                preview.RefreshFilter(true);
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(form, ex);
            }
            form.Cursor = Cursors.Default;
        }
        public void SetListParameter(Form form, Preview preview, bool updating, int index, int selectedIndex)
        {
            if (updating)
            {
                return;
            }
            form.Cursor = Cursors.WaitCursor;
            try
            {
                index--;
                if (index >= 0 && index < this.listPar.Length && this.listPar[index] != null)
                {
                    // The stored value is the combo index plus Minimum, the inverse of
                    // InitListParameter.
                    this.listPar[index].Value = this.listPar[index].Minimum + selectedIndex;
                }
                preview.RefreshFilter(true);
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(form, ex);
            }
            form.Cursor = Cursors.Default;
        }
        public void SetStringParameter(Form form, Preview preview, bool updating, int index, string value)
        {
            if (updating)
            {
                return;
            }
            form.Cursor = Cursors.WaitCursor;
            try
            {
                index--;
                if (index >= 0 && index < this.stringPar.Length && this.stringPar[index] != null)
                {
                    this.stringPar[index].Value = value;
                }
                // Text edits pass false to RefreshFilter, the same flag that SetIntParameter
                // passes for a fast update.
                preview.RefreshFilter(false);
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(form, ex);
            }
            form.Cursor = Cursors.Default;
        }

        public void SetFont(Form form, Preview preview)
        {
            try
            {
                FontDialog fontDialog = new FontDialog();
                // The dialog opens on the current font in point units, so emSize is taken and
                // stored in points.
                fontDialog.Font = Fonts.GetFont(this.familyName, this.emSize, this.fontStyle, GraphicsUnit.Point);
                // Cancelling the dialog leaves the family, style and size unchanged and skips the
                // refresh.
                if (fontDialog.ShowDialog() == DialogResult.OK)
                {
                    this.familyName = fontDialog.Font.FontFamily.Name;
                    this.fontStyle = fontDialog.Font.Style;
                    // Font.Size is in the font's own unit, which is points for a font built with
                    // GraphicsUnit.Point.
                    this.emSize = fontDialog.Font.Size;
                    preview.RefreshFilter(true);
                }
                fontDialog.Dispose();
                fontDialog = null;
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBox(form, ex);
            }
        }

        /// <summary>
        /// Copies only the top-left size by size square; colors and this.colors1 must both be at
        /// least that large, or the exception is reported and the preview is not refreshed.
        /// </summary>
        public void SetColors(Form form, Preview preview, bool updating, Color[,] colors, int size)
        {
            if (updating)
            {
                return;
            }
            try
            {
                // A size of 0 copies nothing but still refreshes the preview.
                for (int x = 0; x < size; x++)
                {
                    for (int y = 0; y < size; y++)
                    {
                        this.colors1[x, y] = colors[x, y];
                    }
                }
                preview.RefreshFilter(true);
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(form, ex);
            }
        }

        public void ClearColors(Form form, Preview preview, bool updating, Color color)
        {
            if (updating)
            {
                return;
            }
            try
            {
                // The whole grid is filled whatever its size. Without a grid, the access throws
                // and the error is reported instead of a refresh.
                for (int x = 0; x < this.colors1.GetLength(0); x++)
                {
                    for (int y = 0; y < this.colors1.GetLength(1); y++)
                    {
                        this.colors1[x, y] = color;
                    }
                }
                preview.RefreshFilter(true);
            }
            catch (Exception ex)
            {
                MyMessageBox.ErrorBoxDev(form, ex);
            }
        }
    }
}
