/*
 * Describes the adjustable settings of a filter and keeps snapshots of them. FilterParameter holds
 * what every setting shares: a name and a description as LanguageItem keys, turned into text
 * through LP for a given language, plus an optional unit and a hide flag. IntParameter,
 * BoolParameter, ColorParameter, ListParameter and StringParameter each add a typed Value. The
 * numeric and list kinds clamp Value to their range on every set, so their constructors set the
 * bounds before the value. Each kind builds copies of itself in Clone, and FIHistory uses these
 * clones to copy a FilterInfo's parameters, font and color grid into a snapshot.
 */
using System.Drawing;

namespace RenleZa
{
    /// <summary>
    /// Base of all parameter kinds; the fields are protected so subclass constructors and Clone
    /// methods can set and read them directly.
    /// </summary>
    public class FilterParameter
    {        
        protected bool hide = false;
        /// <summary>
        /// Defaults used by the parameterless constructors: the generic Parameter name and no
        /// description.
        /// </summary>
        protected LanguageItem name = LanguageItem.Parameter;
        protected LanguageItem desc = LanguageItem.Null;
        /// <summary>
        /// An empty unit means no unit, and NameUnit then adds no brackets.
        /// </summary>
        protected string unit = "";

        public FilterParameter() { }

        public FilterParameter(LanguageItem name, LanguageItem desc)
        {
            this.name = name;
            this.desc = desc;
        }

        public FilterParameter(LanguageItem name, LanguageItem desc, bool hide)
        {
            this.name = name;
            this.desc = desc;
            this.hide = hide;
        }

        public FilterParameter(LanguageItem name, LanguageItem desc, string unit, bool hide)
        {
            this.name = name;
            this.desc = desc;
            this.unit = unit;
            this.hide = hide;
        }

        public LanguageItem Name()
        {
            return name;
        }

        public string Name(int language)
        {
            return LP.Text(language, name);
        }

        public string GetName(int language)
        {
            return Name(language);
        }

        public string Unit
        {
            get
            {
                return unit;
            }
        }

        public string NameUnit(int language)
        {
            // Adds the unit in brackets only when one is set: a name that translates to Width with
            // unit px gives Width (px), and with no unit just Width.
            return LP.Text(language, name) + (unit == "" ? "" : " (" + unit + ")");
        }

        public LanguageItem Description
        {
            get { return desc; }
            set { desc = value; }
        }
        
        public string GetDescription(int language)
        {
            // A Null description yields an empty string instead of being passed to LP for lookup.
            if (desc == LanguageItem.Null) return "";
            return LP.Text(language, desc);
        }

        public bool Hide
        {
            get { return hide; }
            set { hide = value; }
        }

    }
    /// <summary>
    /// Class describing an int-Parameter of a reflexive filter like hue, contrast, saturation, emboss, sharpness ...
    /// <para>use the constructors IntParameter()</para>
    /// </summary>
    public class IntParameter : FilterParameter
    {
        /// <summary>
        /// IsGradient starts false and is switched on by the nine-argument constructor and by
        /// SetGradient, which also set the two colors; black and white are the defaults otherwise.
        /// </summary>
        public bool IsGradient = false;
        public Color Color1 = Color.Black;
        public Color Color2 = Color.White;

        /// <summary>
        /// Backing store for Value; it is only written through the Value setter, so it lies within
        /// Minimum and Maximum as they were at the time of writing.
        /// </summary>
        private int value;

        public IntParameter() { }

        /// <summary>
        /// The first argument is the description and the second the name, the reverse of the base
        /// constructor's order. Only the Threshold name gets the 0–255 range with 128; any other
        /// name keeps the field defaults, range 0–100 and value 0.
        /// </summary>
        public IntParameter(LanguageItem desc, LanguageItem name)
            : base(name, desc, "", false)
        {
            if(name == LanguageItem.Threshold) 
            {
                Minimum = 0;
                Maximum = 255;
                Value = 128;
            }
        }

        /// <summary>
        /// The threshold of the effects that use this form (0–255, starting at 128), whatever its
        /// texts.
        /// </summary>
        public IntParameter(LanguageItem desc, LanguageItem name, bool hide)
            : this(desc, name)
        {
            // Runs after the chained constructor, so it overrides both hide and whatever range
            // that one chose.
            this.hide = hide;
            Minimum = 0;
            Maximum = 255;
            Value = 128;
        }

        /// <summary>
        /// Uses the description also as the name and leaves the unit empty.
        /// </summary>
        public IntParameter(LanguageItem desc, int value, int min, int max)
            : this(desc, value, min, max, desc, "")
        {
        }

        public IntParameter(LanguageItem desc, int value, int min, int max, LanguageItem paramDescription)
            : this(desc, value, min, max, paramDescription, "")
        {
        }

        public IntParameter(LanguageItem desc, int value, int min, int max, LanguageItem paramDescription, string unit)
            : base(paramDescription, desc, unit, false)
        {
            // Bounds go in before Value because the setter clamps against them: value 200 with
            // range 0–255 stays 200, whereas setting it before the bounds would clamp it to the
            // default maximum 100.
            Minimum = min;
            Maximum = max;
            Value = value;
        }

        public IntParameter(LanguageItem desc, int value, int minimum, int maximum, LanguageItem name, string unit, bool hide)
            : base(name, desc, unit, hide)
        {
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
        }

        public IntParameter(LanguageItem desc, int value, int minimum, int maximum, LanguageItem name, string unit, bool hide, System.Drawing.Color color1, System.Drawing.Color color2)
            : base(name, desc, unit, hide)
        {
            Minimum = minimum;
            Maximum = maximum;
            Value = value;
            // Passing colors to this constructor always switches the gradient on.
            IsGradient = true;
            Color1 = color1;
            Color2 = color2;
        }

        /// <summary>
        /// A hidden placeholder that fills an int slot no control shows.
        /// </summary>
        public static IntParameter Dummy()
        {
            // Range 0–100 with value 0, no texts, and hidden.
            return new IntParameter(LanguageItem.Null, 0, 0, 100, LanguageItem.Null, "", true);
        }

        public void SetGradient(Color color1, Color color2)
        {
            IsGradient = true;
            Color1 = color1;
            Color2 = color2;
        }

        public IntParameter Clone()
        {
            // The nine-argument constructor forces IsGradient on, so the next line restores this
            // instance's flag. Value passes through the setter again against the copied bounds.
            IntParameter p = new IntParameter(desc, Value, Minimum, Maximum, name, unit, hide, Color1, Color2);
            p.IsGradient = IsGradient;
            return p;
        }

        public int Value
        {
            get { return value; }
            set
            {
                // Clamps instead of rejecting: with range 0–100, -5 becomes 0 and 250 becomes 100.
                if (value < Minimum)
                    this.value = Minimum;
                else if (value > Maximum)
                    this.value = Maximum;
                else
                    this.value = value;
            }
        }

        /// <summary>
        /// Public fields; assigning them does not re-clamp a Value already stored.
        /// </summary>
        public int Minimum;

        public int Maximum = 100;

        public string ValueUnit
        {
            // The number, a space, then the unit; for example 40 and % give 40 %.
            get { return this.value.ToString() + " " + Unit; }
        }
    }
    /// <summary>
    /// Class describing an bool-Parameter of a reflexive filter
    /// <para>use the constructors BoolParameter()</para>
    /// </summary>
    public class BoolParameter : FilterParameter
    {
        public bool Value;
        public BoolParameter() { }

        public BoolParameter(bool value) : base(LanguageItem.Parameter, LanguageItem.Null, false)
        {
            Value = value;
        }

        /// <summary>
        /// Uses the description key also as the name.
        /// </summary>
        public BoolParameter(LanguageItem desc, bool value)
            : this(desc, value, desc)
        {
        }

        public BoolParameter(LanguageItem desc, bool value, LanguageItem name)
            : base(name, desc, false)
        {
            Value = value;
        }

        public BoolParameter(LanguageItem desc, bool value, LanguageItem name, bool hide)
            : base(name, desc, hide)
        {
            Value = value;
        }

        public BoolParameter Clone()
        {
            // Copies name, description, hide and value; no Bool constructor takes a unit, so the
            // copy's unit is empty.
            return new BoolParameter(desc, Value, name, hide);
        }
    }

    public class ColorParameter : FilterParameter
    {
        public Color Value = Color.White;

        public ColorParameter(Color value) :
            base(LanguageItem.Color, LanguageItem.Null, false)
        {
            Value = value;
        }

        /// <summary>
        /// The base gets the generic color description, which SetDescription then replaces
        /// according to the name.
        /// </summary>
        public ColorParameter(Color value, LanguageItem name) :
            base(name, LanguageItem.DESC_Color, false)
        {
            Value = value;
            SetDescription();
        }

        public ColorParameter(Color value, LanguageItem name, bool hide) :
            base(name, LanguageItem.DESC_Color, hide)
        {
            Value = value;
            SetDescription();
        }

        /// <summary>
        /// Uses the description key also as the name, with no SetDescription step.
        /// </summary>
        public ColorParameter(LanguageItem desc, Color value) :
            base(desc, desc, false)
        {
            Value = value;
        }

        public ColorParameter(LanguageItem desc, Color value, LanguageItem name) :
            base(name, desc, false)
        {
            Value = value;
        }

        public ColorParameter(LanguageItem desc, Color value, LanguageItem name, bool hide):
            base(name, desc, hide)
        {
            Value = value;
        }

        public ColorParameter Clone()
        {
            // Goes through a constructor that keeps desc as given, so a description picked by
            // SetDescription is copied rather than derived again.
            return new ColorParameter(desc, Value, name, hide);
        }

        private void SetDescription()
        {
            // Names Color1 to Color5 get their matching numbered description; any other name falls
            // back to DESC_Color.
            if (name == LanguageItem.Color1) desc = LanguageItem.DESC_Color1;
            else if (name == LanguageItem.Color2) desc = LanguageItem.DESC_Color2;
            else if (name == LanguageItem.Color3) desc = LanguageItem.DESC_Color3;
            else if (name == LanguageItem.Color4) desc = LanguageItem.DESC_Color4;
            else if (name == LanguageItem.Color5) desc = LanguageItem.DESC_Color5;
            else desc = LanguageItem.DESC_Color;
        }
    }

    /// <summary>
    /// Class describing a list-Parameter of a reflexive filter
    /// <para>use the constructors ListParameter()</para>
    /// <para>it is possible to add LanguageItems to the List or ohter Strings (not translatable)</para>
    /// </summary>
    public class ListParameter : FilterParameter
    {
        #region Construct
        public ListParameter() { }

        public ListParameter(LanguageItem desc, int value, int minimum, int maximum, LanguageItem name, string unit)
            : base(name, desc, unit, false)
        {
            Minimum = minimum;
            // Maximum is stored one past the highest allowed value, the same exclusive bound the
            // item constructors get from the item count; minimum 1 and maximum 5 store 6 and allow
            // values 1 to 5.
            Maximum = maximum + 1;
            Value = value;
        }

        public ListParameter(LanguageItem desc, int value, int minimum, int maximum, LanguageItem name)
            : this(desc, value, minimum, maximum, name, "")
        {
        }

        public ListParameter(LanguageItem desc, int value, int minimum, int maximum, LanguageItem name, string unit, bool hide)
            : this(desc, value, minimum, maximum, name, unit)
        {
            this.hide = hide;
        }

        /// <summary>
        /// Chains to the LanguageItem item constructor, then sets hide, which that constructor
        /// leaves false.
        /// </summary>
        public ListParameter(LanguageItem desc, int value, LanguageItem name, string unit, bool hide, params LanguageItem[] items)
            : this(desc, value, name, unit, items)
        {
            this.hide = hide;
        }

        public ListParameter(LanguageItem desc, int value, LanguageItem name, string unit, EffectType[] effectItems)
            : base(name, desc, unit, false)
        {
            this.EffectItems = effectItems;
            Maximum = effectItems == null ? 0 : effectItems.Length;
            Value = value;
        }

        public ListParameter(LanguageItem desc, int value, LanguageItem name, string unit, params LanguageItem[] items)
            : base(name, desc, unit, false)
        {
            this.Items = items;
            // Minimum stays 0, so Value is limited to 0 through count minus 1: with three items,
            // value 5 becomes 2. A null or empty array gives Maximum 0, and Value then ends at -1
            // for any value of 0 or more.
            if (Items == null) Maximum = 0;
            else Maximum = Items.Length;
            Value = value;
        }

        public ListParameter(LanguageItem desc, int value, LanguageItem name, string unit, string[] stringItems)
            : base(name, desc, unit, false)
        {
            this.StringItems = stringItems;
            if (StringItems == null) Maximum = 0;
            else Maximum = StringItems.Length;
            Value = value;
        }

        public ListParameter Clone()
        {
            // Every constructor that CloneItems calls passes hide as false, so the flag is copied
            // afterwards.
            ListParameter p = CloneItems();
            p.hide = hide;
            return p;
        }

        ListParameter CloneItems()
        {
            // EffectItems is checked first, then Items, then StringItems, and only the first
            // non-null array goes into the clone. It is copied into a new array so the clone and
            // the original do not share one.
            if (EffectItems != null)
            {
                return new ListParameter(desc, Value, name, unit, (EffectType[])EffectItems.Clone());
            }
            if (Items != null)
            {
                LanguageItem[] items = new LanguageItem[Items.Length];
                for (int i = 0; i < Items.Length; i++)
                    items[i] = Items[i];

                return new ListParameter(desc, Value, name, unit, items);
            }
            else if (StringItems != null)
            {
                string[] items = new string[StringItems.Length];
                for (int i = 0; i < StringItems.Length; i++)
                    items[i] = StringItems[i];

                return new ListParameter(desc, Value, name, unit, items);
            }
            else
            {
                // With no item arrays it passes Maximum minus 1 because that constructor adds 1
                // back: a stored Maximum of 6 goes in as 5 and comes out as 6 again.
                return new ListParameter(desc, Value, Minimum, Maximum-1, name, unit);
            }
        }
        #endregion
        #region Public Methods and Properties
        public int Value
        {
            get { return value; }
            set
            {
                // The upper bound is exclusive: Maximum 4 allows at most 3, and any larger value
                // is set to 3.
                if (value < Minimum)
                    this.value = Minimum;
                else if (value > Maximum-1)
                    this.value = Maximum-1;
                else
                    this.value = value;
            }
        }

        public string Text(int language, int index)
        {
            // Builds "name = entry", taking the entry from the first of Items (through LP.Text),
            // EffectItems (through LP.Name) or StringItems that is present and holds the index. If
            // none does, it shows the index and the unit with no space between, so index 3 with
            // unit px gives = 3px.
            string text = Name(language);
            if (Items != null && index >= 0 && index < Items.Length)
            {
                text = text + " = " + LP.Text(language, Items[index]);
            } else if (EffectItems != null && index >= 0 && index < EffectItems.Length)
            {
                text = text + " = " + LP.Name(language, EffectItems[index]);
            } else if (StringItems != null && index >= 0 && index < StringItems.Length)
            {
                text = text + " = " + StringItems[index];
            } else
            {
                text = text + " = " + index.ToString() + Unit;
            }
            return text;
        }

        public string Text(int language)
        {
            return Text(language, Value);
        }
        #endregion
        #region Fields
        /// <summary>
        /// Maximum is exclusive, as set up by the constructors. Each constructor sets at most one
        /// of the three arrays, but all are public and can be reassigned later.
        /// </summary>
        public int Minimum;
        public int Maximum;
        public LanguageItem[] Items;
        public string[] StringItems;
        public EffectType[] EffectItems;
        private int value;
        #endregion
    }
    /// <summary>
    /// Class describing an string-Parameter of a reflexive filter
    /// <para>use the constructors StringParameter()</para>
    /// </summary>
    public class StringParameter : FilterParameter
    {
        public string Value = "";

        public StringParameter() { }

        public StringParameter(string value) : base(LanguageItem.Parameter, LanguageItem.Null, false) {
            this.Value = value;
        }

        public StringParameter(LanguageItem desc, string value, LanguageItem name)
            : base(name, desc, false)
        {
            this.Value = value;
        }

        public StringParameter Clone()
        {
            // The copy is built with hide false and no unit, whatever the original's.
            return new StringParameter(desc, Value, name);
        }
    }

    /// <summary>
    /// Snapshot of a FilterInfo's settings: separate clones of each parameter, plus the font values
    /// and a copy of the color grid.
    /// </summary>
    public class FIHistory
    {
        public IntParameter[] intPar = new IntParameter[7];
        public BoolParameter[] boolPar = new BoolParameter[7];
        public ColorParameter[] colorPar = new ColorParameter[7];
        public ListParameter[] listPar = new ListParameter[3];
        public StringParameter[] stringPar = new StringParameter[1];

        public string familyName = "Arial";
        public float emSize = 10f;
        public System.Drawing.FontStyle fontStyle;

        /// <summary>
        /// Stays null when the source has no colors1 grid.
        /// </summary>
        public Color[,] colors;

        public FIHistory(FilterInfo info)
        {
            // Slot counts are fixed at 7, 7, 7, 3 and 1. The info arrays are read at the same
            // indexes and must be at least that long. Empty slots stay null.
            for (int i = 0; i < intPar.Length; i++) if (info.intPar[i] != null) intPar[i] = info.intPar[i].Clone();
            for (int i = 0; i < boolPar.Length; i++) if (info.boolPar[i] != null) boolPar[i] = info.boolPar[i].Clone();
            for (int i = 0; i < colorPar.Length; i++) if (info.colorPar[i] != null) colorPar[i] = info.colorPar[i].Clone();
            for (int i = 0; i < listPar.Length; i++) if (info.listPar[i] != null) listPar[i] = info.listPar[i].Clone();
            for (int i = 0; i < stringPar.Length; i++) if (info.stringPar[i] != null) stringPar[i] = info.stringPar[i].Clone();
            familyName = info.familyName;
            emSize = info.emSize;
            fontStyle = info.fontStyle;
            if (info.colors1 != null)
            {
                // Sized from the source in both dimensions and copied cell by cell, so later edits
                // to the source grid do not reach the snapshot.
                colors = new Color[info.colors1.GetLength(0), info.colors1.GetLength(1)];
                for (int x = 0; x < colors.GetLength(0); x++)
                    for (int y = 0; y < colors.GetLength(1); y++)
                        colors[x, y] = info.colors1[x, y];
            }
        }
    }
}
