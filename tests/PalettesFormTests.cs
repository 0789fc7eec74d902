/*
 * Drives PalettesForm on a fresh MyPaletteList. Member reads private fields such as the grid and
 * the name box by reflection, and the private click handlers are invoked directly with a null
 * sender. Each test calls Init with the list and a selected index, then Show, before it edits a
 * cell or clicks. Results are read back from the list itself as well as from the form's controls.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ColorSpace;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// The palette dialog as Edit > ASE Color Palettes opens it on the program's palette list: a hex value typed
    /// into a row sets that colour and its R, G, B cells; New puts a palette on top and leaves the others' names.
    /// </summary>
    public class PalettesFormTests
    {
        private static object Member(PalettesForm form, string name)
        {
            // GetField returns null for a misspelt name, and the following GetValue call then
            // throws, so a renamed field fails the test loudly.
            return typeof(PalettesForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void ATypedHexValueSetsTheColourAndItsRgbCells()
        {
            MyPaletteList list = new MyPaletteList();
            using (PalettesForm form = new PalettesForm())
            {
                form.Init(list, 0);
                form.Show();
                DataGridView grid = (DataGridView)Member(form, "dataGridColors");
                // Row 1, column 1 is the hex cell; the value is typed without a leading '#'.
                grid.Rows[1].Cells[1].Value = "0A5800";
                Assert.Equal(Color.FromArgb(10, 88, 0).ToArgb(), list.GetPalette(0).Colors[1].ToArgb());
                // The hex bytes 0A, 58 and 00 are 10, 88 and 0. The form writes the hex back with
                // '#' and fills the three cells after it with the decimal strings.
                Assert.Equal(new object[] { "#0A5800", "10", "88", "0" }, new[] { grid.Rows[1].Cells[1].Value, grid.Rows[1].Cells[2].Value, grid.Rows[1].Cells[3].Value, grid.Rows[1].Cells[4].Value });
                Assert.True(form.updateList);
            }
        }

        [Fact]
        public void NewAddsAPaletteOnTopAndTheSelectedOneKeepsItsName()
        {
            MyPaletteList list = new MyPaletteList();
            // The name of palette 0 is taken before New runs, so it can be looked for at index 1
            // afterwards.
            string name = list.GetPalette(0).Groupname;
            using (PalettesForm form = new PalettesForm())
            {
                form.Init(list, 0);
                form.Show();
                typeof(PalettesForm).GetMethod("btnNew_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                // After New the list holds 4 palettes, and the new one, 5 colours long, sits at
                // index 0.
                Assert.Equal(4, list.Count);
                Assert.Equal(5, list.GetPalette(0).Count);
                Assert.Equal(name, list.GetPalette(1).Groupname);
                // The name box then shows the new palette's name, not the one that was selected.
                Assert.Equal(list.GetPalette(0).Groupname, ((TextBox)Member(form, "txtPaletteName")).Text);
            }
        }

        [Fact]
        public void RemovingAPaletteWithMonochromaticCheckedLeavesTheNextOnesColours()
        {
            MyPaletteList list = new MyPaletteList();
            using (PalettesForm form = new PalettesForm())
            {
                // Index 1 selects the second palette, which is the one removed below.
                form.Init(list, 1);
                form.Show();
                ((CheckBox)Member(form, "chkMonochromatic")).Checked = true;
                typeof(PalettesForm).GetMethod("btnRemove_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                // the Rainbow palette, seven colours, follows the five greys that were removed
                Assert.Equal("Rainbow", list.GetPalette(1).Groupname);
                Assert.Equal(7, list.GetPalette(1).Count);
                // Colors[1] of the palette now at index 1 must be orange, so its colours were not
                // touched by the Monochromatic setting.
                Assert.Equal(Color.Orange.ToArgb(), list.GetPalette(1).Colors[1].ToArgb());
            }
        }
    }
}
