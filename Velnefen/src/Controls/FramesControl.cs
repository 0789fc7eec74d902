/*
 * Draws a horizontal strip of animation-frame thumbnails for a Document's FrameManager, highlights
 * the current frame, and plays the animation by stepping the frame index on a timer. Painting,
 * scroll sizing and hit-testing each lay out slots from the client height minus the label band and
 * gaps, never narrower than that height, with 2*d pixels between slots, starting at the frame held
 * in scroll. The Index setter wraps the index, counts loops, recomputes max, shifts scroll and
 * notifies the form, and both the timer and mouse clicks change frames through it. Clicking the
 * label band under a thumbnail opens a delay menu that rewrites that frame's duration in
 * milliseconds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using RenleZa;


namespace Velnefen.Controls
{
public class FramesControl : Control
{
Font font = Fonts.GetSegoeUI(9);
int language = -1;
Document doc; 
AnimationControl animationControl;
/// <summary>
/// Height in pixels of the bottom band that holds the frame number, duration and arrow; thumbnail
/// height and hit-testing exclude it.
/// </summary>
int marge = 23;
/// <summary>
/// Set by GetScrollInfo to FrameCount minus the index of the first frame that no longer fits when
/// slots are laid out from frame 0, or 0 when all fit; exposed as Maximum.
/// </summary>
int max = 0; // the maximum number of frames we can show at one time
int scroll = 0; // the number of the frame to be shown at left
int d = 2; // distance between thumbnail images
DateTime dateTime; // time since last playframe
Color bgColor = Color.FromArgb(32, 32, 32);
/// <summary>
/// Number of wraps from the last frame back to frame 0 during playback; counted only when fm.Loop
/// is positive and reset by Play.
/// </summary>
int iter = 0;
private Bitmap arrow;
/// <summary>
/// Frame the delay menu acts on; the mouse handler sets it before showing the menu, and the menu
/// actions read it.
/// </summary>
int currentIndex;
private IContainer components;
private Timer timerPlay;
private ContextMenuStrip contextMenuDelay;
private ToolStripMenuItem menuDelayNoDelay;
private ToolStripMenuItem menuDelayOther;
private ToolStripMenuItem menuDelayCurrent;
private ToolStripSeparator toolStripSeparator1;
private ToolStripSeparator toolStripSeparator2;
private ToolStripContainer toolStripContainer1;
private ToolStripMenuItem menuDelay01;
private ToolStripMenuItem menuDelay02;
private ToolStripMenuItem menuDelay05;
private ToolStripMenuItem menuDelay1;
private ToolStripMenuItem menuDelay2;
private ToolStripMenuItem menuDelay5;
private ToolStripMenuItem menuDelay10;

//***********************************************
public FramesControl()
//***********************************************
{
InitializeComponent();
new RenleZa.SortTabIndex().Sort(this);
// User painting with double buffering avoids flicker, and ResizeRedraw repaints so slot sizes
// follow a new height.
SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer |
ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
// Drop-down arrow drawn in each label band; Draw skips it when null.
arrow = MyImage.FromResource(Assembly.GetExecutingAssembly(), "Velnefen.Animation.Resources.arrowdown.png");
}


//***********
public Document Doc { get { return doc; } set
//***********
{
// A null value is ignored, so the previous document stays attached.
if (value == null) { return; }
doc = value;
// Attaching restarts at frame 0 and scrolls to the start; the timer is switched off directly, so
// animationControl is not told to stop.
doc.fm.AnimationIndex = 0;
doc.framesControl = this;
timerPlay.Enabled = false;
scroll = 0;
Invalidate();
}}  // Doc


//***********************
private FrameManager fm { get
//***********************
{
// Throws when doc is null, so callers in this class check doc first.
return doc.fm;
}}  // fm


//******************************************************
public AnimationControl AnimationControl { set
//******************************************************
{
animationControl = value;
}}  // AnimationControl (set)


//**************************
public int Language { set
//**************************
{
language = value;
}}  // Language


//************************
public int Count { get
//************************
{
if (doc == null) { return 0; }
return fm.FrameCount;
}
}  // Count


//****************************
public int Index
//************
{ get
//************
{
if (doc == null) { return 0; }
return fm.AnimationIndex;
} set
//************
{
if (doc == null) { return; }
if (value != fm.AnimationIndex)
{
try
{
// Wraps both ways: -1 selects the last frame and FrameCount selects frame 0, counting a loop when
// Loop is positive; with 5 frames, Index++ from 4 shows frame 0.
if (value == -1) { fm.AnimationIndex = fm.FrameCount - 1; }
else if (value == fm.FrameCount) { fm.AnimationIndex = 0; if (fm.Loop > 0) { iter++; } }
else { fm.AnimationIndex = value; }

// max must be current before scroll is adjusted. Then an index left of scroll becomes the first
// shown, or scroll moves toward the end: 10 frames, max 4, scroll 0 and index 7 give 2 < 4, so
// scroll becomes 4 - 2 = 2.
GetScrollInfo();
// adjust scroll
if (fm.AnimationIndex < scroll) { scroll = fm.AnimationIndex; }
else if (fm.FrameCount - 1 - fm.AnimationIndex < max - scroll) { scroll = max - (fm.FrameCount - 1 - fm.AnimationIndex); }

Invalidate();
doc.form.AnimationFrameIndexChanged(false);  
}
catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); } // DEBUG
}
}} // Index


//********************************
public void Duplicate()
//********************************
{
if (doc != null) { doc.form.AnimationDuplicateFrame(); }
}  // Duplicate


//********************************
public void Delete()
//********************************
{
if (doc != null) { doc.form.AnimationDeleteFrame(); }
}  // Delete


//********************************
public void MoveLeft()
//********************************
{
if (doc != null) { doc.form.AnimationMoveFrameLeft(); }
}  // MoveLeft


//********************************
public void MoveRight()
//********************************
{
if (doc != null) { doc.form.AnimationMoveFrameRight(); }
}  // MoveRight


//********************
public void Tween()
//********************
{
if (doc == null) { return; }
}  // Tween


//**************************
public int Maximum { get
//************************
{
return max;
}} // Maximum


//***********
public int Scroll { get
//***********
{
return scroll;
} set
//***********
{
// Not clamped; Draw resets scroll to 0 when it reaches FrameCount.
scroll = value;
}} // Scroll


//*********************************
public void GetScrollInfo()
//*********************************
{
// Reset first, so a missing document or a strip that fits leaves max at 0.
max = 0; 
if (doc == null) { return; }

try
{
FrameManager fm = doc.fm;
Rectangle rect = ClientRectangle;
int w = d;
for (int index = 0; index < fm.FrameCount; index++)
{
AnimationFrame frame = fm.GetFrame(index);
if (frame != null)
{
int h = rect.Height - d - d - marge;
// Slot width is the frame width scaled to slot height, but never below that height: h 100 with a
// 50x100 frame gives max(100, 50) = 100.
int width = Math.Max(h, (h * fm.FrameWidth(index)) / fm.FrameHeight(index));
w += width + d + d;
// Example: client width 300 and 60-wide slots with d 2 take w through 66, 130, 194, 258, then 322
// at index 4, so max is FrameCount - 4.
if (w > ClientRectangle.Width)
{
max = fm.FrameCount - index;
break;
}
}
}
}
catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); } // DEBUG
}  //  GetScrollInfo


//*********************************
public bool Play(bool start)
//*********************************
// switch between PlayLoop and StopLoop
{
try
{
// Stopping also tells animationControl; with no document Play(true) stops too and returns false.
if (start == false || doc == null) 
{ 
timerPlay.Enabled = false;
animationControl.AnimationStop();
return false;
}

// Start of the current frame's wait; iter restarts so fm.Loop counts from this start.
dateTime = DateTime.Now;
iter = 0;
// The timer ticks every 5 ms (set in InitializeComponent); each tick checks whether the current
// frame's duration has elapsed.
timerPlay.Enabled = true;
return true;
}
catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); } // DEBUG

// Reached only after an exception.
return false;
}  // Play


//*******************************************
protected override void OnPaint(PaintEventArgs pe)
//**********************************
{
Draw(pe.Graphics);
}  // OnPaint


//********************************
private void Draw(Graphics g)
//********************************
{
if (doc == null) { g.Clear(bgColor); return; }
try
{
if (doc.framesControl == null) { doc.framesControl = this; }
if (fm.FrameCount == 0) { g.Clear(bgColor); return; }
// If scroll points past the last frame, drawing restarts at frame 0 instead of leaving the strip
// empty.
if (scroll >= fm.FrameCount) { scroll = 0; }

animationControl.SetScrollBar();
g.Clear(bgColor);
g.InterpolationMode = InterpolationMode.NearestNeighbor;

Rectangle rect = ClientRectangle;
int x = rect.X + d;
int height = rect.Height - d - d - marge;
// Every thumbnail uses frame 0's aspect: height 100 with a 200x100 first frame gives width0 200
// and slots 200 wide, while 50x100 gives width0 50 centred in a 100-wide slot.
int width0 = (height * fm.FrameWidth(0)) / fm.FrameHeight(0);
int width = Math.Max(width0, height); // for square frames
// One off-screen bitmap is reused for every thumbnail and disposed after the loop.
Bitmap bitmap = MyImage.NewImage(g, width0, height);
Graphics g1 = Graphics.FromImage(bitmap);

for (int index = scroll; index < fm.FrameCount; index++)
{
// Stops once a slot would start past the right edge; the last drawn slot can be clipped.
if (x >= rect.Right) { break; }
AnimationFrame frame = fm.GetFrame(index);
if (frame != null)
{
try
{
Rectangle rectFrame = new Rectangle(0, 0, width0, height);
// The highlight spans the full control height plus the gaps on both sides of the current frame's
// slot.
if (index == fm.AnimationIndex) 
{ g.FillRectangle(SystemBrushes.Highlight, new Rectangle(x - d, rect.Y, width + d + d, rect.Height)); }

g1.ResetTransform();
// The last argument is thumbnail width as a percentage of document width: 50 px for a 200 px
// document gives 25.
fm.DrawFrame(g1, rectFrame, rectFrame, new Point(0, 0), rectFrame.Width * 100.0f / doc.Width, index);
// Centres the thumbnail horizontally in its slot, 2*d below the top.
g.DrawImage(bitmap, new Rectangle(x + (width - width0) / 2, rect.Y + d + d, width0, height), rectFrame, GraphicsUnit.Pixel);

StringFormat format = Fonts.GetStringFormat(StringAlignment.Near, StringAlignment.Center);
// 1-based frame number on the left of the label band.
g.DrawString((index + 1).ToString(), font, Brushes.White, new Rectangle(x + 2, rect.Y + rect.Height - marge, width - 4, marge), format);
format.Alignment = StringAlignment.Far;
// Duration is right-aligned in a rectangle cut short on the right, leaving room for the arrow.
g.DrawString(" " + FormatDuration(frame.duration) + " s", font, Brushes.White, new Rectangle(x + 2, rect.Y + rect.Height - marge, width - 20, marge), format);

if (arrow != null)
{
int w = arrow.Width;
int h = arrow.Height;
// Arrow sits 4 px from the slot's right edge, vertically centred in the label band.
g.DrawImage(arrow, new Rectangle(x + width - w - 4, rect.Bottom - h - (marge - h) / 2, w, h), new Rectangle(0, 0, w, h), GraphicsUnit.Pixel);
}

}
catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); } // DEBUG
// Advances only for non-null frames, as GetScrollInfo and the mouse hit-test do, so all three
// agree on slot positions.
x += width + d + d;
}
}

g1.Dispose(); g1 = null;
Utility.DisposeImage(ref bitmap);
}
catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); } // DEBUG
}  // Draw


//********************************
private string FormatDuration(int duration)
//********************************
{
// Milliseconds become seconds with two decimals in the invariant culture, then trailing zeros and
// a bare point are removed: 1500 gives 1.50 then 1.5, 1000 gives 1.00, 1. then 1, 120 stays 0.12.
string d = (duration / 1000f).ToString("F2", System.Globalization.NumberFormatInfo.InvariantInfo);
if (d.EndsWith("00")) { d = d.Substring(0, d.Length - 2); }
else if (d.EndsWith("0")) { d = d.Substring(0, d.Length - 1); }
if (d.EndsWith(".")) { d = d.Substring(0, d.Length - 1); }
else if (d.EndsWith(",")) { d = d.Substring(0, d.Length - 1); }
return d;
}  // FormatDuration


//********************************
private void FramesControl_MouseDown(object sender, MouseEventArgs e)
//********************************
{
if (doc == null) { return; }
try
{
FrameManager fm = doc.fm;
int x = d;

for (int index = scroll; index < fm.FrameCount; index++)
{

AnimationFrame frame = fm.GetFrame(index);
if (frame != null)
{
int h = ClientRectangle.Height - d - d - marge; // height
int width = Math.Max(h, (h * fm.FrameWidth(index)) / fm.FrameHeight(index));
// Both bounds are inclusive; a click in the gap between slots matches no frame, and the first
// matching slot ends the search.
if (e.X >= x && e.X <= x + width)
{
// A click in the label band opens the delay menu for that frame without changing the selection.
if (e.Y >= ClientRectangle.Bottom - marge && e.Y <= ClientRectangle.Bottom)
{
currentIndex = index;
ShowDelay(e.X, e.Y);
}
else
{
// Any other click stops playback and selects the frame; Refresh paints at once before
// animationControl is told.
Play(false);
if (index != Index)
{
Index = index;
Refresh();
animationControl.IndexChanged();
}
}
return;
} // if
x += width + d + d;
} // if

} // for
}
catch (Exception ex) { MyMsgBox.ErrorBoxDev(this, ex); } // DEBUG
}  // FramesControl_MouseDown

  
//***************************
private void ShowDelay(int x, int y)
//***************************
{
if (doc == null) { return; }
try
{
// Texts are localized each time the menu opens, and the checked bottom item shows the frame's
// current duration.
menuDelayNoDelay.Text = LP.Text(language, LanguageItem.Element_NoDelay); //"No Delay";
menuDelay01.Text = "0.1 " + LP.Text(language, LanguageItem.Element_Seconds).ToLower();
menuDelayOther.Text = LP.Text(language, LanguageItem.Element_Other) + "...";
menuDelayCurrent.Text = FormatDuration(fm.GetFrame(currentIndex).duration) + " " + LP.Text(language, LanguageItem.Element_Seconds).ToLower();
contextMenuDelay.Show(this, new Point(x, y));
}
catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); } // DEBUG

}  // ShowDelay



//***********************
private void DelayOther()
//***********************
{
if (doc == null) { return; }
try
{
DurationForm f = new DurationForm(fm.GetFrame(currentIndex).duration);
if (f.ShowDialog() == DialogResult.OK)
{
int duration = f.Duration;
// With the all-frames box checked the value goes to every frame even if unchanged; otherwise only
// a changed value is written to the current frame.
if (fm.GetFrame(currentIndex).duration != duration || f.chkAllFrames.Checked)
{
if (f.chkAllFrames.Checked)
{
for (int n = 0; n < fm.frames.Length; n ++)
{
fm.GetFrame(n).duration = duration;
}
}
else { fm.GetFrame(currentIndex).duration = duration; }
}
}
}
catch (Exception e) { MyMsgBox.ErrorBoxDev(this, e); } // DEBUG
}  // DelayOther


//****************
private void contextMenuDelay_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
//****************
{
if (doc == null) { return; }
try
{
string name = e.ClickedItem.Name;
// Item names map to milliseconds; the current-duration item and separators match nothing, so
// clicking them only repaints.
if (name == menuDelayNoDelay.Name) { fm.GetFrame(currentIndex).duration = 0; }
else if (name == menuDelay01.Name) { fm.GetFrame(currentIndex).duration = 100; }
else if (name == menuDelay02.Name) { fm.GetFrame(currentIndex).duration = 200; }
else if (name == menuDelay05.Name) { fm.GetFrame(currentIndex).duration = 500; }
else if (name == menuDelay1.Name) { fm.GetFrame(currentIndex).duration = 1000; }
else if (name == menuDelay2.Name) { fm.GetFrame(currentIndex).duration = 2000; }
else if (name == menuDelay5.Name) { fm.GetFrame(currentIndex).duration = 5000; }
else if (name == menuDelay10.Name) { fm.GetFrame(currentIndex).duration = 10000; }
else if (name == menuDelayOther.Name) { DelayOther(); }
// Repaints so the new duration label shows.
Invalidate();
}
catch (Exception ex) { MyMsgBox.ErrorBoxDev(this, ex); } // DEBUG
}  // contextMenuDelay_ItemClicked


//*************************
private void timerPlay_Tick(object sender, EventArgs e)
//*************************
{
// Stops with nothing to play or, when Loop is positive, after that many wraps: Loop 2 on frames
// 0-2 started at 0 shows 0,1,2,0,1,2,0 and stops on frame 0; Loop 0 or below never stops here.
if (doc == null || doc.fm == null || fm.curFrame == null || (fm.Loop > 0 && iter >= fm.Loop)) { Play(false); return; }

// check refresh timer
DateTime now = DateTime.Now;
// dateTime becomes now rather than the due time, so lateness from the 5 ms tick is not made up on
// later frames.
if (dateTime.AddMilliseconds(fm.curFrame.duration) < now)
{
dateTime = now;
// Goes through the Index setter, which wraps, counts loops and scrolls.
Index ++;
}
}  // timerPlay_Tick


//*************************
protected override void Dispose(bool disposing)
//*************************
{
// components owns the timer and the delay menu, so disposing it releases both.
if (disposing && (components != null))
{
components.Dispose();
}
base.Dispose(disposing);
}

#region Component Designer generated code

//*************************
private void InitializeComponent()
//*************************
{
this.components = new System.ComponentModel.Container();
this.timerPlay = new System.Windows.Forms.Timer(this.components);
this.contextMenuDelay = new System.Windows.Forms.ContextMenuStrip(this.components);
this.menuDelayNoDelay = new System.Windows.Forms.ToolStripMenuItem();
this.menuDelay01 = new System.Windows.Forms.ToolStripMenuItem();
this.menuDelay02 = new System.Windows.Forms.ToolStripMenuItem();
this.menuDelay05 = new System.Windows.Forms.ToolStripMenuItem();
this.menuDelay1 = new System.Windows.Forms.ToolStripMenuItem();
this.menuDelay2 = new System.Windows.Forms.ToolStripMenuItem();
this.menuDelay5 = new System.Windows.Forms.ToolStripMenuItem();
this.menuDelay10 = new System.Windows.Forms.ToolStripMenuItem();
this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
this.menuDelayOther = new System.Windows.Forms.ToolStripMenuItem();
this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
this.menuDelayCurrent = new System.Windows.Forms.ToolStripMenuItem();
this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
this.contextMenuDelay.SuspendLayout();
this.toolStripContainer1.SuspendLayout();
this.SuspendLayout();
// 
// timerPlay
// 
this.timerPlay.Interval = 5;
this.timerPlay.Tick += new System.EventHandler(this.timerPlay_Tick);
// 
// contextMenuDelay
// 
this.contextMenuDelay.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
this.menuDelayNoDelay,
this.menuDelay01,
this.menuDelay02,
this.menuDelay05,
this.menuDelay1,
this.menuDelay2,
this.menuDelay5,
this.menuDelay10,
this.toolStripSeparator1,
this.menuDelayOther,
this.toolStripSeparator2,
this.menuDelayCurrent});
this.contextMenuDelay.Name = "contextMenuDuration";
this.contextMenuDelay.Size = new System.Drawing.Size(133, 236);
this.contextMenuDelay.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuDelay_ItemClicked);
// 
// menuDelayNoDelay
// 
this.menuDelayNoDelay.Name = "menuDelayNoDelay";
this.menuDelayNoDelay.Size = new System.Drawing.Size(132, 22);
this.menuDelayNoDelay.Text = "NoDelay";
// 
// menuDelay01
// 
this.menuDelay01.Name = "menuDelay01";
this.menuDelay01.Size = new System.Drawing.Size(132, 22);
this.menuDelay01.Text = "0.1 seconds";
// 
// menuDelay02
// 
this.menuDelay02.Name = "menuDelay02";
this.menuDelay02.Size = new System.Drawing.Size(132, 22);
this.menuDelay02.Text = "0.2";
// 
// menuDelay05
// 
this.menuDelay05.Name = "menuDelay05";
this.menuDelay05.Size = new System.Drawing.Size(132, 22);
this.menuDelay05.Text = "0.5";
// 
// menuDelay1
// 
this.menuDelay1.Name = "menuDelay1";
this.menuDelay1.Size = new System.Drawing.Size(132, 22);
this.menuDelay1.Text = "1.0";
// 
// menuDelay2
// 
this.menuDelay2.Name = "menuDelay2";
this.menuDelay2.Size = new System.Drawing.Size(132, 22);
this.menuDelay2.Text = "2.0";
// 
// menuDelay5
// 
this.menuDelay5.Name = "menuDelay5";
this.menuDelay5.Size = new System.Drawing.Size(132, 22);
this.menuDelay5.Text = "5.0";
// 
// menuDelay10
// 
this.menuDelay10.Name = "menuDelay10";
this.menuDelay10.Size = new System.Drawing.Size(132, 22);
this.menuDelay10.Text = "10.0";
// 
// toolStripSeparator1
// 
this.toolStripSeparator1.Name = "toolStripSeparator1";
this.toolStripSeparator1.Size = new System.Drawing.Size(129, 6);
// 
// menuDelayOther
// 
this.menuDelayOther.Name = "menuDelayOther";
this.menuDelayOther.Size = new System.Drawing.Size(132, 22);
this.menuDelayOther.Text = "Other";
// 
// toolStripSeparator2
// 
this.toolStripSeparator2.Name = "toolStripSeparator2";
this.toolStripSeparator2.Size = new System.Drawing.Size(129, 6);
// 
// menuDelayCurrent
// 
this.menuDelayCurrent.Checked = true;
this.menuDelayCurrent.CheckState = System.Windows.Forms.CheckState.Checked;
this.menuDelayCurrent.Name = "menuDelayCurrent";
this.menuDelayCurrent.Size = new System.Drawing.Size(132, 22);
this.menuDelayCurrent.Text = "0 seconds";
// 
// toolStripContainer1
// 
this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(150, 150);
this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
this.toolStripContainer1.Name = "toolStripContainer1";
this.toolStripContainer1.Size = new System.Drawing.Size(150, 175);
this.toolStripContainer1.TabIndex = 0;
this.toolStripContainer1.Text = "toolStripContainer1";
// 
// FramesControl
// 
this.BackColor = System.Drawing.SystemColors.Control;
this.Size = new System.Drawing.Size(719, 141);
this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FramesControl_MouseDown);
this.contextMenuDelay.ResumeLayout(false);
this.toolStripContainer1.ResumeLayout(false);
this.toolStripContainer1.PerformLayout();
this.ResumeLayout(false);

}
#endregion

}  // FramesControl
}  // Velnefen
