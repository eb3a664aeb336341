/*
 * Models one node of an owner-drawn tree: child nodes, a parent link, many value and id fields,
 * and a per-tree record list. That list lets one node keep its own level, row number and expansion
 * state in each UITree that shows it. Nodes come from a shared pool through New and go back
 * through Free or the background FreeNodes, after Clear wipes them. Add and Insert register a
 * child with each of the parent's trees and recompute levels; CalcDrawList numbers the visible
 * rows and DrawNode paints one row from that number. Nodes are saved either as one .dat file per
 * node in folders that mirror the tree, or as nested text through Serialize and Deserialize.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WelleRia;
using static UI.UIConst;
namespace UI
{
    /// <summary>
    /// Implements ITreeNode, but Add(ITreeNode) casts its argument, so any ITreeNode passed there
    /// must actually be a UITreeNode.
    /// </summary>
    public class UITreeNode : ITreeNode
    {
        /// <summary>
        /// Shared by all threads. Nodes enter it only from freeNode or Free, after Clear has reset
        /// them. New dequeues from it before it allocates a fresh instance.
        /// </summary>
        public static ConcurrentQueue<UITreeNode> Pool = new ConcurrentQueue<UITreeNode>();
        /// <summary>
        /// True while the node is handed out. freeNode and Free test and clear it first, so on one
        /// thread a node is cleared and enqueued at most once per New, even if it is reached twice
        /// during a release.
        /// </summary>
        public bool Use = false;
        /// <summary>
        /// Child list in display order. Add, Insert, AddLite and AddLoad change it under this
        /// node's nodesLocker. Sort, FreeNodes, freeNode and DeleteNode change it directly.
        /// </summary>
        public List<UITreeNode> Nodes = new List<UITreeNode>();
        /// <summary>
        /// Each node has its own lock object, so threads adding children to different parents do
        /// not block each other.
        /// </summary>
        private object nodesLocker = new object();

        UITreeNode parent = null;
        /// <summary>
        /// Set by Add, Insert and AddLoad; AddLite leaves it as it was. Clear resets it to null,
        /// and a null parent makes the node a MainNode.
        /// </summary>
        public UITreeNode Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        string nodeName = null;
        /// <summary>
        /// Used as display text, as the sort key in Sort, as the folder and file name in SaveDir
        /// and SaveNode, and as the base of the object tag in Serialize. Clear sets it to an empty
        /// string, not null.
        /// </summary>
        public string NodeName
        {
            get
            {
                return nodeName;
            }
            set
            {
                nodeName = value;
            }
        }

        string nodeInfo = null;
        public string NodeInfo
        {
            get
            {
                return nodeInfo;
            }
            set
            {
                nodeInfo = value;
            }
        }

        byte[] nodeData = null;
        /// <summary>
        /// Filled from TreeItem.Data by LoadNode(TreeItem). SaveProps, Serialize and CloneValues do
        /// not write or copy it.
        /// </summary>
        public byte[] NodeData
        {
            get
            {
                return nodeData;
            }
            set
            {
                nodeData = value;
            }
        }

        /// <summary>
        /// Free-form string payloads. SaveProps writes each under its own tag only when it is
        /// non-empty, and CloneValues copies all three.
        /// </summary>
        public string NodeTextData = null;
        public string NodeListData = null;
        public string NodeCheckData = null;
        public List<string> PropNames = null;
        public int NodeNum = 0;

        public object Tag = null;

        /// <summary>
        /// When not None, DrawNode draws a second, offset icon behind the main one. Serialize
        /// writes it as an int, and only when NodeType is also non-zero.
        /// </summary>
        public EListType ListType = EListType.None;

        /// <summary>
        /// Arbitrary attached object, read back typed through GetObject&lt;T&gt;. Clear drops it,
        /// and CloneValues does not copy it.
        /// </summary>
        public object Object { get; set; }

        /// <summary>
        /// Integer view of ListType. Any int is cast to the enum without a range check, so
        /// undefined values are stored as they are.
        /// </summary>
        public int ListTyp
        {
            get
            {
                return (int)ListType;
            }
            set
            {
                ListType = (EListType)value;
            }
        }

        /// <summary>
        /// Folder nodes are transparent to MainNodes, EnumTopNodes, GetTopNode and GetParent, which
        /// look through them to their contents. SaveNode only creates a directory for a folder and
        /// writes no .dat file.
        /// </summary>
        public bool IsFolder = false;
        public bool IsObject = false;
        /// <summary>
        /// SetNodesChecked pushes it down and setParentChecked pulls it up. DrawNode paints the
        /// check overlay from it when the tree shows check boxes.
        /// </summary>
        public bool Checked = false;

        /// <summary>
        /// New assigns a fresh value from Uin.NewUin. LoadNode, LoadProps, CloneValues and
        /// Deserialize overwrite it. Index, GetTopNode and GetTopNodeWOFolders match nodes by this
        /// value, so when two siblings share an id the first one wins.
        /// </summary>
        public long NodeID=0;
        public long ClassID = 0;
        public long EnumID = 0;
        public bool IDAsEnum = false;
        public bool IsStatic = false;
        public bool IsDynamic = false;
        public bool NewNode = false;

        public string NodeFullName = "";
        /// <summary>
        /// LoadNode(string) sets it to 1 for a directory that has no .dat file. SerializeFolders
        /// uses the values 1, 3 and 6 to decide which children it writes.
        /// </summary>
        public int NodeType=0;
        /// <summary>
        /// LoadNode(TreeItem) adds it to the type to form ImageIndex.
        /// </summary>
        public int NodeState = 0;
        /// <summary>
        /// When set, DrawNode calls it instead of drawing the icon itself. It receives only the
        /// node, not the Graphics object, and the icon width is still reserved afterwards.
        /// </summary>
        public Action<UITreeNode> OnDrawIcon = null;
        public string Value = null;
        /// <summary>
        /// CloneValues hands this same array to the clone, so both nodes see changes made to its
        /// elements.
        /// </summary>
        public string[] Values = null;
        public long ValueID = 0;
        public string KeyValue = null;
        public int KeyValueID = 0;
        public int NumID = 0;
        public int ItemID = 0;
        public long KeyID = 0;
        public int Typ = 0;
        public long TypID = 0;
        public int KeyTyp = 0;
        public bool ClientSrc = false;
        public bool Binding = false;
        public bool ServerSrc = false;
        public string TableName = null;
        public EValueType ValueType = EValueType.None;
        /// <summary>
        /// Index into the tree's IconList. DrawNode skips the icon when the index is negative or
        /// not below the list's count.
        /// </summary>
        public int ImageIndex;

        /// <summary>
        /// Plain alias of NodeID with no extra logic.
        /// </summary>
        public long ID
        {
            get
            {
                return NodeID;
            }
            set
            {
                NodeID = value;
            }
        }

        /// <summary>
        /// This property and the P-prefixed ones after it are plain get/set wrappers over the
        /// matching public fields; none adds validation.
        /// </summary>
        public long PValueID
        {
            get
            {
                return ValueID;
            }
            set
            {
                ValueID = value;
            }
        }
        public string PValue
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }
        public string PKeyValue
        {
            get
            {
                return KeyValue;
            }
            set
            {
                KeyValue = value;
            }
        }
        public int PKeyValueID
        {
            get
            {
                return KeyValueID;
            }
            set
            {
                KeyValueID = value;
            }
        }
        public int PNumID
        {
            get
            {
                return NumID;
            }
            set
            {
                NumID = value;
            }
        }
        public long PKeyID
        {
            get
            {
                return KeyID;
            }
            set
            {
                KeyID = value;
            }
        }
        public int PTyp
        {
            get
            {
                return Typ;
            }
            set
            {
                Typ = value;
            }
        }
        public long PTypID
        {
            get
            {
                return TypID;
            }
            set
            {
                TypID = value;
            }
        }
        public int PKeyTyp
        {
            get
            {
                return KeyTyp;
            }
            set
            {
                KeyTyp = value;
            }
        }

        /// <summary>
        /// Returns default(T) when Object is null or is not a T. The is test does not convert
        /// values, so a boxed int requested as long gives 0, not the number.
        /// </summary>
        public T GetObject<T>()
        {
            if (Object != null && Object is T)
                return (T)Object;
            else
                return default(T);
        }

        #region Роботи з пулом
        /// <summary>
        /// Takes a pooled or fresh node and fills it from item, pulling in children recursively. An
        /// item with ID 0 leaves the node with only its new NodeID and no other data.
        /// </summary>
        public static UITreeNode New(TreeItem item)
        {
            UITreeNode res = New();
            res.Enabled = true;
            res.LoadNode(item);
            return res;
        }
        /// <summary>
        /// Prefers a pooled node. Pooled nodes were cleared when freed, so only Enabled, NodeID and
        /// Use need setting here. Both paths return a node with Use true and a fresh NodeID.
        /// </summary>
        public static UITreeNode New()
        {
            UITreeNode res = null;
            if (Pool.TryDequeue(out res))
            {
                res.Enabled = true;
                res.NodeID = Uin.NewUin;
                res.Use = true;
                return res;
            }
            else
            {
                res = new UITreeNode() { Use = true, NodeID = Uin.NewUin, Enabled = true };
                return res;
            }
        }
        /// <summary>
        /// Empties this node's child list at once on the calling thread, then releases the detached
        /// children to the pool on a thread-pool thread, so the caller does not wait while a large
        /// subtree is cleared. The array snapshot taken before Nodes.Clear is the worker's only
        /// route to those children.
        /// </summary>
        public void FreeNodes()
        {
            if (Nodes.Count > 0)
            {
                var childList = Nodes.ToArray();
                Nodes.Clear();
                ThreadPool.QueueUserWorkItem((state) =>
                {
                    for (int i = 0; i < childList.Length; i++)
                    {
                        childList[i].freeNode();
                    }
                });
            }
        }

        /// <summary>
        /// Recursive pool release used by FreeNodes. Unlike Free it skips Remove, because the
        /// parent list was already emptied. It clears its own child list after each child has been
        /// released.
        /// </summary>
        void freeNode()
        {
            if (Use)
            {
                Use = false;
                if (Nodes.Count > 0)
                {
                    var childList = Nodes.ToArray();
                    for (int i = 0; i < childList.Length; i++)
                    {
                        childList[i].freeNode();
                    }
                    Nodes.Clear();
                }
                // Clear runs before Enqueue, so a node never sits in the pool still holding old
                // data.
                Clear();
                Pool.Enqueue(this);
            }
        }

        /// <summary>
        /// Releases this node and its whole subtree to the pool. Each child's own Remove takes it
        /// out of this node's list, so Nodes ends empty. Remove must run before Clear, because
        /// Clear nulls parent and Remove needs it to find the list to leave.
        /// </summary>
        public void Free()
        {
            if (Use)
            {
                Use = false;
                if (Nodes.Count > 0)
                {
                    var childList = Nodes.ToArray();
                    for (int i = 0; i < childList.Length; i++)
                    {
                        childList[i].Free();
                    }
                }
                Remove();
                Clear();
                Pool.Enqueue(this);
            }
        }

        /// <summary>
        /// Resets the node's fields so a reused pool node carries nothing from its last use.
        /// treeList entries go back to their own pool and the list is emptied, which detaches the
        /// node from every tree. Strings become empty, not null, while Values becomes null. Enabled
        /// ends false, and New sets it back to true.
        /// </summary>
        public void Clear()
        {
            if (treeList != null)
            {
                foreach (var item in treeList)
                {
                    item.Free();
                }
                treeList.Clear();
            }
            ListType = EListType.None;

            NodeType = 0;
            parent = null;
            nodeName = "";
            nodeInfo = "";
            Object = null;
            Tag = null;
            NodeListData = "";
            NodeTextData = "";
            NodeCheckData = "";
            Value = "";
            NodeNum = 0;
            ValueID = 0;
            KeyValueID = 0;
            KeyValue = "";
            KeyID = 0;
            KeyTyp = 0;
            Typ = 0;
            TableName = "";
            TypID = 0;
            NumID = 0;
            Binding = false;
            IDAsEnum = false;
            ClientSrc = false;
            ServerSrc = false;
            ClassID = 0;
            EnumID = 0;
            ItemID = 0;
            ValueType = EValueType.None;
            IsFolder = false;
            IsObject = false;
            Checked = false;
            Enabled = false;
            NodeID = 0;
            NodeFullName = "";
            NewNode = false;
            Values = null;
            IsStatic = false;
            IsDynamic = false;
            NodeState = 0;
            OnDrawIcon = null;
            ImageIndex = 0;
            KeyImageIndex = -1;
        }
        #endregion

        #region Дерево
        /// <summary>
        /// True for a node with no parent, which acts as a tree root. SaveDir, GetParent, ExpandAll
        /// and setParentChecked all stop when they reach it.
        /// </summary>
        public bool MainNode
        {
            get
            {
                return Parent == null;
            }
        }
        /// <summary>
        /// Lists the children with folders looked through. If any direct child is a folder, a new
        /// list of the non-folder nodes reached through folders is built; otherwise the live Nodes
        /// list itself is returned, and changing it changes this node. Example: [A, F(folder: B,
        /// C)] gives [A, B, C].
        /// </summary>
        public List<UITreeNode> MainNodes
        {
            get
            {
                bool hasFolder = false;
                foreach (UITreeNode item in Nodes)
                {
                    if (item.IsFolder) hasFolder = true;
                }
                if (hasFolder)
                {
                    List<UITreeNode> res = new List<UITreeNode>();
                    getNodes(this, res);
                    return res;
                }
                return Nodes;
            }
        }
        /// <summary>
        /// Depth-first. A folder contributes only its contents, so a folder with no non-folder
        /// descendants adds nothing. Non-folder nodes are added without being entered.
        /// </summary>
        static void getNodes(UITreeNode p, List<UITreeNode> list)
        {
            foreach (UITreeNode n in p.Nodes)
            {
                if (n.IsFolder) getNodes(n, list);
                else list.Add(n);
            }

        }
        /// <summary>
        /// Reads the tree from the first treeList entry; the getter gives null when the node
        /// belongs to no tree.
        /// </summary>
        public UITree MainTree
        {
            get
            {
                if (treeList.Count > 0)
                    return treeList[0].Tree;
                else
                    return null;
            }
            // Setting replaces the first entry's tree, or creates an entry, then pushes the same
            // tree to every descendant. A null value is ignored, so this setter cannot detach a
            // node; DelTree does that.
            set
            {
                if (value != null)
                {
                    if (treeList.Count > 0)
                        treeList[0].Tree = value;
                    else
                    {
                        NodeTreeItem li = NodeTreeItem.New();
                        li.Tree = value;
                        treeList.Add(li);
                    }
                    if (Nodes.Count > 0)
                        EnumNodes((p) => { p.MainTree = value; });
                }
            }
        }

        /// <summary>
        /// Visits every descendant in pre-order, each parent before its children; this node itself
        /// is not visited. Each level is walked from a snapshot, so onNode may add or remove nodes
        /// without breaking the loop.
        /// </summary>
        public void EnumNodes(Action<UITreeNode> onNode)
        {
            {
                UITreeNode[] arr = Nodes.ToArray();
                foreach (UITreeNode v in arr)
                {
                    onNode(v);
                    if (v.Nodes.Count > 0)
                        v.EnumNodes(onNode);
                }
            }
        }
        /// <summary>
        /// Same pre-order walk, passing obj unchanged to every call so a callback need not capture
        /// state.
        /// </summary>
        public void EnumNodes(Action<UITreeNode, object> onNode, object obj)
        {
            {
                UITreeNode[] arr = Nodes.ToArray();
                foreach (UITreeNode v in arr)
                {
                    onNode(v, obj);
                    if (v.Nodes.Count > 0)
                        v.EnumNodes(onNode, obj);
                }
            }
        }

        /// <summary>
        /// Calls onNode on each non-folder node reachable through folders. Non-folder nodes are not
        /// entered, so a child of a non-folder node is never visited.
        /// </summary>
        public void EnumTopNodes(Action<UITreeNode> onNode)
        {
            enumTopNodes(Nodes, onNode);
        }
        /// <summary>
        /// Indexes the live list, so a callback that adds or removes siblings changes which nodes
        /// are visited.
        /// </summary>
        void enumTopNodes(List<UITreeNode> nodes, Action<UITreeNode> onNode)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                UITreeNode n = nodes[i];
                if (n.IsFolder)
                {
                    enumTopNodes(n.Nodes, onNode);
                }
                else
                {
                    onNode(n);
                }

            }
        }

        /// <summary>
        /// Like EnumTopNodes, but also reports the folders among this node's direct children.
        /// Deeper levels go through enumTopNodes, so folders there are walked but not reported.
        /// Example: [F1(F2(A))] reports F1 and A but not F2.
        /// </summary>
        public void EnumTopNodesF(Action<UITreeNode> onNode)
        {
            enumTopNodesF(Nodes, onNode);
        }
        void enumTopNodesF(List<UITreeNode> nodes, Action<UITreeNode> onNode)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                UITreeNode n = nodes[i];
                if (n.IsFolder)
                {
                    onNode(n);
                    enumTopNodes(n.Nodes, onNode);
                }
                else
                {
                    onNode(n);
                }

            }
        }

        /// <summary>Отримати вузол без папок</summary>
        public UITreeNode GetTopNodeWOFolders(long id)
        {
            // Only direct children are checked, by NodeID. Folders are compared like any other
            // node and are not entered.
            for (int i = 0; i < Nodes.Count; i++)
            {
                UITreeNode n = Nodes[i];
                if (n.NodeID == id) return n;
            }
            return null;
        }

        /// <summary>
        /// Searches through folders for a non-folder node with the given id. Folder ids never
        /// match, and non-folder nodes are not entered. Returns the first match in child order, or
        /// null.
        /// </summary>
        public UITreeNode GetTopNode(long id)
        {
            return getTopNode(Nodes, id);
        }
        UITreeNode getTopNode(List<UITreeNode> nodes, long id)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                UITreeNode n = nodes[i];
                if (n.IsFolder)
                {
                    UITreeNode tn = getTopNode(n.Nodes, id);
                    if (tn != null) return tn;
                }
                else
                {
                    if (n.NodeID == id) return n;
                }

            }
            return null;
        }

        /// <summary>
        /// Gives the row number CalcDrawList stored for tr. It returns 0 when the node is not
        /// registered with tr, which cannot be told apart from the first row.
        /// </summary>
        public int NodeDrawNum(UITree tr)
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                if (treeList[i].Tree == tr) return treeList[i].NodeDrawNum;
            }
            return 0;
        }

        /// <summary>
        /// Reads only the stored flag. Unlike IsExpanded it neither checks ancestors nor clears the
        /// flag on a childless node, so DrawNode can show a glyph state for a row whose ancestors
        /// are collapsed.
        /// </summary>
        public bool IsExpandedInTree(UITree tr)
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                if (treeList[i].Tree == tr)
                {
                    return treeList[i].IsExpanded;
                }
            }
            return false;
        }

        /// <summary>
        /// A disabled node draws its text with the dark brush unless it is selected. Clear sets
        /// this to false, and New sets it back to true.
        /// </summary>
        public bool Enabled = true;
        /// <summary>
        /// CalcDrawList leaves out an invisible node together with its whole subtree.
        /// visibleNodesCount counts only visible children.
        /// </summary>
        public bool Visible = true;

        /// <summary>
        /// Position among the parent's children, found by NodeID. It is 0 for a root and also when
        /// no sibling matches, so 0 alone does not prove the node is first.
        /// </summary>
        public int Index
        {
            get
            {
                UITreeNode p = Parent;
                if (p == null) return 0;
                UITreeNode[] arr = p.Nodes.ToArray();
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i].NodeID == NodeID) return i;
                }
                return 0;
            }
        }
        /// <summary>
        /// Depth stored for tree tr by CalcLevel, CalcChildLevel or AddLoad; 0 when the node is not
        /// registered with tr.
        /// </summary>
        public int GetLevel(UITree tr)
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                if (treeList[i].Tree == tr)
                {
                    return treeList[i].Level;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sets this node's level in tr to parLevel + 1 and recurses, so a subtree is re-levelled
        /// from a known parent level without walking the parent chain again. A node not registered
        /// with tr stores nothing but still passes its level down. Errors are logged and swallowed.
        /// </summary>
        public void CalcChildLevel(int parLevel, UITree tr)
        {
            try
            {
                int lev = parLevel + 1;
                for (int i = 0; i < treeList.Count; i++)
                {
                    if (treeList[i].Tree == tr)
                    {
                        treeList[i].Level = lev;
                        break;
                    }
                }
                for (int i = 0; i < Nodes.Count; i++)
                {
                    Nodes[i].CalcChildLevel(lev, tr);
                }
            }
            catch (Exception er)
            {
                Error.AddError(er.Message);
            }
        }
        /// <summary>
        /// Derives the level from the distance to tr.Node. The count starts at -1 when the tree
        /// shows its root (UseMainNode) or -2 when it hides it, and adds one for each node from
        /// this one up to and including tr.Node. With a hidden root a direct child gets -2 + 2 = 0;
        /// with the root shown the root gets 0 and its children 1.
        /// </summary>
        public void CalcLevel(UITree tr)
        {
            try
            {
                if (tr == null) return;
                int lev = tr.UseMainNode ? -1 : -2;
                for (UITreeNode n = this; n != null; n = n.parent)
                {
                    lev++;
                    if (n == tr.Node) break;
                    // Stops the walk at a node that is its own parent, which would otherwise loop
                    // forever. A node outside tr.Node's subtree counts up to its own root instead.
                    if (n == n.parent) break;
                }

                for (int i = 0; i < treeList.Count; i++)
                {
                    if (treeList[i].Tree == tr)
                    {
                        treeList[i].Level = lev;
                        break;
                    }
                }
                for (int i = 0; i < Nodes.Count; i++)
                {
                    Nodes[i].CalcChildLevel(lev, tr);
                }
            }
            catch (Exception er)
            {
                Error.AddError(er.Message);
            }
        }
        /// <summary>
        /// Removes tr's record from this node and every descendant. The tree object itself is not
        /// touched.
        /// </summary>
        public void DelTree(UITree t)
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                if (treeList[i].Tree == t)
                {
                    treeList.RemoveAt(i);
                    break;
                }
            }
            foreach (UITreeNode n in Nodes)
            {
                n.DelTree(t);
            }
        }
        /// <summary>
        /// Registers t on this node and all descendants, adding a record only where none exists, so
        /// repeated calls leave one record per node for each tree. A null t does nothing. Levels
        /// are not set here; Add, Insert and AddLite call CalcLevel right after.
        /// </summary>
        public void SetTree(UITree t)
        {
            if (t == null) return;
            bool find = false;
            if (treeList.Count > 0)
            {
                for (int i = 0; i < treeList.Count; i++)
                {
                    if (treeList[i].Tree == t)
                    {
                        find = true;
                        break;
                    }
                }
            }
            if (!find)
            {
                NodeTreeItem nt = NodeTreeItem.New();
                nt.Tree = t;
                treeList.Add(nt);
            }

            for (int i = 0; i < Nodes.Count; i++)
            {
                // Skips a node listed as its own child, which would otherwise recurse without end.
                if (Nodes[i] != this)
                    Nodes[i].SetTree(t);
            }
        }
        /// <summary>
        /// Adds to n the number of rows under this node: each child counts once, and an expanded
        /// child adds its own rows recursively, judged in each child's MainTree. Example: two
        /// children, the first expanded with three collapsed children, add 5.
        /// </summary>
        public void GetOpenedNodesCount(ref int n)
        {
            foreach (UITreeNode node in Nodes)
            {
                n = n + 1;
                if (node.IsExpanded(node.MainTree))
                {
                    node.GetOpenedNodesCount(ref n);
                }
            }
        }
        /// <summary>
        /// Flips the flag for tr even on a childless node; IsExpanded later clears it in that case.
        /// The tree is recalculated only while it has focus.
        /// </summary>
        public void ChangeExpand(UITree tr)
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                if (treeList[i].Tree == tr)
                {
                    treeList[i].IsExpanded = !treeList[i].IsExpanded;
                    if (tr.Focused) tr.CalcAll();
                }
            }
        }
        /// <summary>
        /// Uses MainTree when tr is null. Only a node that has children and is not yet expanded
        /// changes, so a childless node stays collapsed. Recalculation needs both a focused tree
        /// and refreshTree, so a caller can pass false and recalculate once after a batch.
        /// </summary>
        public void Expand(UITree tr = null, bool refreshTree = true)
        {
            if (tr == null) tr = MainTree;
            for (int i = 0; i < treeList.Count; i++)
            {
                if (treeList[i].Tree == tr)
                {
                    if (Nodes.Count > 0 && !treeList[i].IsExpanded)
                    {
                        treeList[i].IsExpanded = true;
                        if (tr.Focused && refreshTree) tr.CalcAll();
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Opens each ancestor of this node in this node's MainTree, from the direct parent up to
        /// and including the root, so the node gets a row in the draw list. The node itself is not
        /// expanded.
        /// </summary>
        public void ExpandAll()
        {
            for (UITreeNode p = parent; p != null; p = p.Parent)
            {
                p.Expand(MainTree, true);
                if (p.MainNode) return;
            }
        }

        /// <summary>
        /// Clears the flag for tr if it is set and recalculates when the tree has focus. It stops
        /// at the first record for tr.
        /// </summary>
        public void Collapse(UITree tr)
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                if (treeList[i].Tree == tr)
                {
                    if (treeList[i].IsExpanded)
                    {
                        treeList[i].IsExpanded = false;
                        if (tr.Focused) tr.CalcAll();
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// True only when this node's flag is set for tr and every ancestor below tr.Node is
        /// expanded in tr too. tr.Node is not checked, because CalcDrawList always lists the root's
        /// children. Ancestors with no record for tr do not make the result false. A childless node
        /// has its stale flag cleared here as a side effect.
        /// </summary>
        public bool IsExpanded(UITree tr)
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                if (treeList[i].Tree == tr)
                {
                    if (Nodes.Count == 0 && treeList[i].IsExpanded) { treeList[i].IsExpanded = false; }
                    if (treeList[i].IsExpanded)
                    {
                        UITreeNode pn = Parent;
                        bool res = true;
                        for (; pn != null && pn != tr.Node; pn = pn.Parent)
                        {
                            for (int ii = 0; ii < pn.treeList.Count; ii++)
                            {
                                if (pn.treeList[ii].Tree == tr)
                                {
                                    if (!pn.treeList[ii].IsExpanded) { res = false; }
                                }
                            }
                        }
                        return res;
                    }
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks each tree holding this node to recompute the node's image index.
        /// </summary>
        public void RefreshImage()
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                treeList[i].Tree.GetImageIndex(this);
            }
        }
        /// <summary>
        /// Also rebuilds each tree's layout with CalcAll whether or not it has focus, unlike Expand
        /// and Collapse.
        /// </summary>
        public void RefreshAll()
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                treeList[i].Tree.GetImageIndex(this);
                treeList[i].Tree.CalcAll();
            }
        }
        /// <summary>
        /// Repaints every tree that holds this node, first with Invalidate and then with Refresh.
        /// </summary>
        public void RepaintAll()
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                treeList[i].Tree.Invalidate();
                treeList[i].Tree.Refresh();
            }
        }
        /// <summary>
        /// Lighter form of Add used while loading from disk. It links the child and, when this node
        /// belongs to a tree, gives the child a new record for the first tree only, with a level
        /// counted the same way CalcLevel does. It registers none of the child's descendants,
        /// fetches no image index and ignores other trees; a null n is ignored.
        /// </summary>
        public void AddLoad(UITreeNode n)
        {
            lock (nodesLocker)
            {
                if (n != null)
                {
                    n.Parent = this;
                    Nodes.Add(n);
                    if (treeList.Count > 0)
                    {
                        NodeTreeItem nt = NodeTreeItem.New();
                        nt.Tree = treeList[0].Tree;
                        n.treeList.Add(nt);
                        int lev = treeList[0].Tree.UseMainNode ? -1 : -2;
                        for (UITreeNode nod = n; nod != null; nod = nod.parent)
                        {
                            lev++;
                            if (nod == nt.Tree.Node) break;
                            if (nod == nod.parent) break;
                        }
                        nt.Level = lev;
                    }
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other ITreeNode type. A null passes through
        /// the cast and is ignored by Add.
        /// </summary>
        public void Add(ITreeNode n)
        {
            Add((UITreeNode)n);
        }

        /// <summary>
        /// Appends n and sets its parent, then for every tree this node is in registers n's whole
        /// subtree and recomputes levels from n down. Only MainTree refreshes the image index. n is
        /// not taken out of any previous parent's list, so callers that move a node call Remove
        /// first, as MoveTo does.
        /// </summary>
        public void Add(UITreeNode n)
        {
            if (n != null)
            {
                lock (nodesLocker)
                {
                    n.Parent = this;
                    Nodes.Add(n);
                    for (int i = 0; i < treeList.Count; i++)
                    {
                        n.SetTree(treeList[i].Tree);
                        n.CalcLevel(treeList[i].Tree);
                    }
                    if (MainTree != null) MainTree.GetImageIndex(n);
                }
            }
        }
        /// <summary>
        /// Same as Add, but it neither sets n.Parent nor fetches the image index. n keeps its old
        /// parent link, so CalcLevel counts levels along that chain rather than through this node.
        /// </summary>
        public void AddLite(UITreeNode n)
        {
            if (n != null)
            {
                lock (nodesLocker)
                {
                    Nodes.Add(n);
                    for (int i = 0; i < treeList.Count; i++)
                    {
                        n.SetTree(treeList[i].Tree);
                        n.CalcLevel(treeList[i].Tree);
                    }
                }
            }
        }
        /// <summary>
        /// Takes the node out of its parent's list but keeps Parent and the tree records, so Insert
        /// can put it back with its expansion flags kept and levels recomputed. A root does
        /// nothing.
        /// </summary>
        public void Remove()
        {
            if (Parent != null)
            {
                lock (nodesLocker)
                {
                    Parent.Nodes.Remove(this);
                }
            }
        }
        /// <summary>
        /// Frees only a node that has a parent; Free itself takes the node out of the parent's list
        /// before clearing it.
        /// </summary>
        public void RemoveAndFree()
        {
            if (Parent != null)
            {
                Free();
            }
        }
        /// <summary>
        /// An index at or past the end appends. A negative index makes List.Insert throw
        /// ArgumentOutOfRangeException. Otherwise it works like Add, without fetching the image
        /// index.
        /// </summary>
        public void Insert(int index, UITreeNode n)
        {
            if (n != null)
            {
                lock (nodesLocker)
                {
                    n.Parent = this;
                    if (index < Nodes.Count) Nodes.Insert(index, n);
                    else Nodes.Add(n);
                    for (int i = 0; i < treeList.Count; i++)
                    {
                        n.SetTree(treeList[i].Tree);
                        n.CalcLevel(treeList[i].Tree);
                    }
                }
            }
        }
        /// <summary>
        /// Orders the direct children by ordinal comparison of their names, so 'Zeta' sorts before
        /// 'alpha' and a null name sorts first. Deeper levels keep their order. RefreshAll then
        /// recomputes the layout.
        /// </summary>
        public void Sort()
        {
            Nodes.Sort((node, treeNode) => string.CompareOrdinal(node.nodeName, treeNode.nodeName));
            RefreshAll();
        }
        public override string ToString()
        {
            return nodeName;
        }

        /// <summary>
        /// Builds a TreeItem holding only ID, name, type, info and state. Children, data and
        /// IsObject are left out, so loading the result rebuilds just this node.
        /// </summary>
        public TreeItem GetItem()
        {
            TreeItem res = new TreeItem();
            res.ID = NodeID;
            res.Name = nodeName;
            res.Type = NodeType;
            res.Info = nodeInfo;
            res.State = NodeState;
            return res;
        }

        /// <summary>
        /// An item with ID 0 is ignored entirely. A non-null Items collection marks the node as an
        /// object even when it is empty, and each child with a non-zero ID is built through
        /// New(child) and attached with Add, recursing through the whole item tree. Example: Type 2
        /// and State 1 give ImageIndex 3.
        /// </summary>
        public void LoadNode(TreeItem item)
        {
            if (item.ID != 0)
            {
                NodeID = item.ID;
                NodeName = item.Name;
                NodeInfo = item.Info;
                IsObject = item.IsObject;
                NodeData = item.Data;
                NodeType = item.Type;
                NodeState = item.State;
                ImageIndex = item.Type + item.State;
                if (item.Items != null)
                {
                    IsObject = true;
                    foreach (TreeItem child in item.Items)
                    {
                        if (child.ID != 0)
                        {
                            Add(New(child));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up past folder ancestors and returns the first non-folder one, or the root if the
        /// walk reaches it first. A root node returns itself.
        /// </summary>
        public UITreeNode GetParent()
        {
            for (UITreeNode p = Parent; p != null; p = p.Parent)
            {
                if (p.MainNode) return p;
                if (!p.IsFolder)
                {
                    return p;
                }
            }
            return this;
        }

        /// <summary>
        /// Case-insensitive match on direct children, using the current culture's ToLower. A null
        /// nam throws, and so does a child whose name is null.
        /// </summary>
        public bool ExistsName(string nam)
        {
            string strL = nam.ToLower();
            foreach (UITreeNode node in Nodes)
            {
                if (node.nodeName.ToLower() == strL) return true;
            }
            return false;
        }
        /// <summary>
        /// Exact, case-sensitive match on direct children only, unlike ExistsName. Returns the
        /// first match or null.
        /// </summary>
        public UITreeNode GetNodeByName(string nam)
        {
            foreach (UITreeNode node in Nodes)
            {
                if (node.nodeName == nam) return node;
            }
            return null;
        }

        /// <summary>
        /// Returns the ancestor, or this node, whose parent is the root: the top-level branch that
        /// contains this node. A root, or a node in a chain with no root above, returns itself.
        /// </summary>
        public UITreeNode GetTopParent()
        {

            for (UITreeNode p = this; p != null; p = p.parent)
            {
                if (p.Parent != null && p.Parent.MainNode)
                {
                    return p;
                }
            }
            return this;
        }

        /// <summary>
        /// Does nothing unless this node is a folder. It sets every direct child, then recurses
        /// only into child folders, so children of a non-folder child keep their state.
        /// </summary>
        public void SetNodesChecked(bool val)
        {
            if (IsFolder)
            {
                foreach (UITreeNode n in Nodes)
                {
                    n.Checked = val;
                    if (n.IsFolder)
                    {
                        n.SetNodesChecked(val);
                    }
                }
            }
        }
        /// <summary>
        /// After this node's check state changes, recomputes each ancestor below the root as
        /// checked exactly when all of its children are checked, stopping at the root. When Checked
        /// is true only folder ancestors are updated; when it is false every ancestor is. Example:
        /// unchecking one of three checked children unchecks the parent and the chain above it.
        /// </summary>
        public void setParentChecked()
        {
            UITreeNode pn = Parent;
            if (Checked)
            {

                for (; pn != null; pn = pn.parent)
                {
                    if (!pn.MainNode)
                    {
                        if (pn.IsFolder)
                        {
                            bool c = true;
                            for (int i = 0; i < pn.Nodes.Count; i++)
                            {
                                if (!pn.Nodes[i].Checked)
                                {
                                    c = false;
                                    break;
                                }
                            }
                            pn.Checked = c;
                        }
                    }
                    else break;
                }
            }
            else
            {

                for (; pn != null; pn = pn.parent)
                {
                    if (!pn.MainNode)
                    {
                        bool c = true;
                        foreach (UITreeNode n in pn.Nodes)
                        {
                            if (!n.Checked) c = false;
                        }
                        pn.Checked = c;
                    }
                    else break;
                }
            }
        }
        /// <summary>
        /// Direct children only; this node and deeper descendants keep their state.
        /// </summary>
        public void SetNodesEnabled(bool val)
        {
            foreach (UITreeNode n in Nodes)
            {
                n.Enabled = val;
            }
        }

        /// <summary>
        /// DrawNode uses this count to choose the connector style and to decide whether the
        /// plus/minus glyph is drawn.
        /// </summary>
        int visibleNodesCount
        {
            get
            {
                int n = 0;
                foreach (UITreeNode r in Nodes)
                {
                    if (r.Visible) n++;
                }
                return n;
            }
        }
        /// <summary>
        /// Paints one row at the position CalcDrawList assigned: selection background, connector
        /// lines, plus/minus glyph, check box, icon and text, left to right, each moving the x
        /// offset. Any exception is written to the console and the row is left partly drawn.
        /// </summary>
        public virtual void DrawNode(Graphics g, UITree tr)
        {
            try
            {
                if (tr == null) return;
                int drawNum = 0;

                for (int i = 0; i < treeList.Count; i++)
                {
                    if (treeList[i].Tree == tr) drawNum = treeList[i].NodeDrawNum;
                }

                // Row top is the scroll offset plus row number times row height plus a 5-pixel
                // margin. Example: ScrollDelta -40, row 3 and RowHeight 20 give y = 25.
                int y = tr.ScrollDelta + drawNum * tr.RowHeight + 5;
                int lev = GetLevel(tr);
                // A negative level, such as the root in a tree that hides it, is drawn in column
                // 0.
                int x = tr.RowIndent * (lev < 0 ? 0 : lev);
                int yH = y + tr.RowHeight / 2;
                int xPlus = 0;
                // xPlus reserves room for the glyph on non-root rows only, and only when both
                // glyph images exist.
                if (tr.ShowPlusMinus && tr.PlusImage != null && tr.MinusImage != null && !MainNode) xPlus = tr.PlusImage.Width;
                if (tr.SelectedNode == this)
                {
                    // The highlight spans the width between the row margins, minus the scrollbar
                    // width when a scrollbar is shown.
                    int w0 = tr.Width - tr.RowLeft - tr.RowRight - 2;
                    if (tr.HasScroll) w0 = tr.Width - tr.RowLeft - tr.RowRight - tr.scrollWidth - 3;
                    System.Drawing.Rectangle r0 = new System.Drawing.Rectangle(tr.RowLeft, y, w0, tr.RowHeight - 1);
                    var node = this;
                    for (; node.Parent != null; node = node.Parent) { }
                    
                    // The stronger brush is used when any tree holding this node has focus, not
                    // only tr.
                    UITree focusedTree = null;
                    if (treeList != null)
                    {
                        foreach (var item in treeList)
                        {
                            if (item.Tree.Focused)
                            {
                                focusedTree = item.Tree;
                                break;
                            }
                        }
                    }
                    if (focusedTree != null && focusedTree.Focused)
                        GR.FillRoundRectangle(g, MainBrushLight80, r0, 3);
                    else
                        GR.FillRoundRectangle(g, MainBrushLight60, r0, 3);
                }

                if (tr.ShowPlusMinus && tr.PlusImage != null && tr.MinusImage != null)
                {
                    System.Drawing.Pen p = tr.UseEditBackColor ? MainPenLight30 : MainPenLight50;
                    if (visibleNodesCount > 0)
                    {
                        if (Parent != null)
                        {
                            // When the parent is selected, a vertical line runs from the row top
                            // to the row bottom, or only to the middle for the last child, and a
                            // horizontal stub joins it to this row.
                            if (tr.SelectedNode == Parent)
                            {
                                int xx = tr.RowIndent * Parent.GetLevel(tr) + xPlus / 2;
                                g.DrawLine(p, Index < Parent.Nodes.Count - 1 ? new System.Drawing.Point(xx, y + tr.RowHeight) : new System.Drawing.Point(xx, yH), new System.Drawing.Point(xx, y));
                                g.DrawLine(p, new System.Drawing.Point(xx, yH), new System.Drawing.Point(x, yH));
                            }
                            else if (tr.SelectedNode != Parent)
                            {
                                // Looks for the selected node among this node's ancestors. A line
                                // is drawn in the selected node's column only when it is found and
                                // the branch from it down to this row is not its last child. If it
                                // is not an ancestor, the loop ends with n null and nothing is
                                // drawn.
                                UITreeNode n = this;
                                for (; n != null; n = n.Parent)
                                {
                                    if (n == tr.SelectedNode) { break; }
                                    if (n.Parent != null && n.Parent == tr.SelectedNode)
                                    {
                                        if (n.Index == n.Parent.Nodes.Count - 1) { n = null; break; }
                                    }
                                }
                                if (n != null)
                                {
                                    int xx = tr.RowIndent * n.GetLevel(tr) + xPlus / 2;
                                    g.DrawLine(p, new System.Drawing.Point(xx, y + tr.RowHeight), new System.Drawing.Point(xx, y));
                                }
                                // Fills the selection again with MainBrushLight30, drawn over the
                                // fill made near the top of this method.
                                if (tr.SelectedNode == this)
                                {
                                    int w0 = tr.Width - tr.RowLeft - tr.RowRight - 2;
                                    if (tr.HasScroll) w0 = tr.Width - tr.RowLeft - tr.RowRight - tr.scrollWidth - 3;
                                    System.Drawing.Rectangle r0 = new System.Drawing.Rectangle(tr.RowLeft, y, w0, tr.RowHeight - 1);
                                    GR.FillRoundRectangle(g, MainBrushLight30, r0, 3);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (Parent != null)
                        {
                            if (tr.SelectedNode == Parent)
                            {
                                int xx = tr.RowIndent * Parent.GetLevel(tr) + xPlus / 2;
                                g.DrawLine(p, Index < Parent.Nodes.Count - 1 ? new System.Drawing.Point(xx, y + tr.RowHeight) : new System.Drawing.Point(xx, yH), new System.Drawing.Point(xx, y));
                                // For a row without visible children the stub reaches two thirds
                                // into the glyph area. Example: a 12-pixel glyph ends the stub at
                                // x + 8.
                                g.DrawLine(p, new System.Drawing.Point(xx, yH), new System.Drawing.Point(x + xPlus * 2 / 3, yH));
                            }
                            else
                            {
                                UITreeNode n = this;
                                for (; n != null; n = n.Parent)
                                {
                                    if (n == tr.SelectedNode) { break; }
                                    if (n.Parent != null && n.Parent == tr.SelectedNode)
                                    {
                                        if (n.Index == n.Parent.Nodes.Count - 1) { n = null; break; }
                                    }
                                }
                                if (n != null)
                                {
                                    int xx = tr.RowIndent * n.GetLevel(tr) + xPlus / 2;
                                    g.DrawLine(p, new System.Drawing.Point(xx, y + tr.RowHeight), new System.Drawing.Point(xx, y));
                                }
                                if (tr.SelectedNode == this)
                                {
                                    int w0 = tr.Width - tr.RowLeft - tr.RowRight - 2;
                                    if (tr.HasScroll) w0 = tr.Width - tr.RowLeft - tr.RowRight - tr.scrollWidth - 3;
                                    System.Drawing.Rectangle r0 = new System.Drawing.Rectangle(tr.RowLeft, y, w0, tr.RowHeight - 1);
                                    GR.FillRoundRectangle(g, MainBrushLight40, r0, 3);
                                }
                            }
                        }
                    }

                    // The glyph appears on rows with visible children, or on every row when
                    // ShowPlusMinusAllways is set. It is placed 7 pixels above the row's middle
                    // and shows the stored expansion flag, not the ancestor-aware IsExpanded.
                    if ((Nodes.Count > 0 && visibleNodesCount > 0) || tr.ShowPlusMinusAllways)
                    {
                        System.Drawing.Rectangle r = new System.Drawing.Rectangle(x, yH - 7, tr.PlusImage.Width, tr.PlusImage.Height);
                        g.DrawImage(IsExpandedInTree(tr) ? tr.MinusImage : tr.PlusImage, r);
                    }
                }
                else
                {
                    if (tr.SelectedNode == this)
                    {
                        int w0 = tr.Width - tr.RowLeft - tr.RowRight - 2;
                        if (tr.HasScroll) w0 = tr.Width - tr.RowLeft - tr.RowRight - tr.scrollWidth - 3;
                        System.Drawing.Rectangle r0 = new System.Drawing.Rectangle(tr.RowLeft, y, w0, tr.RowHeight - 1);
                        GR.FillRoundRectangle(g, MainBrushLight40, r0, 3);
                    }
                }

                int xImg = 0;
                // A check box appears only when the tree shows checks and its OnCheckCkeckingNode
                // callback, if one is set, accepts this node.
                if (tr.ShowCheck && (tr.OnCheckCkeckingNode == null || tr.OnCheckCkeckingNode(this)))
                {
                    if (tr.CheckBGImage != null && tr.CheckFullImage != null)
                    {
                        // Centred vertically using the image's width as its height, so the image
                        // is treated as square.
                        int yImg1 = (tr.RowHeight - tr.CheckBGImage.Width) / 2;
                        g.DrawImage(tr.CheckBGImage, x + xPlus, y + yImg1);
                        if (Checked)
                            g.DrawImage(tr.CheckFullImage, x + xPlus, y + yImg1);
                        xImg += tr.CheckBGImage.Width;
                    }
                }

                // An icon is drawn only for an ImageIndex inside the image list; the icon's width
                // is then added to the text offset.
                if (tr.IconList != null && ImageIndex > -1 && ImageIndex < tr.IconList.Images.Count)
                {
                    int yImg = (tr.RowHeight - tr.IconList.ImageSize.Width) / 2;
                    if (OnDrawIcon != null)
                        OnDrawIcon(this);
                    else
                        if (ListType != EListType.None)
                    {
                        // For a list-typed node a back icon, KeyImageIndex if set and ImageIndex
                        // otherwise, is drawn 2 pixels up and left, then ImageIndex 2 pixels down
                        // and right over it.
                        if (KeyImageIndex > -1)
                            tr.IconList.Draw(g, x + xPlus + xImg - 2, y + yImg - 2, KeyImageIndex);
                        else
                            tr.IconList.Draw(g, x + xPlus + xImg - 2, y + yImg - 2, ImageIndex);
                        tr.IconList.Draw(g, x + xPlus + xImg + 2, y + yImg + 2, ImageIndex);
                    }
                    else
                        tr.IconList.Draw(g, x + xPlus + xImg, y + yImg, ImageIndex);
                    xImg += tr.IconList.ImageSize.Width;
                }

                int xT = x + xPlus + xImg;
                // Text at x 0 is moved to 2 pixels so it does not start on the edge.
                if (xT == 0) xT = 2;
                System.Drawing.Rectangle rr = new System.Drawing.Rectangle(xT, y, tr.Width - xT - tr.RowRight, tr.RowHeight);

                if (!(g.TextRenderingHint == TextRenderingHint.ClearTypeGridFit)) g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                // Text is dimmed only when the node or the tree is disabled and the node is not
                // selected.
                System.Drawing.SolidBrush brush = (Enabled && tr.Enabled) ? TextBrush : tr.SelectedNode == this ? TextBrush : TextBrushDark100;
                if (tr.ShowValues)
                {
                    // With ShowValues, an OnDrawValue handler on the node's MainTree supplies a
                    // suffix appended straight to the name. Without a handler the name is followed
                    // by ' = ' and Value, or by ValueID when Value is empty and ValueID is
                    // non-zero. Example: name Width and ValueID 12 give 'Width = 12'.
                    if (MainTree != null && MainTree.OnDrawValue != null)
                    {
                        string v = "";
                        MainTree.OnDrawValue(this, ref v);
                        g.DrawString(nodeName + v, tr.Font, brush, rr, SFLeft);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(Value))
                            g.DrawString(nodeName + " = " + Value, tr.Font, brush, rr, SFLeft);
                        else
                            if (ValueID != 0)
                            g.DrawString(nodeName + " = " + ValueID.ToString(), tr.Font, brush, rr, SFLeft);
                        else
                            g.DrawString(nodeName, tr.Font, brush, rr, SFLeft);
                    }
                }
                else g.DrawString(nodeName, tr.Font, brush, rr, SFLeft);
            }
            catch (Exception er)
            {
                Console.WriteLine("Error " + er.Message);
            }
        }

        /// <summary>
        /// Builds the flat row list for tr in pre-order, storing each node's row number, the list
        /// length when the node is reached, in its record for tr. A hidden node and its subtree are
        /// skipped, though its number is still written. tr.Node always walks its children and is
        /// listed only when UseMainNode is set; otherwise it shares its first child's number.
        /// </summary>
        public void CalcDrawList(List<UITreeNode> dl, UITree tr)
        {
            for (int i = 0; i < treeList.Count; i++)
            {
                if (tr == treeList[i].Tree)
                {
                    treeList[i].NodeDrawNum = dl.Count;
                }
            }
            if (Visible)
            {
                if (tr.Node != this || tr.UseMainNode) dl.Add(this);
                if (IsExpandedInTree(tr) || tr.Node == this)
                {
                    for (int i = 0; i < Nodes.Count; i++)
                    {
                        Nodes[i].CalcDrawList(dl, tr);
                    }
                }
            }
        }
        #endregion

        #region Файли для дерева
        /// <summary>
        /// Joins ancestor names under the tree's SaveFilePath with backslashes, each node getting a
        /// folder named after itself. With base P, child A gives P + A\ and its child B gives P +
        /// A\B\. A root with no MainTree gives an empty string, so its descendants get relative
        /// paths.
        /// </summary>
        public string SaveDir
        {
            get
            {
                if (Parent == null && MainNode)
                {
                    return MainTree != null ? MainTree.SaveFilePath : "";
                }
                else if (Parent != null)
                {
                    return Parent.SaveDir + NodeName + "\\";
                }
                return "";
            }
        }

        /// <summary>
        /// Makes sure the node's directory exists. A folder stops there; any other node writes its
        /// properties to SaveDir + name + .dat, a file named after the node inside its own folder
        /// (P\A\A.dat), which is the file LoadNode looks for. Errors are logged, not thrown.
        /// </summary>
        public void SaveNode()
        {
            try
            {
                if (!Directory.Exists(SaveDir))
                    Directory.CreateDirectory(SaveDir);
                if (IsFolder)
                {
                    if (!Directory.Exists(SaveDir)) Directory.CreateDirectory(SaveDir);
                    return;
                }
                string path = SaveDir + NodeName + ".dat";
                if (ListType != EListType.None || IsObject)
                {
                    if (!Directory.Exists(SaveDir)) Directory.CreateDirectory(SaveDir);
                    using (TreeSaver ts = new TreeSaver(path))
                    {
                        SaveProps(ts);
                    }
                    return;
                }

                using (TreeSaver ts = new TreeSaver(path))
                {
                    SaveProps(ts);
                }
            }
            catch (Exception er)
            {
                Error.AddError(er);
            }
        }

        /// <summary>
        /// These two tags are used only by the nested text form: Serialize, SerializeFolders and
        /// Deserialize.
        /// </summary>
        static string tagExpanded = "Expanded";
        static string tagNodes = "Nodes";

        /// <summary>
        /// Reads back the layout SaveNode writes. A directory path must end with a separator, as
        /// the child paths built here do. If the directory has a .dat file named after it, that
        /// file gives the node's properties; otherwise the node becomes a folder named after the
        /// directory. With node null a new node is attached here through AddLoad; a given node is
        /// filled in place and not attached.
        /// </summary>
        public void LoadNode(string path, UITreeNode node = null)
        {
            if (string.IsNullOrEmpty(path)) return;
            if (File.GetAttributes(path).HasFlag(FileAttributes.Directory))
            {
                string nam = new DirectoryInfo(path).Name;
                string filnam = path + nam + ".dat";
                UITreeNode n;
                if (node == null) n = New();
                else n = node;

                if (File.Exists(filnam))
                {
                    using (TreeLoader tl = new TreeLoader(filnam))
                    {
                        n.LoadProps(tl);
                    }
                    if (MainTree != null)
                    {
                        MainTree.GetImageIndex(n);
                    }
                    if (node == null) AddLoad(n);
                }
                else
                {
                    n.IsFolder = true;
                    n.NodeType = 1;
                    n.NodeName = nam;
                    if (MainTree != null)
                    {
                        MainTree.GetImageIndex(n);
                    }
                    if (node == null) AddLoad(n);
                }

                // Subdirectories load first, as children of n, each with a trailing separator
                // added so the recursive call can build its own .dat path.
                string[] pathes = Directory.GetDirectories(path);
                foreach (string item in pathes)
                {
                    if (!string.IsNullOrEmpty(item)) n.LoadNode(item + "\\");
                }
                pathes = Directory.GetFiles(path);
                foreach (string item in pathes)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        string nn = Path.GetDirectoryName(item);
                        nn = new DirectoryInfo(nn).Name;
                        // Skips the node's own .dat, whose name equals the directory name, and the
                        // file named Order; every other file loads as a leaf child.
                        if (nn != Path.GetFileNameWithoutExtension(item))
                            if (Path.GetFileNameWithoutExtension(item) != "Order")
                            {
                                n.LoadNode(item);
                            }
                    }
                }
            }
            else
            {
                UITreeNode n;
                if (node == null) n = New();
                else n = node;

                using (TreeLoader tl = new TreeLoader(path))
                {
                    n.LoadProps(tl);
                }
                if (MainTree != null)
                {
                    MainTree.GetImageIndex(n);
                }
                if (node == null) AddLoad(n);
            }
        }
        #region Serialize
        /// <summary>
        /// Writes each field as a named PROP item only when it differs from its default, so a
        /// loaded node keeps its default for any missing tag. Enabled is written only when false.
        /// Values and PropNames are not saved.
        /// </summary>
        public void SaveProps(TreeSaver ts)
        {
            if (NodeID != 0) ts.Write(new TreeIOItem() { Name = tagID, Value = NodeID.ToString(), Mode = TreeIOItem.PROP });
            if (!string.IsNullOrEmpty(nodeName)) ts.Write(new TreeIOItem() { Name = tagName, Value = nodeName, Mode = TreeIOItem.PROP });
            if (!string.IsNullOrEmpty(nodeInfo)) ts.Write(new TreeIOItem() { Name = tagInfo, Value = NodeInfo, Mode = TreeIOItem.PROP });
            if (NodeType != 0) ts.Write(new TreeIOItem() { Name = tagType, Value = NodeType.ToString(), Mode = TreeIOItem.PROP });
            if (!string.IsNullOrEmpty(NodeTextData)) ts.Write(new TreeIOItem() { Name = tagTextData, Value = NodeTextData, Mode = TreeIOItem.PROP });
            if (!string.IsNullOrEmpty(NodeListData)) ts.Write(new TreeIOItem() { Name = tagListData, Value = NodeListData, Mode = TreeIOItem.PROP });
            if (!string.IsNullOrEmpty(NodeCheckData)) ts.Write(new TreeIOItem() { Name = tagCheckData, Value = NodeCheckData, Mode = TreeIOItem.PROP });
            if (!Enabled) ts.Write(new TreeIOItem() { Name = tagEnabled, Value = Enabled.ToString(), Mode = TreeIOItem.PROP });
            if (IsFolder) ts.Write(new TreeIOItem() { Name = tagFolder, Value = IsFolder.ToString(), Mode = TreeIOItem.PROP });
            if (IsObject) ts.Write(new TreeIOItem() { Name = tagObject, Value = IsObject.ToString(), Mode = TreeIOItem.PROP });
            if (Checked) ts.Write(new TreeIOItem() { Name = tagChecked, Value = Checked.ToString(), Mode = TreeIOItem.PROP });
            if (Binding) ts.Write(new TreeIOItem() { Name = tagBinding, Value = Binding.ToString(), Mode = TreeIOItem.PROP });
            // Enums are stored by name, and LoadProps parses them back with Enum.TryParse.
            if (ListType != EListType.None) ts.Write(new TreeIOItem() { Name = tagListType, Value = ListType.ToString(), Mode = TreeIOItem.PROP });
            if (ValueType != EValueType.None) ts.Write(new TreeIOItem() { Name = tagValueType, Value = ValueType.ToString(), Mode = TreeIOItem.PROP });
            if (!string.IsNullOrEmpty(Value)) ts.Write(new TreeIOItem() { Name = tagValue, Value = Value, Mode = TreeIOItem.PROP });
            if (ValueID != 0) ts.Write(new TreeIOItem() { Name = tagValueID, Value = ValueID.ToString(), Mode = TreeIOItem.PROP });
            if (!string.IsNullOrEmpty(KeyValue)) ts.Write(new TreeIOItem() { Name = tagKeyValue, Value = KeyValue, Mode = TreeIOItem.PROP });
            if (KeyValueID != 0) ts.Write(new TreeIOItem() { Name = tagKeyValueID, Value = KeyValueID.ToString(), Mode = TreeIOItem.PROP });
            if (KeyID != 0) ts.Write(new TreeIOItem() { Name = tagKeyID, Value = KeyID.ToString(), Mode = TreeIOItem.PROP });
            if (KeyTyp != 0) ts.Write(new TreeIOItem() { Name = tagKeyTyp, Value = KeyTyp.ToString(), Mode = TreeIOItem.PROP });
            if (Typ != 0) ts.Write(new TreeIOItem() { Name = tagTyp, Value = Typ.ToString(), Mode = TreeIOItem.PROP });
            if (TypID != 0) ts.Write(new TreeIOItem() { Name = tagTypID, Value = TypID.ToString(), Mode = TreeIOItem.PROP });
            if (!string.IsNullOrEmpty(TableName)) ts.Write(new TreeIOItem() { Name = tagTableName, Value = TableName, Mode = TreeIOItem.PROP });
            if (ClientSrc) ts.Write(new TreeIOItem() { Name = tagClientSrc, Value = ClientSrc.ToString(), Mode = TreeIOItem.PROP });
            if (ServerSrc) ts.Write(new TreeIOItem() { Name = tagServerSrc, Value = ServerSrc.ToString(), Mode = TreeIOItem.PROP });
            if (NumID != 0) ts.Write(new TreeIOItem() { Name = tagNumID, Value = NumID.ToString(), Mode = TreeIOItem.PROP });
            if (ClassID != 0) ts.Write(new TreeIOItem() { Name = tagClassID, Value = ClassID.ToString(), Mode = TreeIOItem.PROP });
            if (EnumID != 0) ts.Write(new TreeIOItem() { Name = tagEnumID, Value = EnumID.ToString(), Mode = TreeIOItem.PROP });
            if (ItemID != 0) ts.Write(new TreeIOItem() { Name = tagItemID, Value = ItemID.ToString(), Mode = TreeIOItem.PROP });
            if (IDAsEnum) ts.Write(new TreeIOItem() { Name = tagIDAsEnum, Value = IDAsEnum.ToString(), Mode = TreeIOItem.PROP });
            if (IsStatic) ts.Write(new TreeIOItem() { Name = tagStatic, Value = IsStatic.ToString(), Mode = TreeIOItem.PROP });
            if (IsDynamic) ts.Write(new TreeIOItem() { Name = tagDynamic, Value = IsDynamic.ToString(), Mode = TreeIOItem.PROP });
        }


        /// <summary>
        /// Reads items until an END item or the end of the file. PROP items are applied by tag
        /// name; OBJECT items and unknown tags are skipped. A failed Enum.TryParse sets the enum to
        /// its zero value, because the out argument is always assigned.
        /// </summary>
        public void LoadProps(TreeLoader tl)
        {
            while (!tl.EndFile)
            {
                var t = tl.Read();
                switch (t.Mode)
                {
                    case TreeIOItem.END:
                        return;
                    case TreeIOItem.OBJECT:
                        break;
                    case TreeIOItem.PROP:
                        switch (t.Name)
                        {
                            case tagID:
                                NodeID = t.ReadInt64();
                                break;
                            case tagName:
                                NodeName = t.Value;
                                break;
                            case tagInfo:
                                NodeInfo = t.Value;
                                break;
                            case tagType:
                                NodeType = t.ReadInt32();
                                break;
                            case tagTextData:
                                NodeTextData = t.Value;
                                break;
                            case tagListData:
                                NodeListData = t.Value;
                                break;
                            case tagCheckData:
                                NodeCheckData = t.Value;
                                break;
                            case tagEnabled:
                                Enabled = t.ReadBool();
                                break;
                            case tagFolder:
                                IsFolder = t.ReadBool();
                                break;
                            case tagObject:
                                IsObject = t.ReadBool();
                                break;
                            case tagChecked:
                                Checked = t.ReadBool();
                                break;
                            case tagListType:
                                Enum.TryParse(t.ReadString(), out ListType);
                                break;
                            case tagValueType:
                                Enum.TryParse(t.ReadString(), out ValueType);
                                break;
                            case tagValue:
                                Value = t.ReadString();
                                break;
                            case tagValueID:
                                ValueID = t.ReadInt64();
                                break;
                            case tagKeyValue:
                                KeyValue = t.ReadString();
                                break;
                            case tagKeyValueID:
                                KeyValueID = t.ReadInt32();
                                break;
                            case tagKeyID:
                                KeyID = t.ReadInt64();
                                break;
                            case tagKeyTyp:
                                KeyTyp = t.ReadInt32();
                                break;
                            case tagTyp:
                                Typ = t.ReadInt32();
                                break;
                            case tagTypID:
                                TypID = t.ReadInt64();
                                break;
                            case tagTableName:
                                TableName = t.ReadString();
                                break;
                            case tagClientSrc:
                                ClientSrc = t.ReadBool();
                                break;
                            case tagServerSrc:
                                ServerSrc = t.ReadBool();
                                break;
                            case tagBinding:
                                Binding = t.ReadBool();
                                break;
                            case tagNumID:
                                NumID = t.ReadInt32();
                                break;
                            case tagClassID:
                                ClassID = t.ReadInt64();
                                break;
                            case tagEnumID:
                                EnumID = t.ReadInt64();
                                break;
                            case tagItemID:
                                ItemID = t.ReadInt32();
                                break;
                            case tagIDAsEnum:
                                IDAsEnum = t.ReadBool();
                                break;
                            case tagStatic:
                                IsStatic = t.ReadBool();
                                break;
                            case tagDynamic:
                                IsDynamic = t.ReadBool();
                                break;
                        }
                        break;
                }
            }
        }
        #endregion


        /// <summary>
        /// Removes the node and reinserts it one slot earlier, so it trades places with its
        /// previous sibling, then selects it again in MainTree. A node already at Index 0 does not
        /// move.
        /// </summary>
        public void MoveUp()
        {
            UITreeNode par = null;
            if (Parent != null) par = Parent;
            else if (treeList.Count > 0) par = treeList[0].Tree.Node;
            if (par != null)
            {
                int ind = Index;
                if (ind > 0)
                {
                    Remove();
                    par.Insert(ind - 1, this);
                    if (MainTree != null)
                        MainTree.SelectedNode = this;
                }
            }
        }

        /// <summary>
        /// Moves the node to position idx among its siblings; an idx past the end appends through
        /// Add. The index is applied after removal, so it counts positions in the list without this
        /// node. Example: moving index 0 to 2 in [A,B,C,D] gives [B,C,A,D].
        /// </summary>
        public void MoveTo(int idx)
        {
            if (Index != idx)
            {
                UITreeNode par = null;
                if (Parent != null) par = Parent;
                else if (MainTree != null) par = MainTree.Node;
                if (par != null)
                {
                    Remove();
                    if (idx >= par.Nodes.Count) par.Add(this);
                    else par.Insert(idx, this);

                }
            }
        }
        /// <summary>
        /// Removal shifts later siblings down, so inserting at ind + 1 lands past the old next
        /// sibling. Example: B at 1 in [A,B,C] is reinserted at 2, which equals the count and
        /// appends, giving [A,C,B].
        /// </summary>
        public void MoveDown()
        {
            UITreeNode par = null;
            if (Parent != null) par = Parent;
            else if (MainTree != null) par = MainTree.Node;
            if (par != null)
            {
                int ind = Index;
                if (ind < par.Nodes.Count - 1)
                {
                    Remove();
                    par.Insert(ind + 1, this);
                    if (MainTree != null)
                        MainTree.SelectedNode = this;
                }
            }
        }
        /// <summary>
        /// Deletes the node's saved directory recursively, and a file at that path if one exists,
        /// before unlinking and freeing the node. A root is refused and logged. After the direct
        /// removal here, Free's own Remove finds nothing left to remove.
        /// </summary>
        public void DeleteNode()
        {
            if (Parent == null)
            {
                Error.AddError("DeleteNode Parent = null");
                return;
            }
            if (SaveDir != "")
            {
                if (Directory.Exists(SaveDir))
                {
                    Utils.DeleteDir(SaveDir);
                }
                if (File.Exists(SaveDir)) File.Delete(SaveDir);
            }
            Parent.Nodes.Remove(this);
            Free();
        }

        /// <summary>
        /// Joins the child names other than nam, each followed by a newline, and leaves out every
        /// child named nam. Example: children A, B, C with nam B give A and C on separate lines.
        /// </summary>
        string getOrderWO(string nam)
        {
            string res = "";
            for (int i = 0; i < Nodes.Count; i++)
            {
                string s = Nodes[i].NodeName;
                if (s != nam) res += s + Environment.NewLine;
            }
            return res;
        }

        void saveOrderWO(UITreeNode namNode)
        {
        }
        public void RenameNode()
        {
            try
            {
                // Does nothing when the node's directory does not exist.
                if (!Directory.Exists(SaveDir))
                    return;
                if ((!IsFolder && !IsObject) || ListType != EListType.None)
                {
                    string v = SaveDir;
                    if (v.ToLower() == SaveDir.ToLower() && v != SaveDir)
                    {
                        string v2 = Utils.GetCurrAppDir() + Environment.TickCount + "\\";
                        if (!Directory.Exists(SaveDir))
                        {
                            Directory.Move(v, v2);
                            Directory.Move(v2, SaveDir);
                        }
                        else
                        {
                            Utils.DeleteDir(v);
                        }
                    }
                    else
                    {
                        if (Directory.Exists(v))
                        {
                            if (!Directory.Exists(SaveDir))
                            {
                                Directory.Move(v, SaveDir);
                                string old = new DirectoryInfo(v).Name;
                                if (File.Exists(SaveDir + old + ".dat")) File.Delete(SaveDir + old + ".dat");
                            }
                            else if (v != SaveDir)
                            {
                                // The old folder goes only when it is not the node's own folder.
                                Utils.DeleteDir(v);
                            }
                        }
                        else
                        {
                            Directory.CreateDirectory(SaveDir);
                        }
                    }
                    SaveNode();
                }
                else
                {
                    string v = SaveDir;
                    if (v != SaveDir)
                    {
                        try
                        {
                            File.Move(v, SaveDir);
                            SaveNode();
                        }
                        catch (Exception ex)
                        {
                            // A failed move is shown to the user in a message box, not logged.
                            UIMessage.Show(ex.Message, "Error", MessageBoxButtons.OK);
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Error.AddError(er);
            }

        }
        /// <summary>
        /// Deep copy: every node is a pool node filled from the original, and children are cloned
        /// recursively and attached with Add. The copy has its own Nodes list but no parent or tree
        /// until it is added somewhere. NodeID is copied, so clone and original share ids.
        /// </summary>
        public UITreeNode CloneNode()
        {
            UITreeNode res = CloneValues();
            foreach (UITreeNode n in Nodes)
            {
                var r = n.CloneNode();
                res.Add(r);
            }
            return res;
        }
        /// <summary>
        /// Same as CloneNode, except that each direct child's clone gets ClassID set to that
        /// child's NumID; deeper descendants keep their copied ClassID.
        /// </summary>
        public UITreeNode CloneNodeFromClass()
        {
            UITreeNode res = CloneValues();
            foreach (UITreeNode n in Nodes)
            {
                var r = n.CloneNode();
                r.ClassID = n.NumID;
                res.Add(r);
            }
            return res;
        }
        /// <summary>
        /// Copies values only: no children, parent, tree records, Checked, IsObject, Object, Tag or
        /// NodeData. The new node keeps the Enabled true that New gives it, and Values is shared
        /// with the original.
        /// </summary>
        public UITreeNode CloneValues()
        {
            UITreeNode res = New();
            res.NodeID = NodeID;
            res.nodeInfo = nodeInfo;
            res.NodeName = NodeName;
            res.NodeType = NodeType;
            res.NodeTextData = NodeTextData;
            res.NodeListData = NodeListData;
            res.NodeCheckData = NodeCheckData;
            res.ListType = ListType;
            res.IsFolder = IsFolder;
            res.Value = Value;
            res.ValueID = ValueID;
            res.KeyValue = KeyValue;
            res.KeyValueID = KeyValueID;
            res.KeyID = KeyID;
            res.KeyTyp = KeyTyp;
            res.Typ = Typ;
            res.TypID = TypID;
            res.TableName = TableName;
            res.ClientSrc = ClientSrc;
            res.ServerSrc = ServerSrc;
            res.NumID = NumID;
            res.ClassID = ClassID;
            res.EnumID = EnumID;
            res.ItemID = ItemID;
            res.IDAsEnum = IDAsEnum;
            res.IsStatic = IsStatic;
            res.IsDynamic = IsDynamic;
            res.Values = Values;

            res.ImageIndex = ImageIndex;
            return res;
        }

        /// <summary>
        /// Rebuilds a node and its subtree from the text form Serialize writes. The node is
        /// registered with tree first, so Add passes the tree on to each child and Expand or
        /// Collapse finds a record. Expansion runs after the children are added, because Expand
        /// changes only a node that has children. ListType is read as an int here, while SaveProps
        /// stores it by name.
        /// </summary>
        public static UITreeNode Deserialize(SkinReadItem sr, UITree tree)
        {
            UITreeNode res = New();
            res.SetTree(tree);
            res.NodeID = sr.ReadInt64(tagID);
            if (sr.Exists(tagName)) res.NodeName = sr.ReadString(tagName);
            if (sr.Exists(tagInfo)) res.NodeInfo = sr.ReadString(tagInfo);
            if (sr.Exists(tagType)) res.NodeType = sr.ReadInt32(tagType);
            if (sr.Exists(tagListType)) res.ListType = (EListType)sr.ReadInt32(tagListType);

            if (sr.Exists(tagEnabled)) res.Enabled = sr.ReadBool(tagEnabled);
            if (sr.Exists(tagNumID)) res.NumID = sr.ReadInt32(tagNumID);

            bool expanded = sr.ReadBool(tagExpanded);
            res.Checked = sr.ReadBool(tagChecked);

            SkinReadItem r = sr.ReadObject(tagNodes);

            if (r != null && r.Fields != null)
            {
                // Children are attached in the order the Fields collection returns them.
                foreach (SkinReadItem n in r.Fields.Values)
                {
                    var node = Deserialize(n, tree);
                    res.Add(node);
                }
            }

            if (tree != null)
            {
                tree.GetImageIndex(res);
                if (expanded) res.Expand(tree);
                else res.Collapse(tree);

            }
            return res;
        }
        /// <summary>
        /// Writes a folder skeleton in the same object layout as Serialize. The object tag is the
        /// first word of the name, an underscore and NodeID, so 'Main window' with id 42 gives
        /// Main_42. Info is written only for type-1 nodes and NumID only when positive. A child is
        /// written when it has type 1, or type 3 or 6 under a type-1 parent; any other child is
        /// skipped together with its subtree.
        /// </summary>
        public void SerializeFolders(SkinStringWriter sw, string ws, string tag_name = "")
        {
            string wsl = ws + "  ";
            string wsl1 = wsl + "  ";
            string nam = NodeName + "_" + NodeID.ToString();
            if (NodeName.Contains(" ")) nam = NodeName.Substring(0, NodeName.IndexOf(" ")) + "_" + NodeID.ToString();
            sw.WriteObject(ws, tag_name != "" ? tag_name : nam);
            sw.WriteField(wsl, tagID, NodeID);
            if (!string.IsNullOrEmpty(NodeName)) sw.WriteField(wsl, tagName, NodeName);
            if (NodeType == 1) if (!string.IsNullOrEmpty(NodeInfo)) sw.WriteField(wsl, tagInfo, NodeInfo);
            if (NumID > 0) sw.WriteField(wsl, tagNumID, NumID);
            if (NodeType != 0) sw.WriteField(wsl, tagType, NodeType);

            if (Nodes.Count > 0)
            {
                sw.WriteObject(wsl, tagNodes);
                for (int i = 0; i < Nodes.Count; i++)
                {
                    if ((Nodes[i].NodeType == 1 || (NodeType == 1 && Nodes[i].NodeType == 3)) || (NodeType == 1 && Nodes[i].NodeType == 6)) Nodes[i].SerializeFolders(sw, wsl1);
                }
                sw.WriteEndObject(wsl, tagNodes);
            }
            sw.WriteEndObject(ws, tag_name != "" ? tag_name : nam);
        }

        /// <summary>
        /// Serializes the whole subtree with no indent and returns the text, with the object tag
        /// built from the name and id.
        /// </summary>
        public string SaveNodeToString()
        {
            using (var sw = new SkinStringWriter())
            {
                var ws = "";
                Serialize(sw, ws);
                return sw.ToString();

            }
        }

        /// <summary>
        /// Writes this node as a named object with indented fields, then a nested Nodes object
        /// holding each child that has a name, recursing two indent steps deeper. Flags are written
        /// only when they differ from their defaults. Expanded reflects IsExpanded in MainTree, so
        /// a node under a collapsed ancestor is saved as not expanded.
        /// </summary>
        public void Serialize(SkinStringWriter sw, string ws, string tag_name = "")
        {
            string wsl = ws + "  ";
            string wsl1 = wsl + "  ";

            string nam = NodeName + "_" + NodeID.ToString();
            if (NodeName.Contains(" ")) nam = NodeName.Substring(0, NodeName.IndexOf(" ")) + "_" + NodeID.ToString();
            sw.WriteObject(ws, tag_name != "" ? tag_name : nam);
            sw.WriteField(wsl, tagID, NodeID);
            if (!string.IsNullOrEmpty(NodeName)) sw.WriteField(wsl, tagName, NodeName);
            if (!string.IsNullOrEmpty(NodeInfo)) sw.WriteField(wsl, tagInfo, NodeInfo);
            if (!Enabled) sw.WriteField(wsl, tagEnabled, Enabled);
            if (Checked) sw.WriteField(wsl, tagChecked, Checked);
            if (IsExpanded(MainTree)) sw.WriteField(wsl, tagExpanded, IsExpanded(MainTree));
            if (NodeType != 0) sw.WriteField(wsl, tagType, NodeType);
            if (NumID != 0) sw.WriteField(wsl, tagNumID, NumID);
            if (NodeType != 0) if (ListType != EListType.None) sw.WriteField(wsl, tagListType, (int)ListType);

            if (Nodes.Count > 0)
            {
                sw.WriteObject(wsl, tagNodes);
                for (int i = 0; i < Nodes.Count; i++)
                {
                    if (Nodes[i].NodeName != null) Nodes[i].Serialize(sw, wsl1);
                }
                sw.WriteEndObject(wsl, tagNodes);
            }
            sw.WriteEndObject(ws, tag_name != "" ? tag_name : nam);
        }

        /// <summary>
        /// Like Serialize, but it recurses only into children whose NodeType is in nodeTypes. An
        /// empty list writes an empty Nodes object, and a filtered-out child drops its whole
        /// subtree. The node this is called on is written whatever its own type.
        /// </summary>
        public void SerializeByNodeTypes(SkinStringWriter sw, string ws, string tag_name = "", params int[] nodeTypes)
        {
            string wsl = ws + "  ";
            string wsl1 = wsl + "  ";

            string nam = NodeName + "_" + NodeID.ToString();
            if (NodeName.Contains(" ")) nam = NodeName.Substring(0, NodeName.IndexOf(" ")) + "_" + NodeID.ToString();
            sw.WriteObject(ws, tag_name != "" ? tag_name : nam);
            sw.WriteField(wsl, tagID, NodeID);
            if (!string.IsNullOrEmpty(NodeName)) sw.WriteField(wsl, tagName, NodeName);
            if (!string.IsNullOrEmpty(NodeInfo)) sw.WriteField(wsl, tagInfo, NodeInfo);
            if (!Enabled) sw.WriteField(wsl, tagEnabled, Enabled);
            if (Checked) sw.WriteField(wsl, tagChecked, Checked);
            if (IsExpanded(MainTree)) sw.WriteField(wsl, tagExpanded, IsExpanded(MainTree));
            if (NodeType != 0) sw.WriteField(wsl, tagType, NodeType);
            if (NumID != 0) sw.WriteField(wsl, tagNumID, NumID);
            if (NodeType != 0) if (ListType != EListType.None) sw.WriteField(wsl, tagListType, (int)ListType);

            if (Nodes.Count > 0)
            {
                sw.WriteObject(wsl, tagNodes);
                for (int i = 0; i < Nodes.Count; i++)
                {
                    if (Nodes[i].NodeName != null)
                    {
                        if (nodeTypes != null && nodeTypes.Contains(Nodes[i].NodeType))
                            Nodes[i].SerializeByNodeTypes(sw, wsl1, "", nodeTypes);
                    }
                }
                sw.WriteEndObject(wsl, tagNodes);
            }
            sw.WriteEndObject(ws, tag_name != "" ? tag_name : nam);
        }

        #endregion
        /// <summary>
        /// Index of the back icon for list-typed nodes in DrawNode; -1 means ImageIndex is used,
        /// and Clear restores -1.
        /// </summary>
        public int KeyImageIndex = -1;

        /// <summary>
        /// One NodeTreeItem for each tree showing this node, holding that tree's level, row number
        /// and expansion flag. The first entry defines MainTree, and lookups scan the list by tree
        /// reference.
        /// </summary>
        public List<NodeTreeItem> treeList = new List<NodeTreeItem>();
        /// <summary>
        /// Tag names shared by the .dat format (SaveProps and LoadProps) and the text format
        /// (Serialize and Deserialize). They are const so LoadProps can switch on them, and
        /// renaming one stops files already written from being read.
        /// </summary>
        private const string tagID = "ID";
        private const string tagName = "Name";
        private const string tagInfo = "Info";
        private const string tagType = "Type";
        private const string tagTextData = "TextData";
        private const string tagListData = "ListData";
        private const string tagCheckData = "CheckData";
        private const string tagEnabled = "Enabled";
        private const string tagFolder = "Folder";
        private const string tagObject = "Object";
        private const string tagChecked = "Checked";
        private const string tagListType = "ListType";

        private const string tagClassID = "ClassID";
        private const string tagEnumID = "EnumID";
        private const string tagItemID = "ItemID";
        private const string tagIDAsEnum = "IDAsEnum";

        private const string tagValue = "Value";
        private const string tagValueID = "ValueID";
        private const string tagKeyValue = "KeyValue";
        private const string tagKeyValueID = "KeyValueID";
        private const string tagKeyID = "KeyID";
        private const string tagKeyTyp = "KeyTyp";
        private const string tagTyp = "Typ";
        private const string tagTypID = "TypID";
        private const string tagTableName = "TableName";
        private const string tagClientSrc = "ClientSrc";
        private const string tagServerSrc = "ServerSrc";

        private const string tagValueType = "ValueType";
        private const string tagValues = "Values";

        private const string tagNumID = "NumID";
        private const string tagBinding = "Binding";

        private const string tagStatic = "Static";
        private const string tagDynamic = "Dynamic";
    }
}
