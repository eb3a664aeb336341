/*
 * Presents a UITree as a flat list box: each item is stored as the Tag of a top-level node, and
 * the node's NodeName is the item's ToString() text. UIListBoxItems is the IList view over
 * tree.Nodes that callers use to add, find and remove items; it calls CalcAll on the tree after
 * adding, inserting, removing, renaming or clearing. SkinListBoxEnum walks a node array and yields
 * each node's Tag. UIListBox turns the tree's after-select callback into a SelectedIndexChanged
 * event and exposes the selection as an index or as an item. Every lookup compares items by
 * reference, never with Equals.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace UI
{
    ///<summary>UISkinListBox</summary>
    public class UIListBox : UITree
    {
        ///<summary>UIListBoxItems</summary>
        public class UIListBoxItems : IList
        {
            #region [Fields]

            /// <summary>
            /// The list box that owns this view; every member reads and writes its Nodes, so the
            /// view holds no items of its own.
            /// </summary>
            private UITree tree;

            #endregion

            #region [Constructor]

            ///<summary>UIListBoxItems(UITree)</summary>
            ///<param name="tr">tr</param>
            public UIListBoxItems(UITree tr)
            {
                this.tree = tr;
            }

            #endregion

            #region [Methods]

            #region [Public]

            ///<summary>Contains(object)</summary>
            ///<param name="value">obj</param>
            ///<returns>result</returns>
            public bool Contains(object value)
            {
                // Linear search; == on object compares references, so an equal but distinct
                // object, or a second boxed copy of the same number, is not found.
                for (Int32 i = 0; i < this.tree.Nodes.Count; i++)
                {
                    if (this.tree.Nodes[i].Tag == value)
                    {
                        return true;
                    }
                }
                return false;
            }
            ///<summary>ContainsName(string)</summary>
            ///<param name="value">value</param>
            ///<returns>result</returns>
            public bool ContainsName(string value)
            {
                // Compares display text with string ==, an ordinal value comparison, so two
                // different objects with the same ToString() text both match here.
                for (Int32 i = 0; i < this.tree.Nodes.Count; i++)
                {
                    if (this.tree.Nodes[i].NodeName == value)
                    {
                        return true;
                    }
                }
                return false;
            }
            ///<summary>Clear()</summary>
            public void Clear()
            {
                // Empties the tree first and only then calls CalcAll on it, the same order that
                // every mutating method here keeps.
                this.tree.Clear();
                this.tree.CalcAll();
            }
            ///<summary>IndexOf(object)</summary>
            ///<param name="value">value</param>
            ///<returns>found index</returns>
            public int IndexOf(object value)
            {
                // Uses the same reference match as Contains and returns the first matching
                // position, so later duplicates are never reported; returns -1 when nothing
                // matches.
                for (Int32 i = 0; i < this.tree.Nodes.Count; i++)
                {
                    if (this.tree.Nodes[i].Tag == value)
                    {
                        return i;
                    }
                }
                return -1;
            }
            ///<summary>Add(object)</summary>
            ///<param name="obj">obj</param>
            public int Add(object obj)
            {
                // A null obj throws NullReferenceException at obj.ToString() before any node is
                // added; the explicit IList.Add below skips null instead.
                this.tree.Node.Add(
                    new UITreeNode()
                    {
                        Tag = obj,
                        NodeName = obj.ToString()
                    }
                    );
                this.tree.CalcAll();
                // Reports the last position in Nodes as the new item's index; for example, adding
                // to a list of 3 items returns 3.
                return this.tree.Nodes.Count - 1;
            }
            ///<summary>AddNode(object)</summary>
            ///<param name="obj">obj</param>
            public UITreeNode AddNode(object obj)
            {
                // Works like Add but returns the created node, so the caller can change it
                // further; NodeName is fixed from ToString() at this moment.
                UITreeNode t = new UITreeNode()
                {
                    Tag = obj,
                    NodeName = obj.ToString()
                };
                this.tree.Node.Add(t);
                this.tree.CalcAll();
                return t;
            }
            ///<summary>Add(object)</summary>
            ///<param name="obj">obj</param>
            int IList.Add(object obj)
            {
                // A null item adds nothing, but the return value is still Nodes.Count - 1: -1 on
                // an empty list, otherwise the index of the existing last item.
                if (obj != null)
                {
                    this.tree.Node.Add(
                        new UITreeNode()
                        {
                            Tag = obj,
                            NodeName = obj.ToString()
                        }
                        );
                    this.tree.CalcAll();
                }

                return this.tree.Nodes.Count - 1;
            }
            ///<summary>Update(object)</summary>
            ///<param name="obj">obj</param>
            public void Update(object obj)
            {
                for (Int32 i = 0; i < this.tree.Nodes.Count; i++)
                {
                    // Renames only the first node that holds this exact reference; call this after
                    // an item's state changes so its display text follows its new ToString().
                    if (this.tree.Nodes[i].Tag != null && this.tree.Nodes[i].Tag == obj)
                    {
                        this.tree.Nodes[i].NodeName = obj.ToString();
                        this.tree.CalcAll();
                        break;
                    }
                }
            }
            ///<summary>Insert(int,object)</summary>
            ///<param name="idx">index</param>
            ///<param name="obj">value</param>
            public void Insert(int idx, object obj)
            {
                // idx is passed straight to Node.Insert with no range check here, and a null obj
                // throws at ToString() while the node is being built.
                this.tree.Node.Insert(idx, new UITreeNode()
                {
                    Tag = obj,
                    NodeName = obj.ToString()
                });
                this.tree.CalcAll();
            }
            ///<summary>Remove(object)</summary>
            ///<param name="value">value</param>
            public void Remove(object value)
            {
                for (Int32 i = 0; i < this.tree.Nodes.Count; i++)
                {
                    // Removes only the first node whose Tag is this reference; an unknown or null
                    // value leaves the list unchanged.
                    if (this.tree.Nodes[i].Tag != null && this.tree.Nodes[i].Tag == value)
                    {
                        this.tree.Nodes[i].Remove();
                        this.tree.CalcAll();
                        break;
                    }
                }
            }
            ///<summary>RemoveAt(int)</summary>
            ///<param name="index">index</param>
            public void RemoveAt(int index)
            {
                // The loop stops only when i reaches index, so a negative index, or one at or past
                // Count, removes nothing and throws nothing.
                for (Int32 i = 0; i < this.tree.Nodes.Count; i++)
                {
                    if (i == index)
                    {
                        tree.Nodes[i].Remove();
                        this.tree.CalcAll();
                        break;
                    }
                }
            }

            #endregion

            #endregion

            #region [Properties]

            ///<summary>this[int]</summary>
            ///<param name="index">index</param>
            ///<returns>object</returns>
            public object this[int index]
            {
                get
                {
                    // An out-of-range index returns null instead of throwing, so a null result can
                    // mean either a missing index or a stored null item.
                    for (Int32 i = 0; i < this.tree.Nodes.Count; i++)
                    {
                        if (i == index)
                        {
                            return this.tree.Nodes[i].Tag;
                        }
                    }
                    return null;
                }
                set
                {
                    for (Int32 i = 0; i < this.tree.Nodes.Count; i++)
                    {
                        if (i == index)
                        {
                            // Replaces only Tag: NodeName keeps the old text until Update is
                            // called with the new object, and CalcAll is not called.
                            this.tree.Nodes[i].Tag = value;
                            break;
                        }
                    }
                }
            }

            #region [IEnumerator property members]

            ///<summary>IsReadOnly</summary>
            ///<returns>result</returns>
            public bool IsReadOnly { get; private set; }
            ///<summary> IList.IsFixedSize</summary>
            ///<returns>result</returns>
            public bool IsFixedSize { get; private set; }

            #endregion

            #endregion

            #region [IEnumerator Members]

            ///<summary>GetEnumerator(int)</summary>
            ///<param name="stateMask">stateMask</param>
            ///<returns>result</returns>
            public IEnumerator GetEnumerator(int stateMask)
            {
                // Builds the same kind of enumerator as the parameterless overload, over the array
                // that Nodes.ToArray() returns.
                return new SkinListBoxEnum(this.tree.Nodes.ToArray());
            }
            ///<summary>CopyTo(Array,int)</summary>
            ///<param name="array">array</param>
            ///<param name="index">index</param>
            public void CopyTo(Array array, int index)
            {
                // Writes Tags, not nodes, into array from slot index onward; with 3 items and
                // index 2 it fills slots 2 to 4, and Array.SetValue throws if the array is too
                // short.
                for (Int32 i = 0; i < this.tree.Nodes.Count; i++)
                {
                    array.SetValue(this.tree.Nodes[i].Tag, index + i);
                }
            }
            ///<summary>Count</summary>
            ///<returns>result</returns>
            public Int32 Count { get { return this.tree.Nodes.Count; } }
            ///<summary>SyncRoot</summary>
            ///<returns>result</returns>
            public object SyncRoot { get; private set; }
            ///<summary>IsSynchronized</summary>
            ///<returns>result</returns>
            public bool IsSynchronized { get; private set; }
            ///<summary>GetEnumerator()</summary>
            ///<returns>result</returns>
            public IEnumerator GetEnumerator()
            {
                // foreach over Items yields the stored objects, because SkinListBoxEnum returns
                // each node's Tag.
                return new SkinListBoxEnum(this.tree.Nodes.ToArray());
            }

            #endregion
        }

        ///<summary>SkinListBoxEnum</summary>
        public class SkinListBoxEnum : IEnumerator
        {
            ///<summary>listNode</summary>
            public UITreeNode[] listNode;

            /// <summary>
            /// -1 means before the first element, so MoveNext must be called before Current is
            /// read.
            /// </summary>
            private int position = -1;

            ///<summary>SkinListBoxEnum(UITreeNode[])</summary>
            ///<param name="list">list</param>
            public SkinListBoxEnum(UITreeNode[] list)
            {
                this.listNode = list;
            }

            ///<summary>MoveNext()</summary>
            ///<returns>result</returns>
            public bool MoveNext()
            {
                position++;
                // position keeps growing on calls past the end, so MoveNext stays false until
                // Reset is called.
                return (position < listNode.Length);
            }

            ///<summary>Reset()</summary>
            public void Reset()
            {
                position = -1;
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            ///<summary>Current</summary>
            ///<returns>tag of the current node</returns>
            public object Current
            {
                get
                {
                    try
                    {
                        // Reading before the first MoveNext (position -1) or after the end
                        // (position equal to Length) raises IndexOutOfRangeException, which is
                        // turned into the InvalidOperationException that IEnumerator requires.
                        return listNode[position].Tag;
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }


        #region [Events]

        ///<summary>SelectedIndexChanged</summary>
        [Category("CatBehavior")]
        [Description("selectedIndexChangedEventDescr")]
        public event System.EventHandler SelectedIndexChanged
        {
            // Handlers are kept in the component's Events list under a static key, so each list
            // box keeps its own handlers without a delegate field.
            add { Events.AddHandler(EVENT_SELECTEDINDEXCHANGED, value); }
            remove { Events.RemoveHandler(EVENT_SELECTEDINDEXCHANGED, value); }
        }

        #endregion

        #region [Fields]

        /// <summary>
        /// A single key object shared by all instances; it only names the slot in each instance's
        /// Events list.
        /// </summary>
        private static readonly object EVENT_SELECTEDINDEXCHANGED = new object();

        ///<summary>Items</summary>
        public UIListBoxItems Items;

        #endregion

        #region [Constructor]


        ///<summary>UISkinListBox</summary>
        public UIListBox()
        {
            // Items wraps this same control, so Items and the selection properties work on the
            // same Nodes.
            this.Items = new UIListBoxItems(this);
            // Routes the tree's after-select callback to onAfterSelect, which raises
            // SelectedIndexChanged.
            OnAfterSelect = onAfterSelect;
        }

        #endregion

        #region [Methods]

        #region [Events]
        private void onAfterSelect(UITreeNode node)
        {
            var handler = (EventHandler)this.Events[EVENT_SELECTEDINDEXCHANGED];
            // Handlers receive the selected item (node.Tag) as sender, not the list box; when
            // nobody has subscribed, nothing is raised.
            if (handler != null) handler(node.Tag, EventArgs.Empty);
        }
        #endregion

        #endregion

        #region [Props]

        ///<summary>SelectedIndex</summary>
        ///<returns>selected index</returns>
        [Browsable(false)]
        public int SelectedIndex
        {
            get
            {
                // Searches the top-level Nodes for SelectedNode by reference; with no selection,
                // or a selected node outside Nodes, the result is -1.
                for (Int32 i = 0; i < this.Nodes.Count; i++)
                {
                    if (this.SelectedNode == this.Nodes[i])
                    {
                        return i;
                    }
                }
                return -1;
            }
            set
            {
                // Only a value from 0 to Count - 1 selects a node; -1 or any other out-of-range
                // value leaves the current selection as it is, so this setter cannot clear it.
                for (Int32 i = 0; i < this.Nodes.Count; i++)
                {
                    if (i == value)
                    {
                        this.SelectedNode = this.Nodes[i];
                        this.CalcAll();
                        break;
                    }
                }
            }
        }
        ///<summary>SelectedItem</summary>
        ///<returns>selected object</returns>
        [Browsable(false)]
        public object SelectedItem
        {
            get
            {
                // Returns null both when nothing is selected and when the selected item itself is
                // null.
                if (SelectedNode != null)
                    return SelectedNode.Tag;

                return null;
            }
            set
            {
                // Selects the first node whose Tag is the same reference as value; an unknown
                // value changes nothing.
                foreach (var node in this.Nodes)
                {
                    if (node.Tag == value)
                    {
                        this.SelectedNode = node;
                        this.CalcAll();
                        break;
                    }
                }
            }
        }


        #endregion
    }
}
