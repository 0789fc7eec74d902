/*
 * Renders a tiled pattern of interlocking figures of the kind chosen by the list parameter, then
 * hands the drawing to ApplyBrush together with the source image. Each kind keeps its own editable
 * edge points and eye positions in an MCEscherData record. The data property and the P1, P2, Eye1,
 * Eye2 and EyeSize accessors act on the record for the current list index. Apply scales the points
 * from a 100-unit tile space to the cell size. It then completes the closed outline by mirroring,
 * rotating or shifting the edges, and stamps it over a grid with transforms and colors set per
 * kind. SetXML writes and reads all seven records in one fixed order, and SetParam fills the
 * preset table.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using RenleZa;

namespace PopArtLibrary
{
	/// <summary>
	/// Apply uses the settings this way: Int1 is the column count and List1 the kind. Bool1 turns
	/// on outlines and pupils, Bool2 curves instead of polygons, Bool3 round joins and Bool4 eyes.
	/// Color1 is the background, Color2 and Color3 are the figure fills and Color4 is the outline.
	/// </summary>
	public class MCEscher : Filter
	{
		/// <summary>
		/// Number of kinds. mcEscherData, GetParamCount and the save and load loops are all sized
		/// by it, and Init casts 0 up to it into EscherType values.
		/// </summary>
		private const int TYPE_COUNT = 7;
		/// <summary>
		/// One point record per kind, indexed by the EscherType value, so edits made while one kind
		/// is selected stay in place when another kind is chosen.
		/// </summary>
		private MCEscherData[] mcEscherData = new MCEscherData[TYPE_COUNT];

		public MCEscher() : base()
		{
			// Init registers the parameters and also fills mcEscherData, so every new instance,
			// including the one Clone creates, has a record for each kind.
			Init();
		}

		public override void Init()
		{
			effectType = EffectType.MCEscher;
			// Registers the column count (6, with bounds 2 and 50), the four toggles, four colors,
			// and a list of the EscherType names whose selected index becomes List1.
			info.Initialize(effectType, false, true, true,
				new IntParameter[] { new IntParameter(LanguageItem.Columns, 6, 2, 50) },
				new BoolParameter[] { new BoolParameter(LanguageItem.Outline, true), new BoolParameter(LanguageItem.Curve, false), new BoolParameter(LanguageItem.Round, true), new BoolParameter(LanguageItem.Eyes, true) },
				new ColorParameter[] { new ColorParameter(LanguageItem.Background, Color.FromArgb(90, 24, 22)), new ColorParameter(LanguageItem.Color, Color.FromArgb(205, 133, 63)), new ColorParameter(LanguageItem.Color, Color.FromArgb(204, 122, 40)), new ColorParameter(LanguageItem.Outline, Color.Black) },
				new ListParameter(LanguageItem.Type, 0, LanguageItem.Pattern, "", Enum.GetNames(typeof(EscherType))));
			// Builds new records by casting each index to EscherType, which replaces any points
			// edited earlier if Init runs again.
			for (int i = 0; i < TYPE_COUNT; i++)
				mcEscherData[i] = new MCEscherData((EscherType)i);
		}

        public EscherType EscherType
        {
            // Returns the type stored in the current record, not a cast of List1.
            get { return mcEscherData[info.List1].type; }
        }

        public override void RandomValues()
        {
            // Randomizes every parameter, then overrides the column count through Utility.Rand
            // with bounds 2 and 19, a narrower range than the declared 2 to 50.
            info.RandomValues(rand);
            info.Int1 = Utility.Rand(rand, 2, 19);
        }

        public override IFilter Clone()
        {
            // base.Clone receives a new MCEscher whose constructor has already built its records.
            return base.Clone(new MCEscher());
        }

        public override void SetXML(bool save, XmlDocument xmlDoc, XmlElement xmlCustomData)
        {
            string s = "";
            if (save)
            {
                // Concatenates each record's Save output in index order; the load loop below must
                // consume the records in that same order.
                for (int i = 0; i < TYPE_COUNT; i++)
                    s += mcEscherData[i].Save(filterIO);
                // Drops the first character of the joined string before it is stored.
                s = s.Substring(1);
            }
            // The call is the same in both directions, and s is passed by ref so that a load can
            // replace it.
            XML.SetString(save, xmlDoc, xmlCustomData, "EscherData", ref s, s);
            if (!save)
            {
                int j = 0;
                // Each Open reads s from position j and returns where the next record starts,
                // chaining through all seven records.
                for (int i = 0; i < TYPE_COUNT; i++)
                    j = mcEscherData[i].Open(filterIO, s, j);
            }
        }

        public override int GetParamCount()
        {
            // Five presets per kind, one for each column count from 4 to 8, giving 35 in all.
            return TYPE_COUNT * 5;
        }

        public override int GetParamMainIndex()
        {
            // Preset 0 is the first kind with 4 columns.
            return 0;
        }

        public override void SetParam(int index)
        {
            // Splits the preset index into kind and column count. Example: index 12 gives kind 2
            // and Int1 = 4 + 12 - 10 = 6.
            int i = index / 5;
            info.List1 = i;
            info.Int1 = 4 + index - 5 * i;
            // Every preset turns on outlines, round joins and eyes with a black outline. Bool2 is
            // set only for Swans and otherwise keeps its current value; Color3 likewise keeps its
            // value for kinds that don't assign it.
            info.Bool1 = true;
            info.Bool3 = true;
            info.Bool4 = true;
            info.Color4 = Color.Black;
            EscherType type = (EscherType)info.List1;
            if (type == EscherType.Lizards)
            {
                info.Color1 = Color.FromArgb(90, 24, 22);
                info.Color2 = Color.FromArgb(205, 133, 63);
            }
            else if (type == EscherType.Pegasus)
            {
                info.Color1 = Color.FromArgb(200, 68, 24);
                info.Color2 = Color.FromArgb(255, 248, 192);
            }
            else if (type == EscherType.Horsemen)
            {
                info.Color1 = Color.FromArgb(49, 157, 166);
                info.Color2 = Color.FromArgb(255, 248, 192);
                info.Color3 = Color.FromArgb(204, 122, 40);
            }
            else if (type == EscherType.Swans)
            {
                info.Color1 = Color.FromArgb(128, 102, 64);
                info.Color2 = Color.FromArgb(224, 221, 188);
                info.Color3 = Color.FromArgb(25, 20, 13);
                // Swans presets switch to curved outlines.
                info.Bool2 = true;
            }
            else if (type == EscherType.StrongMen)
            {
                info.Color1 = Color.FromArgb(49, 157, 166);
                info.Color2 = Color.FromArgb(255, 248, 192);
                info.Color3 = Color.FromArgb(204, 122, 40);
            }
            else if (type == EscherType.FlyingFish)
            {
                info.Color1 = Color.FromArgb(255, 64, 64);
                info.Color2 = Color.White;
            }
            else if (type == EscherType.Birds)
            {
                info.Color1 = Color.FromArgb(90, 118, 158);
                info.Color2 = Color.FromArgb(234, 224, 220);
            }
        }

        public override string GetParamName(int language, int index)
        {
            // SetParam rewrites the live settings, so asking for a preset's name also selects that
            // preset.
            SetParam(index);
            // The name joins the column-count text with the text of the type list.
            return info.TextInt1(language, 1) + ", " + info.listPar[0].Text(language);
        }

        private MCEscherData data
        {
            // The current record, chosen by List1; every point accessor below reads and writes
            // through it.
            get { return mcEscherData[info.List1]; }
        }

        public PointF[] P1
        {
            get { return data.p1; }
            // Assigns the array into the record of the selected kind only.
            set { data.p1 = value; }
        }

        public PointF[] P2
        {
            get { return data.p2; }
            set { data.p2 = value; }
        }

        public PointF Eye1
        {
            get { return data.eye1; }
            set { data.eye1 = value; }
        }

        public PointF Eye2
        {
            get { return data.eye2; }
            set { data.eye2 = value; }
        }

        public float EyeSize
        {
            get { return data.eyeSize; }
            set { data.eyeSize = value; }
        }

        public void ClearPoints()
        {
            // Clears the points of the selected kind only, and switches eyes back on.
            data.ClearPoints();
            info.Bool4 = true;
        }

        public void ResetPoints(bool all)
        {
            // With all false only the selected kind is reset; with all true every record is reset.
            // Eyes are switched on in both cases.
            for (int i = 0; i < TYPE_COUNT; i++)
            {
                if (info.List1 == i || all)
                {
                    mcEscherData[i].ResetPoints();
                }
            }
            info.Bool4 = true;
        }

        public override Bitmap Apply(Bitmap srcImg)
        {
            int width = srcImg.Width;
            int height = srcImg.Height;
            EscherType type = (EscherType)info.List1;
            // The stored points live in a tile space ds = 100 units wide; f below scales them to
            // pixels.
            float ds = 100;
            PointF[] p1 = P1;
            PointF[] p2 = P2;
            // Cell size in pixels from the column count, at least 1. Example: a 600-pixel width
            // with 6 columns gives wh = 100 and f = 1.
            int wh = Math.Max(1, width / info.Int1);
            int hh = wh;
            // For these kinds the row pitch is twice the Y of P2's last point taken as a share of
            // ds. Example: wh 100 with that Y at 40 gives hh = 100 * 2 * 40 / 100 = 80.
            if (type == EscherType.Horsemen)
                hh = (int)(wh * 2 * p2[p2.Length - 1].Y / ds);
            else if (type == EscherType.Swans)
                hh = (int)(wh * 2 * p2[p2.Length - 1].Y / ds);
            int iCountW = info.Int1;
            // Rows follow the aspect ratio, at least 1. Example: 6 columns on a 600x400 image
            // gives 6 * 400 / 600 = 4.
            int iCountH = Math.Max(1, iCountW * height / width);
            // The output starts from MyImage.NewImage given Color1. In Lizards and Pegasus the
            // cells left unfilled form the second set of figures, which is why those kinds still
            // draw eyes there.
            Bitmap destImg = MyImage.NewImage(srcImg, info.Color1);
            Graphics g = Graphics.FromImage(destImg);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            SolidBrush brush1 = new SolidBrush(info.Color1);
            SolidBrush brush2 = new SolidBrush(info.Color2);
            SolidBrush brush3 = new SolidBrush(info.Color3);
            SolidBrush brush4 = new SolidBrush(info.Color4);
            // Integer division, so wh 100 gives width 2. Each branch then resets the width with
            // its own divisor.
            Pen pen = new Pen(info.Color4, Math.Max(1, wh / 40));
            // Bool3 chooses round joins; otherwise the joins are mitered.
            pen.LineJoin = info.Bool3 ? LineJoin.Round : LineJoin.Miter;
            // wh / ds mixes an int with a float, so f keeps its fraction.
            float f = wh / ds;
            // j serves first as the write cursor into pts and then as the row counter of the grid
            // loops.
            int j = 0;
            if (type == EscherType.Lizards)
            { //Lizards
                PointF[] p3 = new PointF[p2.Length];
                PointF[] p4 = new PointF[p1.Length];
                int count1 = p1.Length;
                int count2 = p2.Length;
                int count3 = p3.Length;
                int count4 = p4.Length;
                // Each of the four edges is appended without its index-0 point, so the outline
                // holds the summed lengths minus 4.
                PointF[] pts = new PointF[count1 + count2 + count3 + count4 - 4];
                // p3 is P2 reversed and turned a quarter turn, with (x, y) mapped to (ds + y, ds -
                // x).
                for (int i = 0; i < count3; i++)
                    p3[i] = new PointF(ds + p2[count3 - 1 - i].Y, ds - p2[count3 - 1 - i].X);
                // p4 is P1 reversed and turned the opposite way, with (x, y) mapped to (ds - y, ds
                // + x).
                for (int i = 0; i < count4; i++)
                    p4[i] = new PointF(ds - p1[count4 - 1 - i].Y, ds + p1[count4 - 1 - i].X);
                // Points are scaled by f as they are appended, so the drawing loops only move and
                // rotate the graphics.
                for (int i = 1; i < count1; i++)
                    pts[j++] = new PointF(p1[i].X * f, p1[i].Y * f);
                for (int i = 1; i < count2; i++)
                    pts[j++] = new PointF(p2[i].X * f, p2[i].Y * f);
                for (int i = 1; i < count3; i++)
                    pts[j++] = new PointF(p3[i].X * f, p3[i].Y * f);
                for (int i = 1; i < count4; i++)
                    pts[j++] = new PointF(p4[i].X * f, p4[i].Y * f);
                pen.Width = Math.Max(1, wh / 40);
                // Eye diameter in pixels. size2 is the inner ring and size2 / 2 the pupil.
                float size = EyeSize * f;
                float size2 = size / 2;
                // The extra two columns and rows cover cells that the negative offsets push partly
                // off the image.
                for (int i = 0; i < iCountW + 2; i++)
                {
                    for (j = 0; j < iCountH + 2; j++)
                    {
                        // Checkerboard: odd cells draw a filled figure, and even cells draw only
                        // eyes on the background-colored gap.
                        if ((i + j) % 2 == 1)
                        {
                            g.ResetTransform();
                            // On even rows the figure turns 180 degrees about the cell corner; on
                            // odd rows it is moved back one cell instead.
                            if (j % 2 == 0)
                            {
                                g.TranslateTransform(i * wh, j * wh);
                                g.RotateTransform(180);
                            }
                            else
                            {
                                g.TranslateTransform(i * wh - wh, j * wh - wh);
                            }
                            if (info.Bool2)
                            {
                                g.FillClosedCurve(brush2, pts);
                                if (info.Bool1)
                                    g.DrawClosedCurve(pen, pts);
                            }
                            else
                            {
                                g.FillPolygon(brush2, pts);
                                if (info.Bool1)
                                    g.DrawPolygon(pen, pts);
                            }
                            // Eyes on the filled figure use Color1 outside and Color2 inside, with
                            // an outline-colored pupil only when outlines are on.
                            if (info.Bool4)
                            {
                                g.FillEllipse(brush1, Eye1.X * f - size / 2, Eye1.Y * f - size / 2, size, size);
                                g.FillEllipse(brush2, Eye1.X * f - size2 / 2, Eye1.Y * f - size2 / 2, size2, size2);
                                if (info.Bool1)
                                    g.FillEllipse(brush4, Eye1.X * f - size2 / 4, Eye1.Y * f - size2 / 4, size2 / 2, size2 / 2);
                                g.FillEllipse(brush1, Eye2.X * f - size / 2, Eye2.Y * f - size / 2, size, size);
                                g.FillEllipse(brush2, Eye2.X * f - size2 / 2, Eye2.Y * f - size2 / 2, size2, size2);
                                if (info.Bool1)
                                    g.FillEllipse(brush4, Eye2.X * f - size2 / 4, Eye2.Y * f - size2 / 4, size2 / 2, size2 / 2);
                            }
                        }
                        else
                        {
                            if (info.Bool4)
                            {
                                g.ResetTransform();
                                // Eyes in the gaps are turned 270 or 90 degrees depending on
                                // column parity, and use the fill colors swapped.
                                if (i % 2 == 0)
                                {
                                    g.TranslateTransform(i * wh, j * wh - wh);
                                    g.RotateTransform(270);
                                }
                                else
                                {
                                    g.TranslateTransform(i * wh + wh, j * wh);
                                    g.RotateTransform(90);
                                }
                                g.FillEllipse(brush2, Eye1.X * f - size / 2, Eye1.Y * f - size / 2, size, size);
                                g.FillEllipse(brush1, Eye1.X * f - size2 / 2, Eye1.Y * f - size2 / 2, size2, size2);
                                if (info.Bool1)
                                    g.FillEllipse(brush4, Eye1.X * f - size2 / 4, Eye1.Y * f - size2 / 4, size2 / 2, size2 / 2);
                                g.FillEllipse(brush2, Eye2.X * f - size / 2, Eye2.Y * f - size / 2, size, size);
                                g.FillEllipse(brush1, Eye2.X * f - size2 / 2, Eye2.Y * f - size2 / 2, size2, size2);
                                if (info.Bool1)
                                    g.FillEllipse(brush4, Eye2.X * f - size2 / 4, Eye2.Y * f - size2 / 4, size2 / 2, size2 / 2);
                            }
                        }
                    }
                }
            }
            else if (type == EscherType.Pegasus)
            { //Pegasus
                PointF[] p3 = new PointF[p1.Length];
                PointF[] p4 = new PointF[p2.Length];
                int count1 = p1.Length;
                int count2 = p2.Length;
                int count3 = p3.Length;
                int count4 = p4.Length;
                PointF[] pts = new PointF[count1 + count2 + count3 + count4 - 4];
                // p3 is P1 reversed and shifted right by ds, and p4 is P2 reversed and shifted
                // down by ds, so opposite edges match by translation alone.
                for (int i = 0; i < count3; i++)
                    p3[i] = new PointF(ds + p1[count3 - 1 - i].X, p1[count3 - 1 - i].Y);
                for (int i = 0; i < count4; i++)
                    p4[i] = new PointF(p2[count4 - 1 - i].X, ds + p2[count4 - 1 - i].Y);
                for (int i = 1; i < count1; i++)
                    pts[j++] = new PointF(p1[i].X * f, p1[i].Y * f);
                for (int i = 1; i < count2; i++)
                    pts[j++] = new PointF(p2[i].X * f, p2[i].Y * f);
                for (int i = 1; i < count3; i++)
                    pts[j++] = new PointF(p3[i].X * f, p3[i].Y * f);
                for (int i = 1; i < count4; i++)
                    pts[j++] = new PointF(p4[i].X * f, p4[i].Y * f);
                // Thinner outline than Lizards: wh / 50, at least 1.
                pen.Width = (float)Math.Max(1, wh / 50);
                float size = EyeSize * f;
                float size2 = size / 2;
                for (int i = 0; i < iCountW + 2; i++)
                {
                    for (j = 0; j < iCountH + 2; j++)
                    {
                        g.ResetTransform();
                        // Each cell uses a plain offset of one cell back, with no rotation.
                        g.TranslateTransform(i * wh - wh, j * wh - wh);
                        if ((i + j) % 2 == 1)
                        {
                            if (info.Bool2)
                            {
                                g.FillClosedCurve(brush2, pts);
                                if (info.Bool1)
                                    g.DrawClosedCurve(pen, pts);
                            }
                            else
                            {
                                g.FillPolygon(brush2, pts);
                                if (info.Bool1)
                                    g.DrawPolygon(pen, pts);
                            }
                        }
                        // Every cell gets an eye. On even cells, where the gap forms the figure,
                        // the outer and inner colors are swapped.
                        if (info.Bool4)
                        {
                            g.FillEllipse((i + j) % 2 == 1 ? brush1 : brush2, Eye1.X * f - size / 2, Eye1.Y * f - size / 2, size, size);
                            g.FillEllipse((i + j) % 2 == 1 ? brush2 : brush1, Eye1.X * f - size2 / 2, Eye1.Y * f - size2 / 2, size2, size2);
                        }
                    }
                }
            }
            else if (type == EscherType.Horsemen)
            { //Horsemen
                PointF[] p3 = new PointF[p2.Length];
                PointF[] p4 = new PointF[p1.Length];
                int count1 = p1.Length;
                int count2 = p2.Length;
                int count3 = p3.Length;
                int count4 = p4.Length;
                PointF[] pts = new PointF[count1 + count2 + count3 + count4 - 4];
                // ay is the Y of P2's last point and ax the X of its first point. The opposite
                // edges are P2 and P1 mirrored about ax and moved down by ay, and P2's copy is
                // also shifted right by ds.
                float ay = p2[p2.Length - 1].Y;
                float ax = p2[0].X;
                for (int i = 0; i < count3; i++)
                    p3[i] = new PointF(ds + (ax - p2[i].X), ay + p2[i].Y);
                for (int i = 0; i < count4; i++)
                    p4[i] = new PointF(ax - p1[i].X, ay + p1[i].Y);
                for (int i = 1; i < count1; i++)
                    pts[j++] = new PointF(p1[i].X * f, p1[i].Y * f);
                for (int i = 1; i < count2; i++)
                    pts[j++] = new PointF(p2[i].X * f, p2[i].Y * f);
                for (int i = 1; i < count3; i++)
                    pts[j++] = new PointF(p3[i].X * f, p3[i].Y * f);
                for (int i = 1; i < count4; i++)
                    pts[j++] = new PointF(p4[i].X * f, p4[i].Y * f);
                pen.Width = (float)Math.Max(1, wh / 60);
                float size = EyeSize * f;
                float size2 = size / 2;
                for (int i = 0; i < iCountW + 2; i++)
                {
                    for (j = 0; j < iCountH + 2; j++)
                    {
                        g.ResetTransform();
                        // Each tile is moved back a third of a cell and a third of a row, and the
                        // fills alternate between Color2 and Color3 in a checkerboard.
                        g.TranslateTransform(i * wh - wh / 3, j * hh - hh / 3);
                        if (info.Bool2)
                        {
                            g.FillClosedCurve((i + j) % 2 == 0 ? brush2 : brush3, pts);
                            if (info.Bool1)
                                g.DrawClosedCurve(pen, pts);
                        }
                        else
                        {
                            g.FillPolygon((i + j) % 2 == 0 ? brush2 : brush3, pts);
                            if (info.Bool1)
                                g.DrawPolygon(pen, pts);
                        }
                        if (info.Bool4)
                        { //Eyes
                            g.FillEllipse(brush1, Eye1.X * f - size / 2, Eye1.Y * f - size / 2, size, size);
                            g.FillEllipse(brush2, Eye1.X * f - size2 / 2, Eye1.Y * f - size2 / 2, size2, size2);
                            g.FillEllipse(brush1, Eye2.X * f - size / 2, Eye2.Y * f - size / 2, size, size);
                            g.FillEllipse(brush2, Eye2.X * f - size2 / 2, Eye2.Y * f - size2 / 2, size2, size2);
                            // The second eye pair belongs to the mirrored figure. Its X is Eye.X *
                            // f - x11 = (ax - ds - Eye.X) * f, it sits half a row higher, and its
                            // colors are swapped.
                            float yt = hh / 2f;
                            float x11 = (ds - ax + 2 * Eye1.X) * f;
                            g.FillEllipse(brush2, Eye1.X * f - x11 - size / 2, Eye1.Y * f - yt - size / 2, size, size);
                            g.FillEllipse(brush1, Eye1.X * f - x11 - size2 / 2, Eye1.Y * f - yt - size2 / 2, size2, size2);
                            x11 = (ds - ax + 2 * Eye2.X) * f;
                            g.FillEllipse(brush2, Eye2.X * f - x11 - size / 2, Eye2.Y * f - yt - size / 2, size, size);
                            g.FillEllipse(brush1, Eye2.X * f - x11 - size2 / 2, Eye2.Y * f - yt - size2 / 2, size2, size2);
                        }
                    }
                }
            }
            else if (type == EscherType.Swans)
            { //Swans
                PointF[] p3 = new PointF[p2.Length];
                PointF[] p4 = new PointF[p1.Length];
                int count1 = p1.Length;
                int count2 = p2.Length;
                int count3 = p3.Length;
                int count4 = p4.Length;
                PointF[] pts = new PointF[count1 + count2 + count3 + count4 - 4];
                // Same mirrored edge construction as Horsemen, built from ay and ax.
                float ay = p2[p2.Length - 1].Y;
                float ax = p2[0].X;
                for (int i = 0; i < count3; i++)
                    p3[i] = new PointF(ds + (ax - p2[i].X), ay + p2[i].Y);
                for (int i = 0; i < count4; i++)
                    p4[i] = new PointF(ax - p1[i].X, ay + p1[i].Y);
                for (int i = 1; i < count1; i++)
                    pts[j++] = new PointF(p1[i].X * f, p1[i].Y * f);
                for (int i = 1; i < count2; i++)
                    pts[j++] = new PointF(p2[i].X * f, p2[i].Y * f);
                for (int i = 1; i < count3; i++)
                    pts[j++] = new PointF(p3[i].X * f, p3[i].Y * f);
                for (int i = 1; i < count4; i++)
                    pts[j++] = new PointF(p4[i].X * f, p4[i].Y * f);
                pen.Width = (float)Math.Max(1, wh / 60);
                float size = EyeSize * f;
                float size2 = size / 2;
                for (int i = 0; i < iCountW + 2; i++)
                {
                    for (j = 0; j < iCountH + 2; j++)
                    {
                        g.ResetTransform();
                        // Swans move back half a cell and half a row rather than a third.
                        g.TranslateTransform(i * wh - wh / 2, j * hh - hh / 2);
                        if (info.Bool2)
                        {
                            g.FillClosedCurve((i + j) % 2 == 0 ? brush2 : brush3, pts);
                            if (info.Bool1)
                                g.DrawClosedCurve(pen, pts);
                        }
                        else
                        {
                            g.FillPolygon((i + j) % 2 == 0 ? brush2 : brush3, pts);
                            if (info.Bool1)
                                g.DrawPolygon(pen, pts);
                        }
                        if (info.Bool4)
                        { //Eyes
                            // Only Eye1 is drawn, plus its mirrored copy half a row up using the
                            // Horsemen x11 formula. Pupils appear when outlines are on.
                            g.FillEllipse(brush1, Eye1.X * f - size / 2, Eye1.Y * f - size / 2, size, size);
                            g.FillEllipse(brush2, Eye1.X * f - size2 / 2, Eye1.Y * f - size2 / 2, size2, size2);
                            if (info.Bool1)
                                g.FillEllipse(brush4, Eye1.X * f - size2 / 4, Eye1.Y * f - size2 / 4, size2 / 2, size2 / 2);
                            float yt = hh / 2f;
                            float x11 = (ds - ax + 2 * Eye1.X) * f;
                            g.FillEllipse(brush2, Eye1.X * f - x11 - size / 2, Eye1.Y * f - yt - size / 2, size, size);
                            g.FillEllipse(brush1, Eye1.X * f - x11 - size2 / 2, Eye1.Y * f - yt - size2 / 2, size2, size2);
                            if (info.Bool1)
                                g.FillEllipse(brush4, Eye1.X * f - x11 - size2 / 4, Eye1.Y * f - yt - size2 / 4, size2 / 2, size2 / 2);
                        }
                    }
                }
            }
            else if (type == EscherType.StrongMen)
            { //Strongmen
                // The stored P2 is not used: the local p2 is replaced, so only P1 shapes this kind
                // and the record stays unchanged.
                p2 = new PointF[p1.Length];
                PointF[] p3 = new PointF[p1.Length];
                PointF[] p4 = new PointF[p1.Length];
                int count1 = p1.Length;
                int count2 = p2.Length;
                int count3 = p3.Length;
                int count4 = p4.Length;
                PointF[] pts = new PointF[count1 + count2 + count3 + count4 - 4];
                for (int i = 0; i < count2; i++)
                    p2[i] = new PointF(ds + (ds - p1[count1 - 1 - i].X), p1[count1 - 1 - i].Y);
                for (int i = 0; i < count4; i++)
                    p4[i] = new PointF(ds - p1[count1 - 1 - i].Y, ds + p1[count1 - 1 - i].X);
                for (int i = 0; i < count3; i++)
                    p3[i] = new PointF(ds + (ds - p4[count4 - 1 - i].X), p4[count4 - 1 - i].Y);
                // The figure spans 2 * ds units, so f is halved to fit it into one cell: wh 100
                // gives f = 0.5. The eye sizes below use this new f.
                f = wh / 2f / ds;
                for (int i = 1; i < count1; i++)
                    pts[j++] = new PointF(p1[i].X * f, p1[i].Y * f);
                for (int i = 1; i < count2; i++)
                    pts[j++] = new PointF(p2[i].X * f, p2[i].Y * f);
                for (int i = 1; i < count3; i++)
                    pts[j++] = new PointF(p3[i].X * f, p3[i].Y * f);
                for (int i = 1; i < count4; i++)
                    pts[j++] = new PointF(p4[i].X * f, p4[i].Y * f);
                pen.Width = (float)Math.Max(1, wh / 60);
                float size = EyeSize * f;
                float size2 = size / 2;
                for (int i = 0; i < iCountW + 2; i++)
                {
                    for (j = 0; j < iCountH + 2; j++)
                    {
                        // Colors come from (i + j) % 6 in pairs of diagonals. brush12 fills the
                        // half-offset figure, brush11 the corner figure, and brush13 rings the
                        // half-offset figure's eyes. Across the cases 0-1, 2-3 and 4-5 they cycle
                        // through Color1, Color2 and Color3, so the three always differ.
                        int index = (i + j) % 6;
                        SolidBrush brush11 = brush1, brush12 = brush2, brush13 = brush4;
                        if (index == 0 || index == 1)
                        {
                            brush11 = brush1;
                            brush12 = brush2;
                            brush13 = brush3;
                        }
                        else if (index == 2 || index == 3)
                        {
                            brush11 = brush2;
                            brush12 = brush3;
                            brush13 = brush1;
                        }
                        else if (index == 4 || index == 5)
                        {
                            brush11 = brush3;
                            brush12 = brush1;
                            brush13 = brush2;
                        }
                        g.ResetTransform();
                        // The first figure is placed half a cell back and turned 270 or 90 degrees
                        // by checkerboard parity.
                        g.TranslateTransform(i * wh - wh / 2, j * wh - wh / 2);
                        if ((i + j) % 2 == 1)
                            g.RotateTransform(270);
                        else
                            g.RotateTransform(90);
                        if (info.Bool2)
                        {
                            g.FillClosedCurve(brush12, pts);
                            if (info.Bool1)
                                g.DrawClosedCurve(pen, pts);
                        }
                        else
                        {
                            g.FillPolygon(brush12, pts);
                            if (info.Bool1)
                                g.DrawPolygon(pen, pts);
                        }
                        if (info.Bool4)
                        { //Eyes
                            g.FillEllipse(brush13, Eye1.X * f - size / 2, Eye1.Y * f - size / 2, size, size);
                            // Pupils use the outline color.
                            g.FillEllipse(brush4, Eye1.X * f - size2 / 2, Eye1.Y * f - size2 / 2, size2, size2);
                            g.FillEllipse(brush13, Eye2.X * f - size / 2, Eye2.Y * f - size / 2, size, size);
                            g.FillEllipse(brush4, Eye2.X * f - size2 / 2, Eye2.Y * f - size2 / 2, size2, size2);
                        }
                        g.ResetTransform();
                        // The second figure sits at the cell corner and turns 180 degrees on odd
                        // cells; its eyes are ringed with the first figure's fill color.
                        g.TranslateTransform(i * wh, j * wh);
                        g.RotateTransform(180 * ((i + j) % 2));
                        if (info.Bool2)
                        {
                            g.FillClosedCurve(brush11, pts);
                            if (info.Bool1)
                                g.DrawClosedCurve(pen, pts);
                        }
                        else
                        {
                            g.FillPolygon(brush11, pts);
                            if (info.Bool1)
                                g.DrawPolygon(pen, pts);
                        }
                        if (info.Bool4)
                        { //Eyes
                            g.FillEllipse(brush12, Eye1.X * f - size / 2, Eye1.Y * f - size / 2, size, size);
                            g.FillEllipse(brush4, Eye1.X * f - size2 / 2, Eye1.Y * f - size2 / 2, size2, size2);
                            g.FillEllipse(brush12, Eye2.X * f - size / 2, Eye2.Y * f - size / 2, size, size);
                            g.FillEllipse(brush4, Eye2.X * f - size2 / 2, Eye2.Y * f - size2 / 2, size2, size2);
                        }
                    }
                }
                brush4.Dispose();
                brush4 = null;
            }
            else if (type == EscherType.Birds || type == EscherType.FlyingFish)
            { //Birds
                // Three edges: P1, P2, and P1 reversed and passed through MyMath.Rotate with PI /
                // 3. The outline therefore holds the summed lengths minus 3.
                PointF[] p3 = new PointF[p1.Length];
                int count1 = p1.Length;
                int count2 = p2.Length;
                int count3 = p3.Length;
                PointF[] pts = new PointF[count1 + count2 + count3 - 3];
                for (int i = 0; i < count3; i++)
                    p3[i] = MyMath.Rotate(Math.PI / 3, p1[count3 - 1 - i]);
                for (int i = 1; i < count1; i++)
                    pts[j++] = new PointF(p1[i].X * f, p1[i].Y * f);
                for (int i = 1; i < count2; i++)
                    pts[j++] = new PointF(p2[i].X * f, p2[i].Y * f);
                for (int i = 1; i < count3; i++)
                    pts[j++] = new PointF(p3[i].X * f, p3[i].Y * f);
                pen.Width = (float)Math.Max(1, wh / 60);
                float size = EyeSize * f;
                float size2 = size / 2;
                float an = 0;
                // Triangle grid: wy = sqrt(3) * wh / 2 is the row pitch, and hy = (wh / 2) /
                // sqrt(3) is the height of the rotation pivot, with wh / 2 in integer division.
                // Example: wh 100 gives wy about 86.6 and hy about 28.9.
                float wy = (float)(Math.Sqrt(3) * wh / 2);
                float hy = (wh / 2 / (float)Math.Sqrt(3));
                // Rows are recounted for the shorter pitch. Example: 6 rows at wh 100 gives
                // (int)(600 / 86.6) = 6.
                iCountH = (int)(iCountH * wh / wy);
                Matrix m = new Matrix();
                for (int jj = 0; jj < iCountH + 2; jj++)
                {
                    // Even rows start at 0 degrees and odd rows at -120, and each tile steps a
                    // further -120, so three orientations cycle along each row.
                    if (jj % 2 == 0)
                        an = 0;
                    else
                        an = -120;
                    for (int ii = 0; ii < iCountW + 2; ii++)
                    {
                        m.Reset();
                        // Odd rows are shifted half a cell to the left.
                        if (jj % 2 == 0)
                            m.Translate(ii * wh, jj * wy);
                        else
                            m.Translate(ii * wh - wh / 2, jj * wy);
                        // Matrix uses prepend order by default, so the rotation about (wh / 2, hy)
                        // applies to the figure before the cell offset.
                        m.RotateAt(an, new PointF(wh / 2, hy));
                        g.ResetTransform();
                        g.Transform = m;
                        an -= 120;
                        if (info.Bool2)
                        {
                            g.FillClosedCurve(brush2, pts);
                            if (info.Bool1)
                                g.DrawClosedCurve(pen, pts);
                        }
                        else
                        {
                            g.FillPolygon(brush2, pts);
                            if (info.Bool1)
                                g.DrawPolygon(pen, pts);
                        }
                        if (info.Bool4)
                        {
                            // FlyingFish shares the Birds outline but also draws the second eye.
                            DrawBirdEye(g, brush1, brush2, brush3, Eye1, f, size, size2);
                            if (type == EscherType.FlyingFish)
                                DrawBirdEye(g, brush1, brush2, brush3, Eye2, f, size, size2);
                        }
                    }
                }
            }
            // The pen, brushes and Graphics are released before the drawing is handed to
            // ApplyBrush with the source.
            pen.Dispose();
            pen = null;
            brush1.Dispose();
            brush1 = null;
            brush2.Dispose();
            brush2 = null;
            brush3.Dispose();
            brush3 = null;
            g.Dispose();
            g = null;
            return ApplyBrush(srcImg, destImg);
        }

        /// <summary>
        /// Draws the eye, then a copy of it passed through MyMath.Rotate with PI / 3 (the same
        /// mapping that built the third edge) with the colors swapped. Pupils are drawn with brush3
        /// when outlines are on.
        /// </summary>
        private void DrawBirdEye(Graphics g, Brush brush1, Brush brush2, Brush brush3, PointF eye, float f, float size1, float size2)
        {
            g.FillEllipse(brush1, eye.X * f - size1 / 2, eye.Y * f - size1 / 2, size1, size1);
            g.FillEllipse(brush2, eye.X * f - size2 / 2, eye.Y * f - size2 / 2, size2, size2);
            if (info.Bool1)
                g.FillEllipse(brush3, eye.X * f - size2 / 4, eye.Y * f - size2 / 4, size2 / 2, size2 / 2);
            PointF p1 = MyMath.Rotate(Math.PI / 3, eye);
            g.FillEllipse(brush2, p1.X * f - size1 / 2, p1.Y * f - size1 / 2, size1, size1);
            g.FillEllipse(brush1, p1.X * f - size2 / 2, p1.Y * f - size2 / 2, size2, size2);
            if (info.Bool1)
                g.FillEllipse(brush3, p1.X * f - size2 / 4, p1.Y * f - size2 / 4, size2 / 2, size2 / 2);
        }

        public override void RandomColors()
        {
            // Only color parameters that are non-null and not hidden are replaced, each by
            // ColorSpace.PMS.RandomColor.
            for (int i = 0; i < info.colorPar.Length; i++)
                if (info.colorPar[i] != null && !info.colorPar[i].Hide)
                    info.colorPar[i].Value = ColorSpace.PMS.RandomColor(rand, false);
        }
	}
}
