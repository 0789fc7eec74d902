/*
 * Keeps the frame sequence of an animated document: frames holds frame IDs in play order, and
 * animationFrameTable holds the AnimationFrame objects those IDs are looked up in. Per-layer frame
 * data lives in slot-indexed frames on the layer manager's background node and layer nodes. Each
 * operation that inserts, removes or reorders frames changes the ID array and the matching node
 * slots together, so position i in frames and slot i in each node stay in step. Node slots are
 * shifted over the fixed range up to 4999, which is why inserts stop at 5000 frames. The editing
 * methods call AnimationStop first, record a history entry last, and show exceptions through
 * MyMsgBox instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using RenleZa;

namespace Velnefen {
	public class FrameManager {
		public Document doc;
		/// <summary>
		/// Pool of frame objects searched by ID. Entries are added but never removed when an ID
		/// leaves frames, so the pool can hold frames that are no longer in the sequence.
		/// </summary>
		public List<AnimationFrame> animationFrameTable = new List<AnimationFrame>();
		public bool isAnimation;
		/// <summary>
		/// Current frame position. Most methods assign it directly, bypassing the wrapping done by
		/// AnimationIndex.
		/// </summary>
		public int animationIndex;
		public int loop;
		/// <summary>
		/// Frame IDs in play order. Null until an init method or AddFrame creates it, and its slots
		/// may be null after DisposeFrames.
		/// </summary>
		public string[] frames;

		public FrameManager(Document doc) {
			this.doc = doc;
		}

		LayerManager lm { get { return doc.lm; } }

		/// <summary>
		/// With cloneTable false, the copy shares this table list and the same ID strings. With
		/// true, each frame is cloned into the copy's own empty table through AddFrame, which
		/// writes into preallocated slot i because i is within frames.Length.
		/// </summary>
		public FrameManager Clone(Document aDoc, bool cloneTable) {
			FrameManager fm = new FrameManager(aDoc);
			fm.isAnimation = isAnimation;
			fm.animationIndex = animationIndex;
			fm.loop = loop;
			if (!cloneTable) {
				fm.animationFrameTable = animationFrameTable;
			}
			if (frames != null) {
				fm.frames = new string[frames.Length];
				for (int i = 0; i < frames.Length; i++) {
					if (frames[i] != null) {
						if (cloneTable) {
							fm.AddFrame(i, GetFrame(i).Clone());
						} else {
							fm.frames[i] = frames[i];
						}
					}
				}
			}
			return fm;
		}

		public AnimationFrame curFrame {
			get {
				if (frames == null) {
					return null;
				}
				return GetFrame(animationIndex);
			}
		}

		public AnimationFrame GetFrame(int index) {
			// Returns null for any index outside 0..Length-1 or for an emptied slot, so callers
			// can probe positions without range checks.
			if (frames == null || index < 0 || index > frames.Length - 1 || frames[index] == null) {
				return null;
			}
			return GetFrame(frames[index]);
		}
		/// <summary>
		/// Linear search; if IDs repeat, the first table entry wins.
		/// </summary>
		public AnimationFrame GetFrame(string ID) {
			for (int i = 0; i < animationFrameTable.Count; i++) {
				if (animationFrameTable[i] != null && animationFrameTable[i].ID == ID) {
					return animationFrameTable[i];
				}
			}
			return null;
		}

		public bool Contains(string ID) {
			if (frames != null) {
				for (int index = 0; index < frames.Length; index++) {
					if (frames[index] != null && frames[index] == ID) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A non-null aFrame is always added to the table; then its ID is placed. A missing array
		/// becomes one slot whatever the index. An index past the end grows the array by exactly
		/// one and appends: 3 frames with index 7 gives length 4, with the ID at 3. Any other index
		/// overwrites that slot without removing the old frame from the table. Node frame slots are
		/// not touched.
		/// </summary>
		public void AddFrame(int index, AnimationFrame aFrame) {
			if (aFrame == null) {
				return;
			}
			animationFrameTable.Add(aFrame);

			if (frames == null) {
				frames = new string[1];
				frames[0] = aFrame.ID;
				return;
			}

			if (index > frames.Length - 1) {
				string[] ss = new string[frames.Length + 1];
				for (int i = 0; i < frames.Length; i++) {
					ss[i] = frames[i];
				}
				ss[frames.Length] = aFrame.ID;
				frames = ss;
				return;
			}

			frames[index] = aFrame.ID;
		}

		public void Dispose(bool disposeTable) {
			if (disposeTable) {
				for (int i = 0; i < animationFrameTable.Count; i++) {
					if (animationFrameTable[i] != null) {
						animationFrameTable[i].Dispose();
						animationFrameTable[i] = null;
					}
				}
				animationFrameTable.Clear();
			}

			// The IDs are cleared but the array keeps its length, so FrameCount is unchanged
			// afterwards.
			DisposeFrames();
		}

		public void DisposeFrames() {
			try {
				if (frames != null) {
					for (int i = 0; i < frames.Length; i++) {
						frames[i] = null;
					}
				}
				animationIndex = 0;
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		public int FrameCount => frames == null ? 0 : frames.Length;

		public int AnimationIndex {
			get {
				return animationIndex;
			}
			// Wraps out-of-range values: with 4 frames, -1 becomes 3 and 4 becomes 0. With no
			// frames it stays 0.
			set {
				if (frames == null) {
					animationIndex = 0;
				} else if (value < 0) {
					animationIndex = frames.Length - 1;
				} else if (value >= frames.Length) {
					animationIndex = 0;
				} else {
					animationIndex = value;
				}
			}
		}

		public int Loop {
			get {
				return loop;
			}
			set {
				loop = value;
			}
		}



		/// <summary>
		/// Starts a one-frame animation: AddFrame overwrites slot 0 of the fresh array, then
		/// lm.InitFrames sets up the layers' frame data.
		/// </summary>
		public void AnimationInit(int duration) {
			try {
				isAnimation = true;
				frames = new string[1];
				AddFrame(0, new AnimationFrame(duration));
				lm.InitFrames();
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		/// <summary>
		/// Builds count frames of equal duration. Each frame's background slot is initialised
		/// visible, and the layer slots visible or hidden by visibleInFrames, both with 100.
		/// </summary>
		public void AnimationInit(int count, int duration, bool visibleInFrames) {
			if (count == 0) {
				return;
			}
			try {
				isAnimation = true;
				frames = new string[count];
				for (int i = 0; i < count; i++) {
					AddFrame(i, new AnimationFrame(duration));
					lm.bgNode.frames(i).Init(true, 100);
					for (int j = 0; j < lm.nodeCount; j++) {
						lm.nodes[j].frames(i).Init(visibleInFrames, 100);
					}
				}

			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		/// <summary>
		/// Makes one frame per layer node, each with its own duration, so duration needs at least
		/// lm.nodeCount entries. A shorter array throws inside the try and goes to the catch.
		/// </summary>
		public void AnimationInit(int[] duration) {
			try {
				isAnimation = true;
				frames = new string[lm.nodeCount];
				for (int i = 0; i < lm.nodeCount; i++) {
					AddFrame(i, new AnimationFrame(duration[i]));
					lm.InitFrames(i);
				}

			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		/// <summary>
		/// Makes one frame per non-group layer, then lm.InitFramesPerLayer sets the layers' frame
		/// data for that count.
		/// </summary>
		public void AnimationInitPerLayer(int duration) {
			try {
				isAnimation = true;
				int count = lm.NodeCountNoGroups();
				// With no layer above the background there is one frame, as AnimationInit gives.
				if (count == 0) {
					AnimationInit(duration);
					return;
				}
				frames = new string[count];
				for (int i = 0; i < count; i++) {
					AddFrame(i, new AnimationFrame(duration));
				}

				lm.InitFramesPerLayer(count);
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		/// <summary>
		/// Leaves animation mode. The layer manager converts while frames still holds its IDs, and
		/// only then are the IDs cleared; the frame table is kept.
		/// </summary>
		public void AnimationConvertToImage() {
			try {
				isAnimation = false;
				lm.AnimationConvertToImage();
				DisposeFrames();
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		/// <summary>
		/// Fallback used when an edit finds no frames: one frame with duration 200, selected at 0.
		/// Node frame slots are left as they are.
		/// </summary>
		void AnimationCreateFrame() {
			frames = new string[1];
			AddFrame(0, new AnimationFrame(200));
			animationIndex = 0;
		}

		/// <summary>
		/// Inserts the j-th in-between after position index in the node frame data. Every slot
		/// above index is shifted up one by copying downward from 4999, which leaves slot index+1 a
		/// copy of slot index; that slot then gets each start value plus (j+1) times its delta. The
		/// public overload passes the previous new frame's position, so successive calls chain each
		/// in-between after the one before.
		/// </summary>
		void AnimationTween(int index, int j, RectangleF[] selection0,
			float[] deltaX, float[] deltaY, float[] deltaWidth, float[] deltaHeight,
			float[] angle, float[] deltaAngle, float bgopacity, float bgdelta, float[] opacity, float[] deltaOpacity,
			 bool allLayers, List<int> tweenLayers, bool tweenPosition, bool tweenAngle, bool tweenOpacity) {
			if (!tweenPosition && !tweenAngle && !tweenOpacity) {
				return;
			}
			// move each frame to next pos
			for (int i = 4999; i > index; i--) {
				lm.bgNode.frames(i).Copy(lm.bgNode.frames(i - 1));
				if (i == index + 1) {
					if (allLayers || tweenLayers.Contains(-1)) { // if bg included
						if (tweenOpacity) {
							// The background is tweened only for opacity, and only when allLayers
							// is set or -1 is in tweenLayers.
							lm.bgNode.frames(i).Opacity = (int)(bgopacity + (j + 1) * bgdelta);
							lm.bgNode.frames(i).Visible = true;
						}
					}
				}
			}

			// move layers node
			for (int n = 0; n < lm.nodeCount; n++) {
				for (int i = 4999; i > index; i--) {
					lm.nodes[n].frames(i).Copy(lm.nodes[n].frames(i - 1));
				}
			}
			for (int n = 0; n < lm.nodeCount; n++) {
				LayerNode node = lm.nodes[n];
				Layer aLayer = node.Layer;
				// Only i == index+1 is acted on; this loop does nothing beyond reaching that slot
				// after the shift above.
				for (int i = 4999; i > index; i--) {
					if (i == index + 1) {
						// make visible if needed
						if (allLayers || tweenLayers.Contains(n)
							|| ((node.InGroup != -1) && tweenLayers.Contains(node.InGroup))) {
							// A layer is tweened when allLayers is set, when its own index is
							// listed, or when its group's index (InGroup, -1 for none) is listed.
							// With allLayers true, tweenLayers is never read.
							node.frames(i).Visible = true;

							if (tweenPosition) {
								if (node.Layer.IsVector) {     //  Selection or line
									RectangleF v = selection0[n];
									v.X += (j + 1) * deltaX[n];
									v.Y += (j + 1) * deltaY[n];
									v.Width += (j + 1) * deltaWidth[n];
									v.Height += (j + 1) * deltaHeight[n];
									node.frames(i).vectorData.selection0 = v;
								}
							}

							if (tweenAngle) {
								if (aLayer.IsVector) {          // default : layer.shape
									float a = angle[n] + (j + 1) * deltaAngle[n];
									// Wraps the angle into 0..360: 350 plus 20 gives 370, which
									// becomes 10.
									for (; a < 0; a += 360) { }
									for (; a >= 360; a -= 360) { }
									node.frames(i).vectorData.angle = a;
									node.frames(i).vectorData.Rotate0(node.shapeType);
								}
							}

							if (tweenOpacity) {
								if (aLayer.IsRaster || aLayer.IsVector) {
									// Truncated to int, so fractional steps round toward zero.
									node.frames(i).Opacity = (int)(opacity[n] + (j + 1) * deltaOpacity[n]);
								}
							}
						}
					}
				}
			}
		}

		// tween with previous or next frame
		public void AnimationTween(int frameCount, bool withNextFrame, int duration,
			 bool allLayers, List<int> tweenLayers, bool tweenPosition, bool tweenAngle, bool tweenOpacity) {

			// && binds tighter than ||, so the 5000 cap is checked only when frames exists. The
			// cap matches the node slots 0..4999 that the insert shifts.
			if (!isAnimation || frames != null && frames.Length + frameCount > 5000) {
				return;
			}
			if (!tweenPosition && !tweenAngle && !tweenOpacity) {
				return;
			}

			AnimationStop();
			try {
				// With no frames there is nothing to interpolate, so a single frame is created
				// instead.
				if (frames == null || frames.Length == 0) {
					AnimationCreateFrame();
				} else {
					int frameLength = frames.Length;
					string[] s = new string[frameLength + frameCount];
					int index1; // index of tweening frame
					int index2; // index of tweened frame

					// Picks the pair with wraparound. With 3 frames, index 2 and withNextFrame, or
					// index 0 without it, both give frame 2 tweened toward frame 0, with the new
					// frames inserted after frame 2.
					if (withNextFrame) {
						index1 = animationIndex;
						index2 = index1 + 1 == frameLength ? 0 : index1 + 1;
					} else {
						index2 = animationIndex;
						index1 = index2 - 1 < 0 ? frameLength - 1 : index2 - 1;
					}

					int newFrameNumber = 0;
					// Rebuilds the ID list with frameCount new IDs right after index1. Positions
					// in s after the insert line up with the node slots shifted by the private
					// AnimationTween.
					for (int i = 0; i < frameLength; i++) {
						// copy first frame
						if (i == index1) {
							s[newFrameNumber] = frames[i];
							newFrameNumber++;

							AnimationFrame aframe1 = GetFrame(i);
							AnimationFrame aframe2 = GetFrame(index2);

							// compute deltas
							RectangleF[] selection0 = new RectangleF[lm.nodeCount];
							float[] deltaX = new float[lm.nodeCount];
							float[] deltaY = new float[lm.nodeCount];
							float[] deltaWidth = new float[lm.nodeCount];
							float[] deltaHeight = new float[lm.nodeCount];
							float[] angle = new float[lm.nodeCount];
							float[] deltaAngle = new float[lm.nodeCount];

							// frameCount in-betweens split the gap into frameCount+1 steps.
							// Opacity 0 to 100 with 3 frames gives a step of 25 and the values 25,
							// 50, 75.
							float x = frameCount + 1;

							float bgopacity0, bgopacity;
							bgopacity0 = lm.bgNode.frames(index1).Opacity;
							bgopacity = lm.bgNode.frames(index2).Opacity;

							float bgdelta;
							bgdelta = (bgopacity - bgopacity0) / x;

							float[] opacity0 = new float[lm.nodeCount];
							float[] deltaOpacity = new float[lm.nodeCount];
							for (int n = 0; n < lm.nodeCount; n++) {
								FrameLayer fr1 = lm.nodes[n].frames(index1);
								FrameLayer fr2 = lm.nodes[n].frames(index2);

								if (tweenPosition) {
									// Groups interpolate the movement of their bounds' centre,
									// while other layers interpolate the top-left corner of
									// selection0. Width and height get their own steps in both
									// cases.
									if (lm.GetLayer(n).IsGroup) {
										RectangleF r1 = lm.GroupGetBounds(n, i, false);
										RectangleF r2 = lm.GroupGetBounds(n, index2, false);
										PointF p1 = MyMath.Center(r1);
										PointF p2 = MyMath.Center(r2);
										selection0[n] = r1;
										deltaX[n] = (p2.X - p1.X) / x;
										deltaY[n] = (p2.Y - p1.Y) / x;
										deltaWidth[n] = (r2.Width - r1.Width) / x;
										deltaHeight[n] = (r2.Height - r1.Height) / x;
									} else {
										selection0[n] = fr1.vectorData.selection0;
										RectangleF r2 = fr2.vectorData.selection0;
										deltaX[n] = (r2.X - selection0[n].X) / x;
										deltaY[n] = (r2.Y - selection0[n].Y) / x;
										deltaWidth[n] = (r2.Width - selection0[n].Width) / x;
										deltaHeight[n] = (r2.Height - selection0[n].Height) / x;
									}
								} else {
									selection0[n] = fr1.vectorData.selection0;
									deltaX[n] = 0;
									deltaY[n] = 0;
									deltaWidth[n] = 0;
									deltaHeight[n] = 0;
								}

								if (tweenAngle) {
									angle[n] = fr1.vectorData.angle;
									deltaAngle[n] = fr2.vectorData.angle - angle[n];
									// The angle always turns forward. Equal angles make a full 360
									// turn: 30 to 30 over 3 frames gives 120, 210, 300. A negative
									// difference is taken modulo 360, so 350 to 10 turns by +20.
									if (deltaAngle[n] == 0) {
										deltaAngle[n] = 360;
									} else if (deltaAngle[n] < 0) {
										deltaAngle[n] = 360 + deltaAngle[n];
									}
									deltaAngle[n] = deltaAngle[n] / x;
								} else {
									angle[n] = 0;
									deltaAngle[n] = 0;
								}

								if (tweenOpacity) {
									opacity0[n] = fr1.Opacity;
									deltaOpacity[n] = (fr2.Opacity - opacity0[n]) / x;
								} else {
									opacity0[n] = 0;
									deltaOpacity[n] = 0;
								}
							}

							// generate new frame data
							for (int j = 0; j < frameCount; j++) {
								// Each in-between clones the first frame and takes the given
								// duration. It is added to the table directly because its ID goes
								// into s, not frames.
								AnimationFrame newFrame = aframe1.Clone();
								newFrame.duration = duration;
								animationFrameTable.Add(newFrame);
								s[newFrameNumber] = newFrame.ID;
								AnimationTween(newFrameNumber - 1, j, selection0, deltaX, deltaY, deltaWidth, deltaHeight,
									angle, deltaAngle,
									bgopacity0, bgdelta, opacity0, deltaOpacity,
									allLayers, tweenLayers, tweenPosition, tweenAngle, tweenOpacity);

								newFrameNumber++;
							}
						} else {
							s[newFrameNumber] = frames[i];
							newFrameNumber++;
						}
					}
					frames = s;
				}
				if (tweenPosition | tweenAngle) {
					// Assigning Scale to itself runs its setter again after positions or angles
					// have changed.
					doc.Scale = doc.Scale;
				}
				doc.history.AddFrames(EffectType.AnimationTween);
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		public void AnimationDuplicate() {
			if (!isAnimation || frames != null && frames.Length == 5000) {
				return;
			}
			AnimationStop();
			try {
				if (frames == null || frames.Length == 0) {
					AnimationCreateFrame();
				} else {
					int k = frames.Length;
					string[] s = new string[k + 1];
					int j = 0;
					for (int i = 0; i < k; i++) {
						// copy first frame
						if (i == animationIndex) {
							// The clone takes the current position and the original moves one
							// place right. Shifting node slots up from animationIndex makes slot
							// animationIndex+1 a copy, so both positions carry the same layer
							// data. The increment after the loop keeps the original selected.
							AnimationFrame newFrame = GetFrame(i).Clone();
							animationFrameTable.Add(newFrame);
							s[j] = newFrame.ID;
							j++;

							for (int n = 4999; n > animationIndex; n--) {
								lm.bgNode.frames(n).Copy(lm.bgNode.frames(n - 1));
							}
							for (int n = 0; n < lm.nodeCount; n++) {
								for (int m = 4999; m > animationIndex; m--) {
									lm.nodes[n].frames(m).Copy(lm.nodes[n].frames(m - 1));
								}
							}
						}
						s[j] = frames[i];
						j++;
					}
					frames = s;
					animationIndex++;
				}
				doc.history.AddFrames(EffectType.AnimationDuplicate);
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		public void AnimationDeleteFrame() {
			// At least two frames are needed so that one remains after the delete.
			if (!isAnimation || frames == null || frames.Length < 2) {
				return;
			}
			AnimationStop();
			try {
				int k = frames.Length;
				string[] s = new string[k - 1];
				int j = 0;
				for (int i = 0; i < k; i++) {
					if (i == animationIndex) {
						// Node slots from the deleted position up are shifted down one by copying
						// from the slot above; slot 4999 keeps its old data.
						int m5 = 4999;
						for (int m = animationIndex; m < m5; m++) {
							lm.bgNode.frames(m).Copy(lm.bgNode.frames(m + 1));
						}
						for (int n = 0; n < lm.nodeCount; n++) {
							for (int m = animationIndex; m < m5; m++) {
								lm.nodes[n].frames(m).Copy(lm.nodes[n].frames(m + 1));
							}
						}
					} else {
						s[j] = frames[i];
						j++;
					}
				}
				frames = s;

				// Deleting the last frame moves the selection back one: 3 frames at index 2 leave
				// 2 frames at index 1.
				if (animationIndex == s.Length)
					animationIndex--;

				doc.history.AddFrames(EffectType.AnimationDeleteFrame);
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		public void AnimationLayerFrameProperties(bool allFrames, bool allLayers,
			  int selectedLayer, bool layerVisible, int layerOpacity) {
			if (!isAnimation) {
				return;
			}

			AnimationStop();
			try {
				if (frames == null || frames.Length == 0) {
					AnimationCreateFrame();
				} else {
					for (int i = 0; i < frames.Length; i++) {
						// Applies to the current frame only, unless allFrames is set.
						if (allFrames || animationIndex == i) {
							// selectedLayer -1 stands for the background, the same -1 used by the
							// tween's layer list.
							if (allLayers || selectedLayer == -1) {
								lm.bgNode.frames(i).Opacity = layerOpacity;
								lm.bgNode.frames(i).Visible = layerVisible;
							}
							for (int n = 0; n < lm.nodeCount; n++) {
								if (allLayers || selectedLayer == n) {
									lm.nodes[n].frames(i).Opacity = layerOpacity;
									lm.nodes[n].frames(i).Visible = layerVisible;
								}
							}
						}
					}
				}
				doc.history.AddFrames(EffectType.AnimationLayerFrameProperties);

			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		/// <summary>
		/// Swaps the current frame with the one before it, both the ID and the node slots, and
		/// moves animationIndex along so the same frame stays selected. Passing false for
		/// updatehistory lets AnimationMoveRight record its own entry.
		/// </summary>
		public void AnimationMoveLeft(bool updatehistory) {
			if (!isAnimation || frames == null) {
				return;
			}
			if (frames.Length == 0 || animationIndex == 0) {
				return;
			}
			AnimationStop();
			try {
				string s;
				s = frames[animationIndex];
				frames[animationIndex] = frames[animationIndex - 1];
				frames[animationIndex - 1] = s;

				lm.bgNode.SwapFrames(animationIndex - 1, animationIndex);
				for (int n = 0; n < lm.nodeCount; n++) {
					lm.nodes[n].SwapFrames(animationIndex - 1, animationIndex);
				}
				animationIndex--;

				if (updatehistory) {
					doc.history.AddFrames(EffectType.AnimationMoveLeft);
				}
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		public void AnimationMoveRight() {
			try {
				if (!isAnimation || frames == null || frames.Length == 0 || animationIndex == frames.Length - 1) {
					return;
				}

				// Moving right is done by moving the next frame left. At index 1, the first
				// increment selects 2, MoveLeft swaps 1 and 2 and leaves 1, and the second
				// increment selects 2, where the original frame now is.
				animationIndex++;
				AnimationMoveLeft(false);
				animationIndex++;

				doc.history.AddFrames(EffectType.AnimationMoveRight);
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		public void AnimationReverse() {
			if (!isAnimation || frames == null || frames.Length < 2) {
				return;
			}
			AnimationStop();
			try {
				// Swaps pairs from both ends; with an odd count the middle frame stays put.
				// animationIndex is unchanged, so it now points at whichever frame lands in that
				// position.
				int k = frames.Length / 2;
				for (int i = 0; i < k; i++) {
					int j = frames.Length - 1 - i;
					string s = frames[i];
					frames[i] = frames[j];
					frames[j] = s;

					lm.bgNode.SwapFrames(j, i);
					for (int n = 0; n < lm.nodeCount; n++) {
						lm.nodes[n].SwapFrames(j, i);
					}
				}
				doc.history.AddFrames(EffectType.AnimationReverse);
			} catch (Exception ex) {
				MyMsgBox.ErrorBoxDev(ex);
			}
		}

		public int FrameWidth(int i) {
			return FrameSize(i, true);
		}

		public int FrameHeight(int i) {
			return FrameSize(i, false);
		}

		/// <summary>
		/// Every frame has the document's size. Index i is not used; only whether frames exists
		/// matters.
		/// </summary>
		int FrameSize(int i, bool width) {
			if (frames == null) {
				return 0;
			}
			return width ? doc.Width : doc.Height;
		}



		public void DrawFrame(Graphics g, Rectangle rect, Rectangle virtualRect, Point virtualLocation, float aScale, int index) {
			// Points animationIndex at the requested frame for the draw, then restores it. The
			// index is set directly, so it is not wrapped.
			int animationIndex0 = animationIndex;
			animationIndex = index;
			doc.DrawLayers(g, rect, rect, virtualRect, virtualLocation, aScale, false, false, true, true, false, true, false);
			animationIndex = animationIndex0;
		}

		public void AnimationStop() {
			doc.AnimationStop();
		}




	}
}
