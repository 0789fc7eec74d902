/*
 * Builds the help text for one effect: its localized name, description, menu path and the sentence
 * telling the user which menu entry to choose. The effect is set through Init or the field, and
 * every property is computed on demand from it and the language read when the item was created.
 */
using System;
using System.IO;
using System.Management;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace Velnefen
{
	public class HelpItem {
		public EffectType effectType = EffectType.Null;
		/// <summary>
		/// Read once at construction, so a later change of FormMain.language does not affect an
		/// existing item.
		/// </summary>
		int language = FormMain.language;
		public string Image = "";
		public bool AlignRight = true;
		public HelpItem() {
		}
		public EffectType Parent {
			get{
				return LP.Parent(effectType);
			}
		}
		public int Menulevel {
			get{
				return LP.Menulevel(effectType);
			}
		}
		/// <summary>
		/// Groups run outermost first: at menu level 3 Group1 is the great-grandparent, Group2 the
		/// grandparent and Group3 the parent; shallower levels leave the later groups empty.
		/// </summary>
		public string Group1 {
			get{
				switch(Menulevel) {
					case 3:
					return LP.Name(language, LP.Parent(LP.Parent(Parent)));
					case 2:
					return LP.Name(language, LP.Parent(Parent));
					case 1:
					return LP.Name(language, Parent);
				}
				return "";
			}
		}
		public string Group2 {
			get{
				switch(Menulevel) {
					case 3:
					return LP.Name(language, LP.Parent(Parent));
					case 2:
					return LP.Name(language, Parent);
				}
				return "";
			}
		}
		public string Group3 {
			get{
				switch(Menulevel) {
					case 3:
					return LP.Name(language, Parent);
				}
				return "";
			}
		}
		public string Path {
			get{
				string S1 = Group1;
				string S2 = Group2;
				string S3 = Group3;
				// Empty groups are skipped, so a level-1 item yields the parent name, then " > ",
				// then the item name.
				return (S1 == "" ? "" : S1 + " > ") + (S2 == "" ? "" : S2 + " > ") + (S3 == "" ? "" : S3 + " > ") + Name;
			}
		}
		public string Name {
			get{
				return LP.Name(language, effectType);
			}
		}
		public string Description {
			get{
				return LP.Description(language, effectType).Replace("<name>", Name);
			}
		}
		public string Action {
			get{
				return LP.Text(language, LanguageItem.Choose) + " " + Path + " " + LP.Text(language, LanguageItem.FromTheMenu);
			}
		}
		public string Options {
			get{
				return LP.Options(effectType);
			}
		}
		public void Init(EffectType effectType) {
			this.effectType = effectType;
		}
	}
}
