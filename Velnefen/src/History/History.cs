/*
 * Keeps an undo/redo list of snapshots of the document being edited. Each Action clones one part
 * of the state: the whole document, the layer manager, one layer node, a floating-layer node, or
 * the layer and frame managers. The Add* methods cut off any redo tail, append one Action and then
 * call Add, which sets the current index and updates the history-brush flags. UndoRedo and SetData
 * restore a snapshot into the live document. For partial snapshots, the state is rebuilt from the
 * nearest earlier snapshot that holds a manager, plus the single-node snapshots that follow it.
 * After an Add that is not for a floating layer, the oldest actions after the first are merged
 * forward and dropped while the layer table's pixel total is over a limit, and layers and frames
 * that nothing references are then disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using RenleZa;

namespace History
{
    /// <summary>
    /// One snapshot, whose Scope decides which fields are filled: Document fills doc, Layers fills
    /// lm, Layer fills node and nodeIndex, FloatingLayer fills node, and Frames fills lm and fm.
    /// The fields are public because History reads them directly and RemoveAction moves lm and fm
    /// from one action into the next.
    /// </summary>
    public class Action : IDisposable
    {
        /// <summary>
        /// Passed together with 128 to MyImage.CreateThumbnail for every thumbnail made in this
        /// class.
        /// </summary>
        public const int MAX_SIZE = 64;
        /// <summary>
        /// Each constructor sets this itself. RemoveAction can overwrite it through Scope when it
        /// merges a dropped action's managers into the following action.
        /// </summary>
        ActionScope scope = ActionScope.Document;

        public EffectType effectType;
        public Velnefen.Document doc;
        public Velnefen.LayerManager lm;
        public Velnefen.LayerNode node;
        public Velnefen.FrameManager fm;
        /// <summary>
        /// Node position for a Layer snapshot. In SetData and RemoveAction, -1 addresses lm.bgNode
        /// instead of an entry in lm.nodes; actions of other scopes keep -1.
        /// </summary>
        public int nodeIndex = -1;
        /// <summary>
        /// Set by History.Add when the action is recorded. GetHisImg skips actions flagged for the
        /// same node when it looks for a source image.
        /// </summary>
        public bool isHistorybrush;
        /// <summary>
        /// Only Document and Layer scopes can get one, and it stays null when the image is larger
        /// than 1024 x 768 pixels.
        /// </summary>
        public Bitmap thumbImg;

        /// <summary>
        /// Action()
        /// document 전체를 복사해 Document 범위로 저장한다.
        /// </summary>
        public Action(EffectType effectType, Velnefen.Document document)
        {
            this.scope = ActionScope.Document;

            this.effectType = effectType;

            if (document != null)
            {
                // The snapshot keeps the result of document.Clone(false), not the live document,
                // so later edits go to a different object; a null document leaves doc null.
                doc = document.Clone(false);
            }

            CreateThumbnail();
        }

        /// <summary>
        /// Action()
        /// this.lm에만
        /// </summary>
        public Action(EffectType effectType, Velnefen.LayerManager layerManager)
        {
            this.scope = ActionScope.Layers;

            this.effectType = effectType;

            if (layerManager != null)
            {
                // The clone is bound to the source manager's own doc.
                lm = layerManager.Clone(layerManager.doc, false);
            }

            CreateThumbnail();
        }

        /// <summary>
        /// Action()
        /// node만
        /// </summary>
        public Action(EffectType effectType, Velnefen.LayerManager layerManager, int nodeIndex, bool createThumbnail)
        {
            this.scope = ActionScope.Layer;

            this.effectType = effectType;

            this.nodeIndex = nodeIndex;

            if (layerManager != null)
            {
                // A null layerManager leaves node null; GetRasterImg and SetData then treat this
                // action as holding no node.
                node = layerManager.GetNode(nodeIndex).Clone();
            }

            // History.AddLayer passes its createThumbnail argument straight through to here.
            if (createThumbnail)
            {
                CreateThumbnail();
            }
        }

        /// <summary>
        /// Action()
        /// 처음과 마지막을 제외한 중간 layerNode가 Floating Layer이면 이 생성자 호출해 Floating Layer로 따로 구분한다.
        /// </summary>
        public Action(EffectType effectType, Velnefen.LayerNode layerNode)
        {
            this.scope = ActionScope.FloatingLayer;

            this.effectType = effectType;

            if (layerNode != null)
            {
                // No thumbnail is built for floating snapshots; CreateThumbnail would return at
                // once for this scope anyway.
                node = layerNode.Clone();
            }
        }

        /// <summary>
        /// Action()
        /// this.lm과 this.fm에만
        /// </summary>
        public Action(EffectType effectType, Velnefen.LayerManager layerManager, Velnefen.FrameManager frameManager)
        {
            this.scope = ActionScope.Frames;

            this.effectType = effectType;

            if (layerManager != null)
            {
                lm = layerManager.Clone(layerManager.doc, false);
            }

            if (frameManager != null)
            {
                // This constructor never calls CreateThumbnail, so Frames actions always have a
                // null thumbImg.
                fm = frameManager.Clone(frameManager.doc, false);
            }
        }

        public ActionScope Scope
        {
            get { return scope; }
            // Written by RemoveAction when an action takes over the lm or fm of the action before
            // it.
            set { scope = value; }
        }

        /// <summary>
        /// Returns the snapshot's own raster for layer index, not a copy; GetHisImg clones the
        /// result before handing it out. FloatingLayer never yields an image. A Layer snapshot
        /// yields one only for its own nodeIndex. Other scopes, and a Layer action whose node is
        /// null, look the layer up in doc.lm or else in lm.
        /// </summary>
        public Bitmap GetRasterImg(int index)
        {
            try
            {
                if (scope == ActionScope.FloatingLayer)
                {
                    return null;
                }
                else if (scope == ActionScope.Layer)
                {
                    if (node != null)
                    {
                        if (nodeIndex == index)
                        {
                            return node.Layer.rasterImg;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }

                Velnefen.LayerManager tempLM = null;

                // doc takes precedence over lm, so a Frames action answers from its lm and a
                // marker action with no doc or lm returns null.
                if (doc != null)
                {
                    tempLM = doc.lm;
                }
                else if (lm != null)
                {
                    tempLM = lm;
                }

                if (tempLM == null)
                {
                    return null;
                }

                Velnefen.Layer layer = tempLM.GetLayer(index);

                if (layer == null)
                {
                    return null;
                }

                return layer.rasterImg;
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            return null;
        }

        public void CreateThumbnail()
        {
            // Layers and FloatingLayer return here. Frames matches neither branch below, so only
            // Document and Layer scopes ever get a thumbnail.
            if (scope == ActionScope.Layers || scope == ActionScope.FloatingLayer)
            {
                return;
            }

            try
            {
                if (scope == ActionScope.Document)
                {
                    if (doc != null && doc.lm != null)
                    {
                        // 1024 * 768 is 786,432 pixels: a 1920 x 1080 document (2,073,600) gets no
                        // thumbnail, while one of exactly 1024 x 768 still does.
                        if ((doc.Width * doc.Height) > (1024 * 768))
                        {
                            return;
                        }

                        // The flattened bitmap is disposed right after the thumbnail is taken from
                        // it. When GetFlatImage gives null, the background layer's raster is used
                        // instead and left alone.
                        Bitmap bmp = doc.lm.GetFlatImage();

                        if (bmp == null)
                        {
                            thumbImg = MyImage.CreateThumbnail(doc.lm.bgLayer.rasterImg, 128, MAX_SIZE);
                        }
                        else
                        {
                            thumbImg = MyImage.CreateThumbnail(bmp, 128, MAX_SIZE);

                            Utility.DisposeImage(ref bmp);
                        }
                    }
                }
                else if (scope == ActionScope.Layer)
                {
                    if (node != null)
                    {
                        Velnefen.Layer layer = node.Layer;

                        if (layer.IsRaster)
                        {
                            // Same 786,432-pixel limit as for documents, measured on the layer's
                            // own raster.
                            if ((layer.rasterImg.Width * layer.rasterImg.Height) > (1024 * 768))
                            {
                                return;
                            }

                            thumbImg = MyImage.CreateThumbnail(layer.rasterImg, 128, MAX_SIZE);
                        }
                        else
                        {
                            // A non-raster layer gets a blank thumbnail sized from selection0,
                            // which Util.DrawThumbnail then paints through a Graphics that is
                            // disposed afterwards.
                            thumbImg = MyImage.CreateThumbnail((int)node.selection0.Width, (int)node.selection0.Height, 128, MAX_SIZE, 180, 180);

                            Graphics g = Graphics.FromImage(thumbImg);
                            Util.DrawThumbnail(g, this.lm, new RenleZa.LayerBackGround(4), nodeIndex, new Rectangle(0, 0, thumbImg.Width, thumbImg.Height), false);
                            g.Dispose();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Releases doc, lm, node and the thumbnail, setting each to null, so a second call finds
        /// nothing more to release.
        /// </summary>
        public void Dispose()
        {
            if (doc != null)
            {
                doc.Dispose(false);
                doc = null;
            }

            if (lm != null)
            {
                lm.Dispose(false);
                lm = null;
            }

            if (node != null)
            {
                node.Dispose();
                node = null;
            }

            Utility.DisposeImage(ref thumbImg);
        }
    }

    /// <summary>
    /// actions[0] is the base snapshot that trimming never removes. index points at the action
    /// matching the live document and is -1 while the list is empty.
    /// </summary>
    public class History : IDisposable
    {
        /// <summary>
        /// DisposeAction, RemoveAction and DisposeResources do nothing once the list has this many
        /// actions or fewer, and CacheHistory needs at least this many.
        /// </summary>
        const int MINIMUM_ACTIONS = 3;

        /// <summary>
        /// Yes marks the new action as a history-brush step. NoAndRemove also clears the flag on
        /// older actions: on all of them, or only on those of the same nodeIndex. NoAndNoRemove
        /// leaves older flags alone.
        /// </summary>
        enum IsHistoryBrush { Yes, NoAndRemove, NoAndNoRemove };

        List<Action> actions = new List<Action>();
        /// <summary>
        /// Read only by MaxPixels.
        /// </summary>
        System.Diagnostics.PerformanceCounter pc;
        /// <summary>
        /// The live document that undo and redo write into. Its lm.layerTable and
        /// fm.animationFrameTable are the pools that DisposeLayers and DisposeFrames prune.
        /// </summary>
        Velnefen.Document doc;

        /// <summary>
        /// Set to the last position by Add and Reload, and moved by UndoRedo.
        /// </summary>
        public int index = -1;
        /// <summary>
        /// DisposeResources sets this to true after each trimming pass. CacheHistory sets it to
        /// false and back to true only when it caches a layer or fails with an exception.
        /// </summary>
        public bool canCache = true;

        public History(Velnefen.Document doc, System.Diagnostics.PerformanceCounter pc)
        {
            this.doc = doc;
            this.pc = pc;
        }

        /// <summary>
        /// History 메뉴가 비활성화되었으면 true, 활성화되었으면 false
        /// </summary>
        public bool Disabled
        {
            get
            {
                // Reading this property has a side effect: doc.IsDirty becomes true exactly when
                // the list holds any action. An empty list is never reported as disabled, so the
                // first Add can always record the base snapshot; after that, the global
                // disableUndoRedo flag decides. Any exception gives false.
                try
                {
                    if (actions.Count == 0)
                    {
                        doc.IsDirty = false;
                    }
                    else
                    {
                        doc.IsDirty = true;
                    }

                    if (actions.Count == 0)
                    {
                        return false;
                    }
                    else if (Velnefen.ToolTipForm.staticVariables.disableUndoRedo)
                    {
                        return true;
                    }
                }
                catch
                { }

                return false;
            }
        }

        /// <summary>
        /// AddDocument()
        /// Document(Document, Layers, Layer, Frames)를 추가해 History(Undo/Redo)에 등록한다.
        /// </summary>
        public void AddDocument(EffectType effectType)
        {
            if (Disabled)
            {
                return;
            }

            // Every Add* method runs the same order: drop the redo tail, append the new snapshot,
            // then let Add set index and flags, trim memory and refresh the form.
            try
            {
                RemoveRange(false);
                actions.Add(new Action(effectType, doc));
                // -2 names no particular node, so NoAndRemove clears every history-brush flag in
                // the list.
                Add(IsHistoryBrush.NoAndRemove, -2, false);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// AddLayers()
        /// Document(Document, Layers, Layer, Frames)를 추가해 History(Undo/Redo)에 등록한다.
        /// </summary>
        public void AddLayers(EffectType effectType)
        {
            if (Disabled)
            {
                return;
            }

            try
            {
                RemoveRange(false);
                // Snapshot of the current layer manager only; the document and frames are not
                // cloned.
                actions.Add(new Action(effectType, doc.lm));
                Add(IsHistoryBrush.NoAndRemove, -2, false);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// AddLayer()
        /// createThumbnail이 true일 때 createThumbnail()이 호출된다.
        /// </summary>
        public void AddLayer(EffectType effectType, int nodeIndex, bool createThumbnail)
        {
            // Same as the overload below with isHistoryBrush false.
            AddLayer(effectType, false, nodeIndex, createThumbnail);
        }

        /// <summary>
        /// AddLayer()
        /// createThumbnail이 true일 때 createThumbnail()이 호출된다.
        /// </summary>
        public void AddLayer(EffectType effectType, bool isHistoryBrush, int nodeIndex, bool createThumbnail)
        {
            if (Disabled)
            {
                return;
            }

            try
            {
                RemoveRange(false);
                actions.Add(new Action(effectType, doc.lm, nodeIndex, createThumbnail));
                // An explicit history-brush step is Yes. Otherwise a raster current layer gives
                // NoAndRemove, clearing brush flags for this nodeIndex, and any other layer type
                // gives NoAndNoRemove. The raster test reads doc.lm.CurLayer, not the node at
                // nodeIndex.
                Add(isHistoryBrush ? IsHistoryBrush.Yes : doc.lm.CurLayer.IsRaster ? IsHistoryBrush.NoAndRemove : IsHistoryBrush.NoAndNoRemove, nodeIndex, false);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// AddFloating()
        /// Floating은 아래레이어는 넘어가기때문에 IsHistoryBrush(nodeIndex) 설정하지 않는다.
        /// </summary>
        public void AddFloating(EffectType effectType)
        {
            if (Disabled)
            {
                return;
            }

            try
            {
                // Passing true keeps earlier floating-layer actions and removes only the redo
                // tail; Add with true also skips the pixel-limit loop in DisposeResources.
                RemoveRange(true);
                actions.Add(new Action(effectType, doc.lm.node));
                Add(IsHistoryBrush.NoAndNoRemove, -2, true);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// AddFrames()
        /// Document(Document, Layers, Layer, Frames)를 추가해 History(Undo/Redo)에 등록한다.
        /// </summary>
        public void AddFrames(EffectType effectType)
        {
            if (Disabled)
            {
                return;
            }

            try
            {
                RemoveRange(false);
                // Frames snapshots clone both the layer manager and the frame manager.
                actions.Add(new Action(effectType, doc.lm, doc.fm));
                Add(IsHistoryBrush.NoAndNoRemove, -2, false);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        private void RemoveRange(bool isFloatingLayer)
        {
            try
            {
                // Unless the new action is itself a floating layer, every FloatingLayer action
                // anywhere in the list is disposed before the redo tail is cut.
                if (!isFloatingLayer)
                {
                    /// 플로팅레이어는 보존한다.
                    RemoveFloatingLayers(false);
                }

                /// 중간에 Add되면 뒤에는 Reload한다.
                for (int i = index + 1; i < actions.Count; i++)
                {
                    // Example: with 5 actions and index 2 after an undo, actions 3 and 4 are
                    // disposed and nulled here. RemoveNullActions then leaves 3 actions, so the
                    // new one lands at position 3.
                    actions[i].Dispose();
                    actions[i] = null;
                }
                RemoveNullActions();
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// Add()
        /// AddDocument/AddLayers/AddLayer/AddFrames에서 공통적으로 이 함수를 호출해 History에 추가한다.
        /// </summary>
        void Add(IsHistoryBrush isHistoryBrush, int nodeIndex, bool isFloatingLayer)
        {
            try
            {
                // The action that was just appended is the last one, so it becomes current.
                index = actions.Count - 1;

                if (isHistoryBrush == IsHistoryBrush.Yes)
                {
                    actions[index].isHistorybrush = true;
                }
                else
                {
                    actions[index].isHistorybrush = false;
                }

                // Example: NoAndRemove with nodeIndex 2 clears brush flags only on actions for
                // node 2. Brush flags on other nodes survive, so GetHisImg still skips those
                // actions.
                if (isHistoryBrush == IsHistoryBrush.NoAndRemove)
                {
                    if (nodeIndex == -2)
                    {
                        for (int i = 0; i < actions.Count; i++)
                        {
                            actions[i].isHistorybrush = false;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < actions.Count; i++)
                        {
                            if (actions[i].isHistorybrush && actions[i].nodeIndex == nodeIndex)
                            {
                                actions[i].isHistorybrush = false;
                            }
                        }
                    }
                }

                // Trimming can remove actions near the front, which shifts positions, so index is
                // set again below.
                DisposeResources(isFloatingLayer);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            // Runs in its own try so the history form is still refreshed when trimming throws.
            try
            {
                index = actions.Count - 1;
                doc.form.UpdateHistory(true);
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// RemoveFloatingLayers()
        /// </summary>
        public void RemoveFloatingLayers(bool update)
        {
            try
            {
                // Disposes every FloatingLayer action wherever it sits, then compacts the list.
                // When something was removed and update is true, index jumps to the last action
                // and the form is refreshed; with update false, index is left to the caller.
                bool removed = false;
                for (int i = 0; i < actions.Count; i++)
                {
                    if (actions[i].Scope == ActionScope.FloatingLayer)
                    {
                        actions[i].Dispose();
                        actions[i] = null;
                        removed = true;
                    }
                }

                RemoveNullActions();

                if (removed && update)
                {
                    index = actions.Count - 1;
                    doc.form.UpdateHistory(true);
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        private void RemoveNullActions()
        {
            try
            {
                // Each pass removes only the first null it finds and then starts over, until a
                // full pass finds none. For example, [A, null, null, B] takes three passes to
                // become [A, B], and an empty list ends after one pass.
                bool removed = true;

                while (removed)
                {
                    removed = false;

                    for (int i = 0; i < actions.Count; i++)
                    {
                        if (actions[i] == null)
                        {
                            actions.RemoveAt(i);
                            removed = true;

                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// DisposeAction()
        /// 메모리 할당 때문에 에러가 날 경우 가장 오래된 작업 목록(1번째)를 성능 해제한다.
        /// </summary>
        public bool DisposeAction(bool collect)
        {
            // Drops old snapshots under memory pressure while keeping actions[0]. With more than 3
            // actions, it first removes reload markers (Document scope with doc null) sitting at
            // position 1, then one more action. GC.Collect runs only when collect is true and
            // something was removed.
            if (actions.Count <= MINIMUM_ACTIONS)
            {
                return false;
            }

            bool removed = false;
            // A marker stands for actions[0] and holds no state of its own, so RemoveAction drops
            // it without merging anything forward.
            while (actions.Count > MINIMUM_ACTIONS && (actions[1].Scope == ActionScope.Document && actions[1].doc == null))
            {
                removed = RemoveAction();
            }

            // Example: [Doc, Marker, Marker, L1, L2] loses both markers in the loop and becomes
            // [Doc, L1, L2]. This call then finds only 3 actions and removes nothing, but removed
            // stays true.
            if (removed)
            {
                RemoveAction();
            }
            else
            {
                removed = RemoveAction();
            }

            if (removed && collect)
            {
                GC.Collect();
            }

            return removed;
        }

        private bool RemoveAction()
        {
            // SetData rebuilds partial snapshots from the nearest earlier lm or fm. Before
            // actions[1] goes, any lm or fm it holds is therefore cloned into actions[2] when
            // actions[2] lacks one, and actions[2] takes over actions[1]'s scope.
            if (actions.Count <= MINIMUM_ACTIONS)
            {
                return false;
            }

            if (actions[1].Scope != ActionScope.Document || actions[1].doc != null)
            {
                /// Document가 아님.

                if (actions[2].fm == null && actions[1].fm != null)
                {
                    actions[2].fm = actions[1].fm.Clone(doc, false);
                    actions[2].Scope = actions[1].Scope;
                }

                if (actions[2].lm == null && actions[1].lm != null)
                {
                    actions[2].lm = actions[1].lm.Clone(doc, false);
                    actions[2].Scope = actions[1].Scope;
                }

                // A Layer snapshot that has just gained an lm writes its own node into it (-1
                // meaning bgNode). Example: [Doc, Layers(lm A), Layer(node n at 3)] leaves
                // actions[2] with a clone of A whose nodes[3] is a clone of n, and with Layers
                // scope.
                if (actions[2].lm != null && actions[2].node != null)
                {
                    int nodeIndex = actions[2].nodeIndex;

                    if (nodeIndex == -1)
                    {
                        actions[2].lm.bgNode = actions[2].node.Clone();
                    }
                    else
                    {
                        actions[2].lm.nodes[nodeIndex] = actions[2].node.Clone();
                    }
                }
            }

            if (actions[1] != null)
            {
                actions[1].Dispose();
                actions[1] = null;
            }

            actions.RemoveAt(1);

            // Once actions[1] is gone, layers and frames that only it referenced become free and
            // are disposed here.
            DisposeLayers();
            DisposeFrames();

            return true;
        }

        private bool DisposeLayer(string LayerID)
        {
            // Returns true only when nothing uses LayerID: not the live doc.lm, and not any
            // action's node, lm or doc.lm. The search stops at the first use it finds.
            bool dispose = true;

            if (doc.lm != null)
            {
                if (doc.lm.Contains(LayerID))
                {
                    /// doc.lm(Current State)이 사용중인 레이어는 해제하지 않는다.

                    dispose = false;
                }
            }

            if (dispose)
            {
                for (int i = 0; i < actions.Count; i++)
                {
                    Action action = actions[i];

                    if (action.node != null && action.node.LayerID == LayerID)
                    {
                        /// Document에 연결된 레이어는 해제하지 않는다.

                        dispose = false;
                    }
                    else if (action.lm != null && action.lm.Contains(LayerID))
                    {
                        /// Document에 연결된 레이어는 해제하지 않는다.

                        dispose = false;
                    }
                    else if (action.doc != null && action.doc.lm.Contains(LayerID))
                    {
                        /// Document에 연결된 레이어는 해제하지 않는다.

                        dispose = false;
                    }

                    if (!dispose)
                    {
                        break;
                    }
                }
            }

            return dispose;
        }

        private bool CacheLayer(string LayerID)
        {
            // Same test as DisposeLayer, except that only actions 0, Count-2 and Count-1 are
            // checked; with 5 actions, positions 0, 3 and 4. A layer used only by actions in
            // between therefore counts as cacheable.
            bool dispose = true;

            if (doc.lm != null)
            {
                if (doc.lm.Contains(LayerID))
                {
                    /// doc.lm(Current State)이 사용중인 레이어는 해제하지 않는다.

                    dispose = false;
                }
            }

            if (dispose)
            {
                for (int i = 0; i < actions.Count; i++)
                {
                    if (i == 0 || i == (actions.Count - 2) || i == (actions.Count - 1))
                    {
                        Action action = actions[i];

                        if (action.node != null && action.node.LayerID == LayerID)
                        {
                            /// Document에 연결된 레이어는 해제하지 않는다.

                            dispose = false;
                        }
                        else if (action.lm != null && action.lm.Contains(LayerID))
                        {
                            /// Document에 연결된 레이어는 해제하지 않는다.

                            dispose = false;
                        }
                        else if (action.doc != null && action.doc.lm.Contains(LayerID))
                        {
                            /// Document에 연결된 레이어는 해제하지 않는다.

                            dispose = false;
                        }

                        if (!dispose)
                        {
                            break;
                        }
                    }
                }
            }

            return dispose;
        }

        /// <summary>
        /// DisposeLayers()
        /// doc.lm(Current State)이나 어떤 작업에서도 사용중인 레이어가 아니면 사용하지 않는 레이어로 보고 이미지를 해제한다.
        /// </summary>
        private void DisposeLayers()
        {
            // Works on the live layerTable list itself, which can hold layers that doc.lm does not
            // contain, as the Contains checks in DisposeLayer show. Unused layers are disposed and
            // nulled first, then the list is compacted with the same restart scan as
            // RemoveNullActions.
            List<Velnefen.Layer> layers = doc.lm.layerTable;

            for (int i = 0; i < layers.Count; i++)
            {
                if (DisposeLayer(layers[i].ID))
                {
                    layers[i].Dispose();
                    layers[i] = null;
                }
            }

            bool removeAll = true;
            while (removeAll)
            {
                removeAll = false;
                for (int i = 0; i < layers.Count; i++)
                {
                    if (layers[i] == null)
                    {
                        layers.RemoveAt(i);
                        removeAll = true;
                        break;
                    }
                }
            }
        }

        private void DisposeFrames()
        {
            // A frame is kept when the live fm, any action's fm or any action's doc.fm contains
            // its ID; otherwise it is disposed and removed from doc.fm.animationFrameTable.
            List<Velnefen.AnimationFrame> frames = doc.fm.animationFrameTable;

            for (int i = 0; i < frames.Count; i++)
            {
                bool dispose = true;

                if (doc.fm != null)
                {
                    if (doc.fm.Contains(frames[i].ID))
                    {
                        dispose = false;
                    }
                }

                if (dispose)
                {
                    for (int j = 0; j < actions.Count; j++)
                    {
                        Action action = actions[j];

                        if (action.fm != null && action.fm.Contains(frames[i].ID))
                        {
                            dispose = false;
                        }
                        else if (action.doc != null && action.doc.fm.Contains(frames[i].ID))
                        {
                            dispose = false;
                        }

                        if (!dispose)
                        {
                            break;
                        }
                    }
                }

                if (dispose)
                {
                    frames[i].Dispose();
                    frames[i] = null;
                }
            }

            bool removeAll = true;
            while (removeAll)
            {
                removeAll = false;
                for (int i = 0; i < frames.Count; i++)
                {
                    if (frames[i] == null)
                    {
                        frames.RemoveAt(i);
                        removeAll = true;
                        break;
                    }
                }
            }
        }

        private int PixelCountLayer(Velnefen.Layer layer)
        {
            if (layer == null)
            {
                return 0;
            }

            int pixelCount = 0;

            // Raster layers count width x height of HistoryGetRasterImg. Other types count their
            // floatingImg, or a fixed 102400 when it has none. An exception returns what was
            // counted before it.
            try
            {
                if (layer.Type == LayerType.Raster)
                {
                    Bitmap img = layer.HistoryGetRasterImg();
                    if (img != null)
                    {
                        pixelCount += (img.Width * img.Height);
                    }
                }
                else
                {
                    /// 다른 레이어는 대략 계산
                    if (layer.floatingImg != null)
                    {
                        Bitmap bmp = layer.floatingImg;
                        if (bmp != null)
                        {
                            pixelCount += (bmp.Width * bmp.Height);
                        }
                    }
                    else
                    {
                        pixelCount += 102400;
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            return pixelCount;
        }

        private int GetPixelCount()
        {
            int pixelCount = 0;

            // Sums over the whole layerTable, including layers held only by history snapshots. For
            // example, two 2000 x 2000 raster layers give 8,000,000, which DisposeResources
            // compares with MaxPixels.
            Velnefen.LayerManager lm = doc.lm;

            if (lm == null)
            {
                return pixelCount;
            }

            for (int i = 0; i < lm.layerTable.Count; i++)
            {
                if (lm.layerTable[i] != null)
                {
                    pixelCount += PixelCountLayer(lm.layerTable[i]);
                }
            }

            return pixelCount;
        }

        /// <summary>
        /// Dispose()
        /// History가 이미지 메모리를 다 사용해서 History 폼을 닫을 때 호출되어 모든 이미지를 null로 설정한다.
        /// </summary>
        public void Dispose()
        {
            // Afterwards actions is null, so any later member that touches the list throws.
            for (int i = 0; i < actions.Count; i++)
            {
                actions[i].Dispose();
            }

            actions.Clear();
            actions = null;
        }

        public Bitmap GetThumbImg(int i)
        {
            try
            {
                if (i >= 0 && i < actions.Count)
                {
                    return actions[i].thumbImg;
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            return null;
        }

        public string GetName(int i)
        {
            try
            {
                if (i >= 0 && i < actions.Count)
                {
                    Action action = actions[i];

                    // Language 0 is used when the document has no form. Layer snapshots append
                    // their node's Name in parentheses.
                    string s = LP.Name(doc.form == null ? 0 : Velnefen.ToolTipForm.staticVariables.language, action.effectType);

                    if (action.Scope == ActionScope.Layer)
                    {
                        if (action.node != null)
                        {
                            s += " (" + action.node.Name + ")";
                        }
                    }

                    return s;
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            // Returned for an out-of-range i or after an exception.
            return LP.Text(Velnefen.ToolTipForm.staticVariables.language, LanguageItem.KohtMeunhCr);
        }

        public ActionScope GetScope(int i)
        {
            if (i >= 0 && i < actions.Count)
            {
                return actions[i].Scope;
            }

            // Error marks an out-of-range position.
            return ActionScope.Error;
        }

        public Action Action0
        {
            get
            {
                if (actions.Count > 0)
                {
                    if (actions[0] != null)
                    {
                        return actions[0];
                    }
                }

                return null;
            }
        }

        public int Count
        {
            get
            {
                return actions.Count;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        public ActionScope Scope
        {
            get
            {
                if (index >= 0 && index < actions.Count)
                {
                    if (actions[index] != null)
                    {
                        return actions[index].Scope;
                    }
                }

                // Document is also returned while index is -1, before the first Add.
                return ActionScope.Document;
            }
        }

        public bool CanUndo
        {
            get
            {
                // Position 0 is the base snapshot, so there is nothing before it to undo.
                if (index > 0)
                {
                    return true;
                }

                return false;
            }
        }

        public bool CanRedo
        {
            get
            {
                // With 4 actions, index 3 gives false and index 1 gives true.
                if (index < (actions.Count - 1))
                {
                    return true;
                }

                return false;
            }
        }

        public ActionScope Reload()
        {
            try
            {
                // Returns the document to its base state as a new step instead of moving back to
                // position 0. The redo tail and floating actions are dropped, and a marker action
                // becomes current. Add is not called, so no trimming or form refresh happens here.
                // An empty list returns Error.
                if (actions.Count > 0)
                {
                    RemoveRange(false);
                    // The cast selects the Document constructor, since a bare null would be
                    // ambiguous among the two-argument constructors. With a null document, no
                    // clone and no thumbnail are made.
                    actions.Add(new Action(EffectType.Effect_CurrentHistory, (Velnefen.Document)null));
                    index = actions.Count - 1;

                    if (actions[0].thumbImg != null)
                    {
                        // The marker shows the base snapshot's thumbnail through a clone it owns,
                        // so disposing the marker leaves actions[0] intact.
                        actions[actions.Count - 1].thumbImg = (Bitmap)actions[0].thumbImg.Clone();
                    }

                    if (actions[0].doc != null)
                    {
                        doc.SetData(actions[0].doc, false);
                    }

                    doc.IsDirty = false;

                    return ActionScope.Document;
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            return ActionScope.Error;
        }

        public ActionScope UndoRedo(int newIndex)
        {
            // Out-of-range or unchanged targets return Error without changing any state.
            if (newIndex < 0 || newIndex >= actions.Count || newIndex == index)
            {
                return ActionScope.Error;
            }

            try
            {
                int oldIndex = index;
                ActionScope oldScope = actions[index].Scope;

                // index moves before anything is restored; an exception after this point leaves it
                // at the new value and returns Error.
                index = newIndex;
                Action action = actions[index];

                if (action.Scope == ActionScope.Document || action.Scope == ActionScope.Layers || action.Scope == ActionScope.Frames)
                {
                    SetData();
                    return action.Scope;
                }
                else if (action.Scope == ActionScope.Layer)
                {
                    SetData();

                    // The return value tells the caller how much to refresh. Layer comes back only
                    // for a single step between two Layer snapshots, where one node's snapshot
                    // separates the two states; any other move to a Layer snapshot reports Layers.
                    if (oldScope == ActionScope.Layer)
                    {
                        if (index == (oldIndex - 1) || index == (oldIndex + 1))
                        {
                            return ActionScope.Layer;
                        }
                    }

                    return ActionScope.Layers;
                }
                else if (action.Scope == ActionScope.FloatingLayer)
                {
                    // Floating snapshots are not rebuilt through SetData; the stored node is
                    // handed to doc.lm.FloatingLayerFromHistory.
                    doc.lm.FloatingLayerFromHistory(action.node);

                    return action.Scope;
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            return ActionScope.Error;
        }

        /// <summary>
        /// SetData()
        /// Document의 경우 index번째의 doc을 현재 doc으로 설정한다.
        /// 그 외의 경우 index번째부터 거슬러 올라가 가장 가까운 fm, lm을 복사한 뒤, 그 다음부터 index번째까지의 Layer node를 nodeIndex번째에 복사해온다.
        /// </summary>
        private void SetData()
        {
            try
            {
                // Writes the snapshot at index into doc. A marker restores actions[0].doc and
                // clears IsDirty.
                Action action = actions[index];

                /// 0은 처음이면서 끝
                if (action.Scope == ActionScope.Document && action.doc == null)
                {
                    if (actions[0].doc != null)
                    {
                        doc.SetData(actions[0].doc, false);
                    }

                    doc.IsDirty = false;
                    return;
                }
                else
                {
                    // The document counts as unchanged only at the base snapshot.
                    if (index == 0)
                    {
                        doc.IsDirty = false;
                    }
                    else
                    {
                        doc.IsDirty = true;
                    }
                }

                /// 같은 개체가 아니고, a.doc가 Document에서 Clone한 복사체이다.
                if (action.doc != null)
                {
                    // A full snapshot is restored in one call.
                    doc.SetData(action.doc, false);
                }
                else
                {
                    // Example: [0 Doc, 1 Layers, 2 Layer@1, 3 Layer@4, 4 Layer@1] with index 4.
                    // The fm comes from actions[0].doc, because Layers and Layer snapshots have no
                    // fm, and the lm comes from action 1. Actions 2, 3 and 4 are then replayed, so
                    // node 1 ends with action 4's copy.
                    int nearLMActionIndex = -1;

                    // The search stops at the first action holding an fm or at any Document
                    // action; a marker found there stands for actions[0].
                    for (int i = index; i >= 0; i--)
                    {
                        action = actions[i];

                        if (action.fm != null)
                        {
                            doc.fm = action.fm.Clone(doc, false);

                            break;
                        }
                        else if (action.Scope == ActionScope.Document)
                        {
                            if (action.doc == null)
                            {
                                doc.fm = actions[0].doc.fm.Clone(doc, false);
                            }
                            else
                            {
                                doc.fm = action.doc.fm.Clone(doc, false);
                            }

                            break;
                        }
                    }

                    for (int i = index; i >= 0; i--)
                    {
                        action = actions[i];

                        // Records where the lm came from, so the replay below starts just after
                        // it.
                        nearLMActionIndex = i;

                        if (action.lm != null)
                        {
                            doc.lm = action.lm.Clone(doc, false);

                            break;
                        }
                        else if (action.Scope == ActionScope.Document)
                        {
                            if (action.doc == null)
                            {
                                doc.lm = actions[0].doc.lm.Clone(doc, false);
                            }
                            else
                            {
                                doc.lm = action.doc.lm.Clone(doc, false);
                            }

                            break;
                        }
                    }

                    // Replays every Layer snapshot after the lm source up to index, in order, so a
                    // later snapshot of the same node wins. Each node is cloned so that the action
                    // keeps its own copy.
                    if (nearLMActionIndex < index)
                    {
                        for (int i = (nearLMActionIndex + 1); i <= index; i++)
                        {
                            action = actions[i];

                            if (action.Scope == ActionScope.Layer)
                            {
                                if (action.node != null)
                                {
                                    Velnefen.LayerNode tempNode = action.node.Clone();

                                    if (action.nodeIndex == -1)
                                    {
                                        doc.lm.bgNode = tempNode;
                                    }
                                    else
                                    {
                                        doc.lm.nodes[action.nodeIndex] = tempNode;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        /// <summary>
        /// GetHisImg()
        /// </summary>
        public Bitmap GetHisImg(int nodeIndex)
        {
            Bitmap hisImg = null;

            // Searches back from index - 1 for the newest snapshot that yields a raster for
            // nodeIndex and returns a clone the caller owns. Brush actions on the same node are
            // skipped, and so is the one action right before each run of them; if the current
            // action is such a brush action, it starts a run.
            bool historyBrush = (actions[index].isHistorybrush && actions[index].nodeIndex == nodeIndex);

            int minIndex = Math.Max(0, index - 1);

            try
            {
                for (int i = minIndex; i >= 0; i--)
                {
                    Action action = actions[i];

                    // Example: [0 Doc, 1 Layer@2, 2 brush@2, 3 brush@2] with index 3. Action 2
                    // continues the run, action 1 is skipped as the action before it, and action
                    // 0's document supplies the raster. Layer snapshots of other nodes give null,
                    // and the search goes on.
                    if (action.isHistorybrush && action.nodeIndex == nodeIndex)
                    {
                        historyBrush = true;
                    }
                    else if (historyBrush)
                    {
                        historyBrush = false;
                    }
                    else
                    {
                        // A marker stands for the base state, so the image is taken from
                        // actions[0].
                        if (action.effectType == EffectType.Effect_CurrentHistory && action.doc == null)
                        {
                            hisImg = actions[0].GetRasterImg(nodeIndex);
                        }
                        else
                        {
                            hisImg = action.GetRasterImg(nodeIndex);
                        }

                        if (hisImg != null)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            if (hisImg != null)
            {
                return (Bitmap)hisImg.Clone();
            }

            return null;
        }

        private void DisposeResources(bool isFloatingLayer)
        {
            // Called by Add after every recorded step, so canCache starts over as true each time.
            canCache = true;

            try
            {
                if (actions.Count <= MINIMUM_ACTIONS)
                {
                    return;
                }

                // Floating additions skip the pixel-limit loop but still prune the tables. With
                // more than 3 actions, each DisposeAction call removes at least one, so the loop
                // ends at 3 actions or once the total is under the limit.
                if (!isFloatingLayer)
                {
                    while (actions.Count > MINIMUM_ACTIONS && (GetPixelCount() >= MaxPixels))
                    {
                        DisposeAction(false);
                    }
                }

                DisposeLayers();
                DisposeFrames();

                GC.Collect();
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        private long MaxPixels
        {
            get
            {
                // 1024 * 1024 * 1024 is 1,073,741,824; this default is kept when the counter
                // cannot be read.
                long n = 1024 * 1024 * 1024;
                long m = -1;

                try
                {
                    m = Convert.ToInt64(pc.NextValue());
                }
                catch (Exception e)
                {
                    MyMsgBox.ErrorBoxDev(e);
                }

                if (m != -1)
                {
                    // Otherwise the limit is a quarter of the counter's reading; a reading of 8000
                    // gives 2000.
                    n = m / 4;
                }

                return n;
            }
        }

        private long GetTotalFreeSpace(string driveName)
        {
            try
            {
                // Drives are matched on their first character, ignoring case, so "c:" matches
                // "C:\". Returns the free bytes of the first ready match, or -1 when none matches
                // or on an exception, which includes an empty driveName.
                foreach (System.IO.DriveInfo d in System.IO.DriveInfo.GetDrives())
                {
                    if (d.IsReady && (d.Name.Substring(0, 1).ToUpper() == driveName.Substring(0, 1).ToUpper()))
                    {
                        return d.TotalFreeSpace;
                    }
                }
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            return -1;
        }

        /// <summary>
        /// HistoryPath()
        /// LocalApplicationData, Temp, ApplicationData, MyPictures 순서로 HIS 폴더를 만들 수 있는 경로를 찾는다.
        /// </summary>
        public static string HistoryPath()
        {
            // Candidate base folders are tried in order; the folder used is base\NAME_VERSION\HIS.
            string[] results = new string[4];

            results[0] = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            results[1] = System.IO.Path.GetTempPath();
            results[2] = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            results[3] = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            for (int i = 0; i < results.Length; i++)
            {
                try
                {
                    // Each candidate has its own try, so an error just moves on to the next one.
                    // An empty string comes back when none of the four works.
                    string path = System.IO.Path.Combine(results[i], Velnefen.FormMain.settings.NAME_VERSION);
                    path = System.IO.Path.Combine(path, "HIS");

                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }

                    if (System.IO.Directory.Exists(path))
                    {
                        return path;
                    }
                }
                catch
                { }
            }

            return "";
        }

        /// <summary>
        /// CacheHistory()
        /// </summary>
        public void CacheHistory()
        {
            // canCache stays false unless a layer is actually cached, so callers can tell that
            // another call would find nothing.
            canCache = false;

            try
            {
                string path = HistoryPath();
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                if (System.IO.Directory.Exists(path))
                {
                    // Caching needs at least 3 actions, the same count trimming keeps.
                    if (actions.Count >= MINIMUM_ACTIONS)
                    {
                        List<Velnefen.Layer> layers = doc.lm.layerTable;

                        for (int i = 0; i < layers.Count; i++)
                        {
                            // At most one layer is cached per call: the loop stops at the first
                            // success. Layers still used by the live state or by the first or last
                            // two actions are skipped.
                            if (CacheLayer(layers[i].ID))
                            {
                                if (layers[i].HistoryCanCacheRasterImg())
                                {
                                    if (layers[i].HistoryCacheRasterImg())
                                    {
                                        canCache = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                canCache = true;
                MyMsgBox.ErrorBoxDev(e);
            }
        }

        private bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            try
            {
                // FileMode.Create creates or truncates the file, and the whole array is written;
                // any exception returns false.
                System.IO.FileStream fStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);

                fStream.Write(byteArray, 0, byteArray.Length);

                fStream.Close();
                return true;
            }
            catch (Exception e)
            {
                MyMsgBox.ErrorBoxDev(e);
            }

            return false;
        }
    }
}
