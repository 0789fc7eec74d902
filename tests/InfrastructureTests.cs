/*
 * Tests of the RenleZa core's settings store, texts and menu tree, recent-file list, registration
 * and watermark, driven mostly through StaticVariables, its Settings object and FormMain. Tests
 * that write settings wrap their work in KeepingSettings. It snapshots the named registry values
 * under the program's key before the test and writes them back afterwards, so the order the tests
 * run in does not matter for those values. The menu test opens a real main window and reads its
 * private menu by reflection. The watermark tests count sampled pixels that differ from a flat
 * gray picture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Settings, texts, recent files and registration of the RenleZa core. Settings live in the
    /// user's registry (Mono keeps its own); each test puts back what it changed there.
    /// </summary>
    public class InfrastructureTests
    {
        /// <summary>
        /// Every registry value the recent-file list may write: the count and the slots MRU0 to
        /// MRU10. Restoring all of them covers a list that grew or shrank during the test.
        /// </summary>
        private static readonly string[] mruNames = { "MRU Count", "MRU0", "MRU1", "MRU2", "MRU3", "MRU4", "MRU5", "MRU6", "MRU7", "MRU8", "MRU9", "MRU10" };

        /// <summary>
        /// Runs the test and then restores the named values of the program's settings key.
        /// </summary>
        private static void KeepingSettings(Settings settings, string[] names, Action test)
        {
            // The key is HKEY_CURRENT_USER\Software\ followed by the settings' NAME. CreateSubKey
            // opens it, or creates it when absent, so the snapshot also works on a machine where
            // the key was never written.
            string path = "Software\\" + settings.NAME;
            Dictionary<string, object> old = new Dictionary<string, object>();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
                foreach (string name in names)
                    old[name] = key.GetValue(name);
            // The restore runs in finally, so a failing assertion inside the test still puts the
            // registry back.
            try
            {
                test();
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
                    foreach (string name in names)
                    {
                        // A value that did not exist before is removed; passing false keeps
                        // DeleteValue from throwing when the test never created it either. Any
                        // other value is written back with its old data.
                        if (old[name] == null) key.DeleteValue(name, false);
                        else key.SetValue(name, old[name]);
                    }
            }
        }

        [Fact]
        public void SettingAndFilterParametersSurviveANewStaticVariables()
        {
            StaticVariables sv = new StaticVariables(ProgramType.MAIN, AppDomain.CurrentDomain.BaseDirectory);
            // The filter's parameters are expected under the value "Filter BrightnessContrast",
            // which is why that name is restored along with the test's own value.
            KeepingSettings(sv.settings, new string[] { "InfrastructureTests", "Filter BrightnessContrast" }, delegate
            {
                sv.settings.SetInt32("InfrastructureTests", 42);
                BrightnessContrast saved = new BrightnessContrast();
                saved.info.Int1 = -35;
                saved.info.Int2 = 180;
                sv.settings.SaveFilter(saved);

                // This second StaticVariables is built only after the saves, so what it reads has
                // to come from the stored settings and not from the first object.
                Settings later = new StaticVariables(ProgramType.MAIN, AppDomain.CurrentDomain.BaseDirectory).settings;
                BrightnessContrast opened = new BrightnessContrast();
                later.OpenFilter(opened);
                Assert.Equal(42, later.GetInt32("InfrastructureTests", 0));
                Assert.Equal(-35, opened.info.Int1);
                Assert.Equal(180, opened.info.Int2);
            });
        }

        [Fact]
        public void AMissingOrUnreadableSettingGivesTheDefault()
        {
            // An empty base directory is enough here, since only the settings are used.
            Settings settings = new StaticVariables(ProgramType.MAIN, "").settings;
            KeepingSettings(settings, new string[] { "InfrastructureTests" }, delegate
            {
                // With no value of this name stored, GetInt32 must return the supplied default 7.
                // Text that does not parse as an integer under the same name must also give 7
                // instead of an exception.
                Assert.Equal(7, settings.GetInt32("InfrastructureTests", 7));
                settings.SetString("InfrastructureTests", "not a number");
                Assert.Equal(7, settings.GetInt32("InfrastructureTests", 7));
            });
        }

        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        public void TextIsTheMemberNameInPlainEnglishInEveryLanguage(int language)
        {
            Assert.Equal("Brooklyn Bridge 1", LP.Name(language, EffectType.BrooklynBridge1));
            Assert.Equal("HSL Correction", LP.Name(language, EffectType.HSLCorrection));
            Assert.Equal("Ask save", LP.Text(language, LanguageItem.MSG_ASK_SAVE));
            Assert.Equal("Width", LP.Text(language, LanguageItem.lblWidth_Text));
            Assert.Equal("Raster Layer", LP.Text(language, LanguageItem.RasterLayerName));
            Assert.Equal("Brushframe", LP.Name(language, EffectType.BRUSHFRAME));
            Assert.Equal("Hairy Potter", new LP(language).Name(EffectType.hairyPotter));
        }

        [Fact]
        public void ACommandSitsInTheMenuItsNameStartsWith()
        {
            // FileOpen is expected one level below File, which is itself top level (level 0).
            // EffectsArtistic sits under Effects the same way, and the caption of FileOpen is
            // expected to be just "Open".
            Assert.Equal(EffectType.File, LP.Parent(EffectType.FileOpen));
            Assert.Equal(1, LP.Menulevel(EffectType.FileOpen));
            Assert.Equal(0, LP.Menulevel(EffectType.File));
            Assert.Equal(EffectType.Effects, LP.Parent(EffectType.EffectsArtistic));
            Assert.Equal("Open", new LP(0).MenuName(EffectType.FileOpen));
        }

        [Fact]
        public void EveryEffectOfTheEffectsMenuSitsInAGroupShortEnoughToShow()
        {
            // GaussianBlur's parent is the group EffectsBlur and FlipX's is Image, a name it does
            // not start with.
            Assert.Equal(EffectType.EffectsBlur, LP.Parent(EffectType.GaussianBlur));
            Assert.Equal(EffectType.Image, LP.Parent(EffectType.FlipX));
            using (FormMain form = new FormMain(new string[0]))
            {
                form.Show();
                // The menu strip is a private field of FormMain, so it is read by reflection;
                // renaming that field breaks this test.
                MenuStrip mainMenu = (MenuStrip)typeof(FormMain).GetField("mainMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                ToolStripMenuItem effects = null;
                // The Effects menu is the top-level item whose Tag holds EffectType.Effects.
                // Matching on the tag and not the caption keeps the lookup independent of the
                // language.
                foreach (ToolStripItem item in mainMenu.Items)
                    if (EffectType.Effects.Equals(item.Tag))
                        effects = (ToolStripMenuItem)item;
                // The drop-down is shown and hidden once, so the items walked are those present
                // after the menu has been opened.
                effects.ShowDropDown();
                effects.HideDropDown();
                List<EffectType> offered = new List<EffectType>();
                AddMenuEffects(effects, 0, offered);
                // Every enum value two levels below Effects, that is an effect inside a group,
                // must be reachable from the menu.
                foreach (EffectType effectType in Enum.GetValues(typeof(EffectType)))
                {
                    if (LP.Parent(LP.Parent(effectType)) == EffectType.Effects)
                        Assert.Contains(effectType, offered);
                }
                // A brush effect type may instead sit outside the Effects menu if it is at menu
                // level 1 or is Layers.
                foreach (EffectType effectType in LP.BrushEffectTypes())
                    Assert.True(offered.Contains(effectType) || LP.Menulevel(effectType) == 1 || effectType == EffectType.Layers, effectType.ToString());
            }
        }

        // Collects the effects of a menu, each checked to sit below a group; no menu holds more than 35 items.
        private static void AddMenuEffects(ToolStripMenuItem menu, int depth, List<EffectType> offered)
        {
            Assert.True(menu.DropDownItems.Count <= 35, menu.Text);
            foreach (ToolStripItem item in menu.DropDownItems)
            {
                // Separators and other items that are not menu items give null here and are
                // skipped.
                ToolStripMenuItem sub = item as ToolStripMenuItem;
                // An item with its own drop-down is a group and is walked one level deeper; an
                // item without one is a leaf effect.
                if (sub != null && sub.DropDownItems.Count > 0)
                    AddMenuEffects(sub, depth + 1, offered);
                else if (sub != null)
                {
                    // A leaf directly in the Effects menu (depth 0) must have Effects as its
                    // parent, and a leaf inside a group must have Effects as its grandparent.
                    Assert.True(depth > 0 ? LP.Parent(LP.Parent((EffectType)sub.Tag)) == EffectType.Effects : LP.Parent((EffectType)sub.Tag) == EffectType.Effects, sub.Text);
                    offered.Add((EffectType)sub.Tag);
                }
            }
        }

        [Fact]
        public void AnEffectsDialogKindFollowsItsParameters()
        {
            // FileOpen, a command that is not an effect, is expected to give 0. Curves and Puzzle
            // give distinct negative values and BrightnessContrast gives 1.
            Assert.Equal(-1, LP.GetPreviewIndex(EffectType.Curves));
            Assert.Equal(-2, LP.GetPreviewIndex(EffectType.Puzzle));
            Assert.Equal(1, LP.GetPreviewIndex(EffectType.BrightnessContrast));
            Assert.Equal(0, LP.GetPreviewIndex(EffectType.FileOpen));
        }

        [Fact]
        public void RecentFilesKeepTheNewestTenNewestFirstAndPersist()
        {
            // This test uses the UltimateFractal program's settings; the values named in mruNames
            // are restored afterwards.
            Settings settings = new StaticVariables(ProgramType.UltimateFractal, "").settings;
            KeepingSettings(settings, mruNames, delegate
            {
                MostRecentFiles mru = null;
                // LoadMruList fills the null reference passed by ref. The list is then cleared so
                // that files stored earlier do not count.
                MostRecentFiles.LoadMruList(ref mru, settings);
                mru.ClearMru(settings);
                // Files file0 to file11 are added, then file5 again. Keeping the ten newest leaves
                // file11 down to file2, and re-adding file5 moves it to the front without a
                // duplicate. That gives file5, file11, file10, file9, file8, file7, file6, file4,
                // file3, file2, so slot 9 holds file2 and file0 and file1 are gone.
                for (int i = 0; i < 12; i++)
                    mru.AddMru(settings, "file" + i + ".fractal", null, false);
                mru.AddMru(settings, "file5.fractal", null, false);

                // A second list loaded from the same settings shows that the order was persisted,
                // not just held in memory.
                MostRecentFiles loaded = null;
                MostRecentFiles.LoadMruList(ref loaded, settings);
                Assert.Equal(10, loaded.Count);
                ToolStripMenuItem item0 = new ToolStripMenuItem(), item9 = new ToolStripMenuItem(), item10 = new ToolStripMenuItem();
                loaded.UpdateMRUMenuItem(item0, 0);
                loaded.UpdateMRUMenuItem(item9, 9);
                loaded.UpdateMRUMenuItem(item10, 10);
                Assert.Equal("file5.fractal", item0.ToolTipText);
                Assert.Equal("file2.fractal", item9.ToolTipText);
                // There is no eleventh entry, so menu item 10 must be made unavailable.
                Assert.False(item10.Available);
                Assert.DoesNotContain(loaded.GetFileList(), delegate(MostRecentFiles.MruFile f) { return f.FileName == "file1.fractal"; });
            });
        }

        [Fact]
        public void WithAnyStoredKeyTheProgramsStayUnregisteredOrTrial()
        {
            StaticVariables main = new StaticVariables(ProgramType.MAIN, "");
            StaticVariables fractal = new StaticVariables(ProgramType.UltimateFractal, "");
            // Only the main program's registration values are snapshot and restored; they are
            // overwritten with a name and key that must not register either program.
            KeepingSettings(main.settings, new string[] { Registration.REG_NAME, Registration.REG_KEY }, delegate
            {
                main.settings.SetString(Registration.REG_NAME, "Someone");
                main.settings.SetString(Registration.REG_KEY, "1234-5678-9ABC");
                // regType is preset to PAS so the assertion shows that GetRegCode overwrote it.
                main.regType = RegistrationType.PAS;
                new Registration().GetRegCode(main);
                // With the same stored values, the main program is expected to come out
                // Unregistered and the UltimateFractal program Trial.
                new Registration().GetRegCode(fractal);
                Assert.Equal(RegistrationType.Unregistered, main.regType);
                Assert.Equal(RegistrationType.Trial, fractal.regType);
            });
        }

        [Fact]
        public void AnUnregisteredImageGetsAVisibleMark()
        {
            // A flat gray 200x100 picture makes any pixel the mark touched stand out.
            using (Bitmap bm = new Bitmap(200, 100))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.Clear(Color.Gray);
                Assert.True(Watermarker.Draw(bm, true));
                int changed = 0;
                // Every second column and row is sampled, 100 x 50 = 5000 pixels, and more than
                // 100 of them must differ from the gray.
                for (int x = 0; x < bm.Width; x += 2)
                    for (int y = 0; y < bm.Height; y += 2)
                        if (bm.GetPixel(x, y).ToArgb() != Color.Gray.ToArgb()) changed++;
                Assert.True(changed > 100, changed + " pixels changed");
            }
        }

        [Fact]
        public void AnUnregisteredSaveIsWatermarked()
        {
            // Both file names are GUIDs in the temp folder, so repeated runs do not collide.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = new Bitmap(200, 100, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bm))
                    g.Clear(Color.Gray);
                bm.Save(file, ImageFormat.Png);
            }
            // The registration type is read from the static ToolTipForm.staticVariables and must
            // be unregistered for the saved picture to carry a mark.
            using (FormMain form = new FormMain(new string[0]))
            {
                Assert.Equal(RegistrationType.UnRegistered, ToolTipForm.staticVariables.regType);
                form.OpenFile(file);
                Assert.True(form.Save(saved));
            }
            int changed = 0;
            // The saved picture is compared with the source on the same every-second grid, 5000
            // samples for a 200x100 image.
            using (Bitmap original = new Bitmap(file))
            using (Bitmap bm = new Bitmap(saved))
                for (int x = 0; x < bm.Width; x += 2)
                    for (int y = 0; y < bm.Height; y += 2)
                        if (bm.GetPixel(x, y).ToArgb() != original.GetPixel(x, y).ToArgb()) changed++;
            Assert.True(changed > 100, changed + " pixels changed");
            File.Delete(file);
            File.Delete(saved);
        }
    }
}
