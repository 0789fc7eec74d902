/*
 * Keeps a library of clip-art glyph outlines in an XML file under the application's Resources
 * folder, and converts between GraphicsPath objects and compact text. Save turns the characters of
 * a font into outlines shifted to start at (0,0), and either appends them to the file as a Font
 * entry with Characters children or returns them as ClipArtItem objects. Load rebuilds items from
 * those entries through GetGraphicsPath. Points are stored as hundredths in a pipe-separated list,
 * and point types use the encoding written by GetTypes. Remove, Move and ReplaceColor each load
 * the whole file, change one Font entry and save it, after CopyFile has made a one-time backup
 * that Restore copies back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using RenleZa;

namespace Velnefen {
    internal class ClipArtIO {
	   /// <summary>
	   /// Main library file; every read and write in this class goes through it.
	   /// </summary>
	   private string path;
	   /// <summary>
	   /// Written only while no backup file exists, so it keeps the state from before the first
	   /// change, and it is what Restore copies back.
	   /// </summary>
	   private string backup;
	   /// <summary>
	   /// Centers each glyph horizontally and vertically in the 1000 by 1000 layout box that Save
	   /// uses.
	   /// </summary>
	   private StringFormat format;
	   public ClipArtIO() {
		  path = Application.StartupPath + @"\Resources\Clipart.xml";
		  backup = Application.StartupPath + @"\Resources\Clipart.backup";
		  format = RenleZa.Fonts.GetStringFormat(StringAlignment.Center, StringAlignment.Center);
	   }
	   /// <summary>
	   /// Removes only the main file and keeps the backup, so Restore can still bring the library
	   /// back. Errors are shown rather than thrown.
	   /// </summary>
	   public void DeleteFile() {
		  try {
			 if (File.Exists(path)) {
				File.Delete(path);
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
	   }
	   /// <summary>
	   /// Returns true when the main file already exists or was just created. A failed backup copy,
	   /// for example when the main file does not exist yet, is reported but does not stop the
	   /// empty library from being created.
	   /// </summary>
	   public bool CreateFile() {
		  try {
			 if (!File.Exists(backup)) {
				try {
				    File.Copy(path, backup);
				} catch (Exception ex) {
				    MyMessageBox.ErrorBoxDev(ex);
				}
			 }
			 if (!File.Exists(path)) {
				XmlDocument doc = new XmlDocument();
				// A new library holds just the XML declaration and an empty Fonts root, which is
				// where GetFonts, Load and the edit methods look for Font children.
				XmlNode docNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
				doc.AppendChild(docNode);
				XmlElement rootElement = XML.CreateElement(doc, "Fonts", "");
				doc.AppendChild(rootElement);
				doc.Save(path);
			 }
			 return true;
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return false;
	   }
	   /// <summary>
	   /// Same one-time backup as at the start of CreateFile; the edit methods call it before they
	   /// overwrite the file.
	   /// </summary>
	   private void CopyFile() {
		  try {
			 if (!File.Exists(backup)) {
				File.Copy(path, backup);
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
	   }
	   /// <summary>
	   /// Returns null both when the file is missing and when loading fails, so callers cannot tell
	   /// these two cases apart from the result.
	   /// </summary>
	   public XmlNodeList GetFonts() {
		  try {
			 if (File.Exists(path)) {
				XmlDocument doc = new XmlDocument();
				doc.Load(path);
				XmlElement rootNode = doc.DocumentElement;
				return rootNode.SelectNodes("Font");
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return null;
	   }
	   /// <summary>
	   /// Each coordinate is scaled by 100 and truncated toward zero, so only two decimals survive.
	   /// For example, (1.5, 2.25) and (3, 0) give "150|225|300|0". An empty array gives an empty
	   /// string.
	   /// </summary>
	   public static string GetPoints(PointF[] points) {
		  string pointsText = "";
		  try {
			 for (int i = 0; i < points.Length; i++) {
				pointsText += ((int)(points[i].X * 100)).ToString() + "|" + ((int)(points[i].Y * 100)).ToString() + (i == points.Length - 1 ? "" : "|");
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return pointsText;
	   }
	   /// <summary>
	   /// Types 0 to 3 are written as single digits with no separator. A larger value is written as
	   /// |n followed by its number, plus a trailing | unless it is the last one. For example, {0,
	   /// 1, 1, 129} gives "011|n129", which GetGraphicsPath splits into "011" and "n129".
	   /// </summary>
	   public static string GetTypes(byte[] types) {
		  string typesText = "";
		  try {
			 for (int i = 0; i < types.Length; i++) {
				typesText += types[i] <= 3 ? types[i].ToString() : "|n" + types[i].ToString() + (i == types.Length - 1 ? "" : "|");
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return typesText;
	   }
	   /// <summary>
	   /// Reverses GetPoints and GetTypes. Returns null when either string is empty, or after
	   /// reporting the error when parsing or building the path throws.
	   /// </summary>
	   public static GraphicsPath GetGraphicsPath(string p, string t) {
		  if (p.Length == 0 || t.Length == 0) {
			 return null;
		  }
		  GraphicsPath gp = null;
		  try {
			 char[] cs = { '|' };
			 string[] ps = p.Split(cs);
			 // Values are read in x, y pairs, so a single trailing value is ignored.
			 int pn = ps.Length / 2;
			 PointF[] points = new PointF[pn];
			 for (int i = 0; i < pn; i++) {
				string x = ps[2 * i];
				string y = ps[2 * i + 1];
				// Invariant culture reads the digits-only text written by GetPoints the same way
				// whatever the user's locale is.
				points[i] = new PointF(float.Parse(x, System.Globalization.NumberFormatInfo.InvariantInfo) / 100F, float.Parse(y, System.Globalization.NumberFormatInfo.InvariantInfo) / 100F);
			 }
			 // The first pass sizes the array: a token starting with n stands for one byte, and
			 // any other token stands for one byte per digit. The second pass fills the array.
			 // "011|n129" gives 3 + 1 = 4 types.
			 int tn = 0;
			 string[] ts = t.Split(cs);
			 for (int i = 0; i < ts.Length; i++) {
				string each = ts[i];
				if (each[0] == 'n') {
				    tn++;
				} else {
				    tn += each.Length;
				}
			 }
			 byte[] types = new byte[tn];
			 int count = 0;
			 for (int i = 0; i < ts.Length; i++) {
				string each = ts[i];
				if (each[0] == 'n') {
				    types[count++] = byte.Parse(each.Substring(1, each.Length - 1));
				} else {
				    for (int j = 0; j < each.Length; j++) {
					   types[count++] = byte.Parse(each.Substring(j, 1));
				    }
				}
			 }
			 gp = new GraphicsPath(points, types);
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return gp;
	   }
	   /// <summary>
	   /// With clipArtItems null, the outlines are appended to the file as a new Font entry;
	   /// otherwise nothing is written, and one ClipArtItem per character is added to the list. A
	   /// null font returns false. Each file save appends a new Font entry without checking for an
	   /// existing entry with the same family.
	   /// </summary>
	   public bool Save(Font font, Color color, List<ClipArtItem> clipArtItems, DingbatFont dingbatFont) {
		  if (font == null) {
			 return false;
		  }
		  try {
			 bool stroke = true;
			 XmlDocument doc = null;
			 XmlElement charactersElement = null;
			 if (clipArtItems == null) {
				if (!CreateFile()) {
				    return false;
				}
				doc = new XmlDocument();
				doc.Load(path);
				XmlElement rootElement = doc.DocumentElement;
				XmlElement fontElement = doc.CreateElement(string.Empty, "Font", string.Empty);
				rootElement.AppendChild(fontElement);
				XML.AppendChild(doc, fontElement, "Name", "Pop Art Studio");
				XML.AppendChild(doc, fontElement, "Version", "5.1");
				XML.AppendChild(doc, fontElement, "FontFamily", font.FontFamily.Name);
				XML.SetColor(true, doc, fontElement, "DisplayColor", ref color, Color.Black);
				charactersElement = doc.CreateElement(string.Empty, "Characters", string.Empty);
				fontElement.AppendChild(charactersElement);
			 }
			 // Characters come from Util.GetABC. A failure on one character is reported and that
			 // character is skipped, while the rest are still processed.
			 string str = Util.GetABC(true, true, true, true);
			 for (int i = 0; i < str.Length; i++) {
				try {
				    string c = str.Substring(i, 1);
				    if (dingbatFont != null) {
					   // dingbatFont limits the set: with abcOnly the loop stops at the first "1",
					   // and characters listed in abcException are skipped.
					   if (dingbatFont.abcOnly && c == "1") {
						  break;
					   }
					   if (dingbatFont.abcException.Contains(c)) {
						  continue;
					   }
				    }
				    // The glyph is laid out in a 1000 by 1000 box. Every point is then shifted by
				    // the smallest x and y found, so the outline's top-left bound sits at (0,0).
				    // The search for the minimum starts at 1000, the box size.
				    GraphicsPath gp = Util.GetGraphicsPath(c, font, new RectangleF(0, 0, 1000, 1000), format);
				    PointF[] points = gp.PathPoints;
				    float minx = 1000, miny = 1000;
				    for (int j = 0; j < points.Length; j++) {
					   if (points[j].X < minx) {
						  minx = points[j].X;
					   }
					   if (points[j].Y < miny) {
						  miny = points[j].Y;
					   }
				    }
				    for (int j = 0; j < points.Length; j++) {
					   points[j].X -= minx;
					   points[j].Y -= miny;
				    }
				    if (clipArtItems == null) {
					   string p = GetPoints(points);
					   string t = GetTypes(gp.PathTypes);
					   XmlElement characterElement = doc.CreateElement(string.Empty, "Character", string.Empty);
					   charactersElement.AppendChild(characterElement);
					   XML.SetString(stroke, doc, characterElement, "Char", ref c, "");
					   XML.SetString(stroke, doc, characterElement, "Points", ref p, "");
					   XML.SetString(stroke, doc, characterElement, "Types", ref t, "");
				    } else {
					   // The list item is built from the shifted points together with the glyph's
					   // original point types.
					   clipArtItems.Add(new ClipArtItem(new GraphicsPath(points, gp.PathTypes), font.FontFamily.Name, c, color));
				    }
				} catch (Exception ex) {
				    MyMessageBox.ErrorBoxDev(ex);
				}
			 }
			 // The file is written once, after all characters have been processed.
			 if (clipArtItems == null) {
				doc.Save(path);
				doc = null;
			 }
			 return true;
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return false;
	   }
	   /// <summary>
	   /// Writes the items whose flag in include is true as one new Font entry. include is indexed
	   /// in step with clipArtItems, so it needs at least as many entries. The family name comes
	   /// from the first item even if that item is excluded. A null or empty list returns false
	   /// without touching the file.
	   /// </summary>
	   public bool Save(List<ClipArtItem> clipArtItems, bool[] include, Color color) {
		  if (clipArtItems == null || clipArtItems.Count == 0) {
			 return false;
		  }
		  try {
			 bool stroke = true;
			 XmlDocument doc = null;
			 XmlElement charactersElement = null;
			 if (!CreateFile()) {
				return false;
			 }
			 doc = new XmlDocument();
			 doc.Load(path);
			 XmlElement rootElement = doc.DocumentElement;
			 XmlElement fontElement = doc.CreateElement(string.Empty, "Font", string.Empty);
			 rootElement.AppendChild(fontElement);
			 XML.AppendChild(doc, fontElement, "Name", "Pop Art Studio");
			 XML.AppendChild(doc, fontElement, "Version", "5.1");
			 XML.AppendChild(doc, fontElement, "FontFamily", clipArtItems[0].fontFamily);
			 XML.SetColor(true, doc, fontElement, "DisplayColor", ref color, Color.Black);
			 charactersElement = doc.CreateElement(string.Empty, "Characters", string.Empty);
			 fontElement.AppendChild(charactersElement);
			 for (int i = 0; i < clipArtItems.Count; i++) {
				if (include[i]) {
				    try {
					   string c = clipArtItems[i].character;
					   GraphicsPath gp = clipArtItems[i].gp;
					   string p = GetPoints(gp.PathPoints);
					   string t = GetTypes(gp.PathTypes);
					   XmlElement characterElement = doc.CreateElement(string.Empty, "Character", string.Empty);
					   charactersElement.AppendChild(characterElement);
					   XML.SetString(stroke, doc, characterElement, "Char", ref c, "");
					   XML.SetString(stroke, doc, characterElement, "Points", ref p, "");
					   XML.SetString(stroke, doc, characterElement, "Types", ref t, "");
				    } catch (Exception ex) {
					   MyMessageBox.ErrorBoxDev(ex);
				    }
				}
			 }
			 doc.Save(path);
			 doc = null;
			 return true;
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return false;
	   }
	   /// <summary>
	   /// Appends to clipArtItems, without clearing it, one item per stored character of each Font
	   /// entry. An empty fontFamilyName loads every family; otherwise only entries with exactly
	   /// that name are loaded. The progress bar runs from 0 to the number of Font entries and
	   /// advances once per entry, whether or not the entry matched.
	   /// </summary>
	   public void Load(List<ClipArtItem> clipArtItems, string fontFamilyName, ProgressBar progressBar) {
		  try {
			 XmlDocument clipArtXml = new XmlDocument();
			 clipArtXml.Load(path);
			 XmlElement rootNode = clipArtXml.DocumentElement;
			 XmlNodeList fontNodes = rootNode.SelectNodes("Font");
			 if (progressBar != null) {
				try {
				    progressBar.Minimum = 0;
				    progressBar.Maximum = fontNodes.Count;
				    progressBar.Value = 0;
				    progressBar.Step = 1;
				    progressBar.Refresh();
				} catch (Exception ex) {
				    MyMessageBox.ErrorBoxDev(ex);
				}
			 }
			 string fn = "";
			 Color displayColor = Color.Black;
			 string ch = "";
			 string points = "";
			 string types = "";
			 for (int i = 0; i < fontNodes.Count; i++) {
				try {
				    XmlNode fontNode = fontNodes[i];
				    XML.SetString(false, clipArtXml, fontNode, "FontFamily", ref fn, "");
				    // Entries without a family name are skipped.
				    if (fn.Length == 0) {
					   continue;
				    }
				    if (fontFamilyName.Length > 0 && fontFamilyName != fn) {
					   continue;
				    }
				    XML.SetColor(false, clipArtXml, fontNode, "DisplayColor", ref displayColor, Color.Black);
				    XmlNodeList itemNodes = fontNode.SelectNodes("Characters/Character");
				    for (int j = 0; j < itemNodes.Count; j++) {
					   try {
						  XmlNode itemNode = itemNodes[j];
						  XML.SetString(false, clipArtXml, itemNode, "Char", ref ch, "");
						  XML.SetString(false, clipArtXml, itemNode, "Points", ref points, "");
						  XML.SetString(false, clipArtXml, itemNode, "Types", ref types, "");
						  // A character missing any of its three fields is skipped, and one whose
						  // path cannot be rebuilt is dropped, so a single bad entry does not stop
						  // the rest.
						  if (ch.Length == 0 || points.Length == 0 || types.Length == 0) {
							 continue;
						  }
						  GraphicsPath gp = GetGraphicsPath(points, types);
						  if (gp != null) {
							 clipArtItems.Add(new ClipArtItem(gp, fn, ch, displayColor));
						  }
					   } catch (Exception ex) {
						  MyMessageBox.ErrorBoxDev(ex);
					   }
				    }
				} catch (Exception ex) {
				    MyMessageBox.ErrorBoxDev(ex);
				}
				if (progressBar != null) {
				    try {
					   progressBar.Value = i + 1;
					   progressBar.Refresh();
				    } catch (Exception ex) {
					   MyMessageBox.ErrorBoxDev(ex);
				    }
				}
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
	   }
	   /// <summary>
	   /// Deletes only the first Font entry with this family, then saves. When no entry matches,
	   /// the file is not rewritten.
	   /// </summary>
	   public void Remove(string fontFamilyName) {
		  try {
			 CopyFile();
			 XmlDocument clipArtXml = new XmlDocument();
			 clipArtXml.Load(path);
			 XmlElement rootNode = clipArtXml.DocumentElement;
			 XmlNodeList fontNodes = rootNode.SelectNodes("Font");
			 for (int i = 0; i < fontNodes.Count; i++) {
				XmlNode fontNode = fontNodes[i];
				string fn = "";
				XML.SetString(false, clipArtXml, fontNode, "FontFamily", ref fn, "");
				if (fontFamilyName == fn) {
				    rootNode.RemoveChild(fontNode);
				    clipArtXml.Save(path);
				    break;
				}
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
	   }
	   /// <summary>
	   /// Swaps the entry with its neighbouring Font entry. With fonts A, B, C, moving B up gives
	   /// B, A, C, and moving it down gives A, C, B. Returns false when the entry is already first
	   /// or last, or when no entry has this family.
	   /// </summary>
	   public bool Move(string fontFamilyName, bool up) {
		  try {
			 CopyFile();
			 XmlDocument clipArtXml = new XmlDocument();
			 clipArtXml.Load(path);
			 XmlElement rootNode = clipArtXml.DocumentElement;
			 XmlNodeList fontNodes = rootNode.SelectNodes("Font");
			 for (int i = 0; i < fontNodes.Count; i++) {
				XmlNode fontNode = fontNodes[i];
				string fn = "";
				XML.SetString(false, clipArtXml, fontNode, "FontFamily", ref fn, "");
				if (fontFamilyName == fn) {
				    if (up) {
					   if (i > 0) {
						  XmlNode prevNode = fontNodes[i - 1];
						  rootNode.InsertBefore(fontNode, prevNode);
						  clipArtXml.Save(path);
						  return true;
					   }
					   return false;
				    } else {
					   if (i < fontNodes.Count - 1) {
						  XmlNode nextNode = fontNodes[i + 1];
						  rootNode.InsertAfter(fontNode, nextNode);
						  clipArtXml.Save(path);
						  return true;
					   }
					   return false;
				    }
				}
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return false;
	   }
	   /// <summary>
	   /// Removes the existing DisplayColor element before writing the new one, so the entry keeps
	   /// a single color. Only the first matching entry changes.
	   /// </summary>
	   public bool ReplaceColor(string fontFamilyName, Color color) {
		  try {
			 CopyFile();
			 XmlDocument clipArtXml = new XmlDocument();
			 clipArtXml.Load(path);
			 XmlElement rootNode = clipArtXml.DocumentElement;
			 XmlNodeList fontNodes = rootNode.SelectNodes("Font");
			 for (int i = 0; i < fontNodes.Count; i++) {
				XmlNode fontNode = fontNodes[i];
				string fn = "";
				XML.SetString(false, clipArtXml, fontNode, "FontFamily", ref fn, "");
				if (fontFamilyName == fn) {
				    fontNode.RemoveChild(fontNode.SelectSingleNode("DisplayColor"));
				    XML.SetColor(true, clipArtXml, fontNode, "DisplayColor", ref color, Color.Black);
				    clipArtXml.Save(path);
				    return true;
				}
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return false;
	   }
	   /// <summary>
	   /// Overwrites the main file with the backup, and keeps the backup. Returns false when there
	   /// is no backup or the copy fails.
	   /// </summary>
	   public bool Restore() {
		  try {
			 if (File.Exists(backup)) {
				File.Copy(backup, path, true);
				return true;
			 }
		  } catch (Exception ex) {
			 MyMessageBox.ErrorBoxDev(ex);
		  }
		  return false;
	   }
    }
}
