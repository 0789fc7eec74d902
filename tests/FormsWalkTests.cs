/*
 * Opens every concrete Form subclass of the program's assembly, except those listed in Skipped,
 * inside one main window that has a generated 64x64 PNG loaded. Failures are gathered as lines of
 * text rather than stopping at the first one. A Failures listener is attached to Trace, and the
 * modal-closing timer, the catch block and traced errors all write into that one list. Arg and
 * Args fill constructor and Init parameters from the main window's objects. The test passes only
 * when the list stays empty and more than 60 forms got through.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ColorSpace;
using PopArtLibrary;
using RenleZa;
using Xunit;

namespace Velnefen.Tests
{
    /// <summary>
    /// Every form of the program opens once as the program opens it: the constructor it uses (the one taking the main
    /// window, else the one taking StaticVariables), the Init it calls before showing, with the main window's own objects
    /// and the image, then Show and Close. An exception, a box the form opens by itself or an error ErrorBoxDev traces fails.
    /// </summary>
    [Collection("FormMain")]
    public class FormsWalkTests
    {
        // The main window is opened by FormMainTests. The template library reads the Templates folder beside the program,
        // which the runner's folder (Application.StartupPath here) lacks: there it rightly says "No images" and closes.
        static readonly Type[] Skipped = { typeof(FormMain), Directory.Exists(Path.Combine(Application.StartupPath, "Templates")) ? null : typeof(TemplateForm) };
        // The program shows these without calling their Init.
        static readonly Type[] NoInit = { typeof(PreviewForm1), typeof(DurationForm), typeof(TemplateForm) };

        /// <summary>
        /// Each write becomes one entry, prefixed with the form under test. Only the first line of
        /// a message is kept, so a multi-line trace stays a single entry.
        /// </summary>
        class Failures : TraceListener
        {
            public List<string> List = new List<string>();
            /// <summary>
            /// Set before each form is opened, so an entry from a trace, a modal box or an
            /// exception names the form that caused it.
            /// </summary>
            public string Current;
            /// <summary>
            /// Partial writes are routed to WriteLine, so each one still becomes a whole entry.
            /// </summary>
            public override void Write(string message) { WriteLine(message); }
            public override void WriteLine(string message) { List.Add(Current + ": " + message.Split('\n')[0]); }
        }

        /// <summary>
        /// Each known parameter type gets the program's own object; the private palettes field of
        /// FormMain is read by reflection. Any other value type gets its default, for example 0 for
        /// an int. A reference type with a public parameterless constructor gets a new instance,
        /// and anything else gets null.
        /// </summary>
        static object Arg(Type t, FormMain main)
        {
            if (t == typeof(StaticVariables)) return ToolTipForm.staticVariables;
            if (t == typeof(FormMain)) return main;
            if (t == typeof(HelpDelegate)) return new HelpDelegate(FormMain.ShowHelp);
            if (t == typeof(Form)) return FormMain.randomImagesForm;
            if (t == typeof(Document)) return main.doc;
            if (t == typeof(List<ClipArtItem>)) return main.clipArtItems;
            if (t == typeof(MyPaletteList)) return typeof(FormMain).GetField("palettes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main);
            if (t == typeof(Bitmap[])) return main.images;
            if (t == typeof(string[])) return main.imageNames;
            if (t == typeof(BasicWarhol[])) return main.GetBasicWarhol(0);
            if (t == typeof(BasicWarhol)) return main.doc.GetBasicWarhol(0);
            if (t == typeof(string)) return main.doc.Path;
            if (t == typeof(LanguageType)) return ToolTipForm.staticVariables.languageType;
            if (t == typeof(EffectType)) return EffectType.D3Object;
            return t.IsValueType ? Activator.CreateInstance(t) : t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
        }

        static object[] Args(MethodBase m, FormMain main)
        {
            // The array follows parameter order, so it can be handed straight to Invoke.
            return m.GetParameters().Select(p => Arg(p.ParameterType, main)).ToArray();
        }

        [Fact]
        public void EveryFormOpensWithTheProgramsObjects()
        {
            // The GUID name keeps runs from writing to the same file.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (Bitmap bm = new Bitmap(64, 64, PixelFormat.Format32bppArgb))
                bm.Save(file, ImageFormat.Png);
            Failures failures = new Failures();
            int opened = 0;
            // A modal box shown from a constructor or Init runs its own message loop, and this
            // timer still ticks inside that loop. Every 300 ms it records each modal form and
            // closes it, so the walk can go on.
            Timer modal = new Timer { Interval = 300 };
            modal.Tick += delegate
            {
                // ToArray takes a snapshot, because Close changes OpenForms during the loop.
                foreach (Form o in Application.OpenForms.Cast<Form>().Where(o => o.Modal).ToArray())
                {
                    // When the form's class has a private msgbox_text field, that value is
                    // recorded; otherwise the form's caption is.
                    FieldInfo text = o.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    failures.WriteLine("opened " + o.GetType().Name + " " + (text != null ? text.GetValue(o) : o.Text));
                    o.Close();
                }
            };
            using (FormMain main = new FormMain(new string[0]))
            {
                main.OpenFile(file);
                // The runner's folder holds no clip art library either, so the list gets one picture.
                if (main.clipArtItems.Count == 0)
                {
                    GraphicsPath gp = new GraphicsPath();
                    gp.AddEllipse(0, 0, 10, 10);
                    main.clipArtItems.Add(new ClipArtItem(gp, "", "", Color.Black));
                }
                // The listener is attached only after the main window has opened and the clip art
                // is set up, so traces from startup are not counted.
                Trace.Listeners.Add(failures);
                modal.Start();
                // Sorting by full name keeps the order of the walk, and of the failure list, the
                // same from run to run.
                foreach (Type t in typeof(FormMain).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Form)) && !t.IsAbstract && !Skipped.Contains(t)).OrderBy(t => t.FullName))
                {
                    failures.Current = t.FullName;
                    try
                    {
                        // Constructors are ranked: one with a FormMain parameter first, then one
                        // with StaticVariables, then any other. OrderBy is stable, so among equal
                        // ranks the GetConstructors order decides. A form with no public
                        // constructor makes First throw, and that is recorded as a failure.
                        ConstructorInfo c = t.GetConstructors().OrderBy(k => k.GetParameters().Any(p => p.ParameterType == typeof(FormMain)) ? 0
                            : k.GetParameters().Any(p => p.ParameterType == typeof(StaticVariables)) ? 1 : 2).First();
                        using (Form f = (Form)c.Invoke(Args(c, main)))
                        {
                            // DeclaredOnly ignores an inherited Init. Among the form's own public
                            // Init overloads, the one with the most parameters is taken.
                            MethodInfo init = NoInit.Contains(t) ? null : t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                                .Where(m => m.Name == "Init").OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
                            if (init != null)
                                init.Invoke(f, Args(init, main));
                            PropertyInfo image = t.GetProperty("Image", typeof(Bitmap));
                            if (image != null && image.CanWrite)
                                image.SetValue(f, main.doc.lm.GetFlatImage(), null);
                            f.Show();
                            // DoEvents lets Load, Shown and the first paint run before Close, so
                            // errors raised there are caught for this form.
                            Application.DoEvents();
                            f.Close();
                            opened++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Invoke wraps what a constructor or Init throws, so the innermost
                        // exception is recorded instead.
                        while (ex is TargetInvocationException && ex.InnerException != null)
                            ex = ex.InnerException;
                        failures.WriteLine(ex.GetType().Name + ": " + ex.Message + " " + ex.StackTrace.Split('\n')[0]);
                    }
                }
                modal.Dispose();
                Trace.Listeners.Remove(failures);
            }
            Assert.True(failures.List.Count == 0, string.Join("\n", failures.List));
            // A count above 60 shows the walk actually reached the forms, not merely that nothing
            // failed.
            Assert.True(opened > 60, opened + " forms opened");
        }
    }
}
