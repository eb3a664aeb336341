/*
 * Runs the UI library's controls and helpers through xUnit tests, mostly by sending window
 * messages to live controls and then checking the state that results. Small helpers build named
 * tree nodes, pack mouse coordinates, send presses and key-downs, pump the message queue and read
 * rendered pixels, and each test combines them with the control under test. The tree, list box,
 * combo box and its popup are checked for hit-testing, checking, selection, scrolling and search.
 * Tree nodes are checked for editing, check propagation, pooling and saving, and the text, skin
 * and file formats for round trips.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UI;
using Xunit;

// Windows Forms and the shared node pools want one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds its controls in code and drives most of them through their window procedures,
/// so the asserts see what real input would cause.
/// </summary>
public class UITests
{
    /// <summary>
    /// Builds a node through UITreeNode.New rather than a constructor and sets only its name, so
    /// every other field keeps the value New gives it.
    /// </summary>
    internal static UITreeNode node(string name)
    {
        var n = UITreeNode.New();
        n.NodeName = name;
        return n;
    }

    /// <summary>
    /// Packs a point the way mouse messages carry it, with y in the high 16 bits and x in the low
    /// 16: point(3, 10) gives (10 &lt;&lt; 16) | 3 = 655363.
    /// </summary>
    static IntPtr point(int x, int y) { return (IntPtr)((y << 16) | x); }

    /// <summary>
    /// A left press and release at x, y, delivered to the control's window procedure.
    /// </summary>
    internal static void click(Control c, int x, int y)
    {
        // SendMessage runs the control's handler before it returns, so a test can assert right
        // after click; the wParam of 1 marks the left button as held during the press.
        Win32.SendMessage(c.Handle, 0x0201, (IntPtr)1, point(x, y));
        Win32.SendMessage(c.Handle, 0x0202, IntPtr.Zero, point(x, y));
    }

    /// <summary>
    /// Lets the windows of the test thread handle what the X server sent them.
    /// </summary>
    static void pumpMessages()
    {
        // Ten rounds of DoEvents with a 20 ms pause give about 200 ms for moves and repaints to
        // arrive and be handled before a test asserts.
        for (int i = 0; i < 10; i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
    }

    static bool key(Control c, Keys k)
    {
        // Builds a key-down message (0x0100) and hands it to PreProcessMessage, as the message
        // loop would before dispatch; the result tells whether the control took the key.
        var m = Message.Create(c.Handle, 0x0100, (IntPtr)k, IntPtr.Zero);
        return c.PreProcessMessage(ref m);
    }

    static string[] names(UITree tree)
    {
        // UIListBox is passed here too, so it is accepted wherever a UITree is expected; the order
        // is that of tree.Nodes, which the popup's search narrows.
        return tree.Nodes.Select(n => n.NodeName).ToArray();
    }

    static UITree newTree()
    {
        // The check and plus boxes get blank bitmaps of 16 and 9 pixels, and those sizes set where
        // the first test expects each box to start along a row.
        return new UITree
        {
            Width = 200, Height = 200, ShowCheck = true, ShowPlusMinus = true,
            CheckBGImage = new Bitmap(16, 16), CheckFullImage = new Bitmap(16, 16),
            PlusImage = new Bitmap(9, 9), MinusImage = new Bitmap(9, 9)
        };
    }

    [Fact]
    public void Tree_ExpandsChecksAndSelectsRowsUnderTheMouse()
    {
        // Two top rows, folder and last, with a and b inside the collapsed folder; CalcAll runs
        // once all nodes are in place, before any hit test.
        var tree = newTree();
        var folder = node("folder");
        folder.IsFolder = true;
        var a = node("a");
        var b = node("b");
        var last = node("last");
        tree.Node.Add(folder);
        folder.Add(a);
        folder.Add(b);
        tree.Node.Add(last);
        tree.CalcAll();

        // Rows start 5 px down and are RowHeight (20) high; a collapsed folder hides its children.
        Assert.Same(folder, tree.GetNodeAt(50, 6));
        Assert.Same(last, tree.GetNodeAt(50, 26));
        // y 46 would be a third row, but only two rows show; y 2 lies above the first row's top at
        // 5.
        Assert.Null(tree.GetNodeAt(50, 46));
        Assert.Null(tree.GetNodeAt(50, 2));

        UITreeNode expanded = null, checkedNode = null, clicked = null;
        tree.OnNodeExpanded = n => expanded = n;
        tree.OnCheckNode = n => checkedNode = n;
        tree.OnNodeClick = n => clicked = n;

        // x 3 is in the plus box of the folder's row (y 5 to 24), so the press expands it: rows
        // become folder, a, b and last at 5, 25, 45 and 65, four open in all.
        click(tree, 3, 10);
        Assert.Same(folder, expanded);
        Assert.Same(a, tree.GetNodeAt(50, 26));
        Assert.Same(last, tree.GetNodeAt(50, 66));
        Assert.Equal(4, tree.OpenedNodesCount);

        // The check box follows the plus box: a folder passes its state down.
        click(tree, 12, 10);
        Assert.Same(folder, checkedNode);
        // Checking the folder checks both children, and a check-box press neither selects the row
        // nor fires OnNodeClick.
        Assert.True(folder.Checked && a.Checked && b.Checked);
        Assert.Null(tree.SelectedNode);
        Assert.Null(clicked);

        // a is one level in: its check box starts at 16 + 9.
        click(tree, 30, 30);
        // a's row spans y 25 to 44; unchecking it also clears the folder, since its children are
        // no longer all checked.
        Assert.Same(a, checkedNode);
        Assert.False(a.Checked);
        Assert.False(folder.Checked);

        // The veto returns false for b only, so the press on b's check box leaves b checked and
        // counts as a row click instead, selecting b and firing OnNodeClick.
        tree.OnCheckCkeckingNode = n => n != b;
        click(tree, 30, 50);
        Assert.True(b.Checked);
        Assert.Same(b, tree.SelectedNode);
        Assert.Same(b, clicked);

        // A second press on the plus box collapses the folder, so last moves back to the second
        // row and two rows stay open.
        click(tree, 3, 10);
        Assert.Same(last, tree.GetNodeAt(50, 26));
        Assert.Equal(2, tree.OpenedNodesCount);

        // With IsMouseHover set, a plain mouse move (0x0200) over the first row selects it without
        // any press.
        tree.IsMouseHover = true;
        Win32.SendMessage(tree.Handle, 0x0200, IntPtr.Zero, point(50, 8));
        Assert.Same(folder, tree.SelectedNode);

        // Clear empties the tree and its selection but does not free the nodes: folder still
        // reports Use, unlike after Free.
        tree.Clear();
        Assert.Empty(tree.Nodes);
        Assert.Null(tree.SelectedNode);
        Assert.Null(tree.GetNodeAt(50, 6));
        Assert.True(folder.Use);
    }

    [Fact]
    public void Tree_KeysAndWheelKeepTheSelectionInView()
    {
        var tree = newTree();
        // Twenty rows of 20 px cannot fit in 100 px, so the tree needs a scroll bar.
        tree.Height = 100;
        for (int i = 0; i < 20; i++) tree.Node.Add(node("n" + i));
        tree.CalcAll();
        Assert.True(tree.HasScroll);

        // With nothing selected, Up selects the first row and reports the key as handled.
        Assert.True(key(tree, Keys.Up));
        Assert.Equal("n0", tree.SelectedNode.NodeName);
        for (int i = 0; i < 9; i++) key(tree, Keys.Down);
        Assert.Equal("n9", tree.SelectedNode.NodeName);
        // n9's row starts at y 185 before scrolling, so finding it at y 90 shows the view scrolled
        // to keep the selection in sight.
        Assert.Same(tree.SelectedNode, tree.GetNodeAt(50, 90));

        // SelectNextNode stops at the last row, and the view sits at its lowest: ScrollDelta = 100
        // - (20 rows × 20 + 4) = -304.
        for (int i = 0; i < 30; i++) tree.SelectNextNode();
        Assert.Equal("n19", tree.SelectedNode.NodeName);
        Assert.Equal(100 - (20 * 20 + 4), tree.ScrollDelta);

        // A wheel turn of +120 in the high word of wParam (0x020A) scrolls up by one 20 px row,
        // from -304 to -284; thirty more turns stop at 0 rather than pass it.
        Win32.SendMessage(tree.Handle, 0x020A, (IntPtr)(120 << 16), point(50, 50));
        Assert.Equal(100 - (20 * 20 + 4) + 20, tree.ScrollDelta);
        for (int i = 0; i < 30; i++) Win32.SendMessage(tree.Handle, 0x020A, (IntPtr)(120 << 16), point(50, 50));
        Assert.Equal(0, tree.ScrollDelta);

        // SelectPriorNode moves from n19 to n18 even though the wheel has scrolled n19 out of
        // view.
        tree.SelectPriorNode();
        Assert.Equal("n18", tree.SelectedNode.NodeName);
        // A letter is no navigation key, so PreProcessMessage returns false.
        Assert.False(key(tree, Keys.A));
    }

    [Fact]
    public void ListBox_ItemsAndSelection()
    {
        var list = new UIListBox { Width = 100, Height = 100 };
        object sender = null;
        // The handler keeps its sender, which the asserts below expect to be the selected item
        // itself rather than the list.
        list.SelectedIndexChanged += (s, e) => sender = s;
        string one = "one", two = "two", three = "three";
        // Add returns the new item's index, Insert shifts later items down, and names shows each
        // string listed under its own text.
        Assert.Equal(0, list.Items.Add(one));
        Assert.Equal(1, list.Items.Add(three));
        list.Items.Insert(1, two);
        Assert.Equal(new[] { "one", "two", "three" }, names(list));
        Assert.Equal(1, list.Items.IndexOf(two));
        Assert.True(list.Items.Contains(three));

        Assert.Equal(-1, list.SelectedIndex);
        list.SelectedIndex = 2;
        Assert.Same(three, list.SelectedItem);
        Assert.Same(three, sender);
        // An index past the end is ignored, and the selection stays at 2.
        list.SelectedIndex = 7;
        Assert.Equal(2, list.SelectedIndex);
        list.SelectedItem = one;
        Assert.Equal(0, list.SelectedIndex);
        Assert.Same(one, sender);

        // y 30 is in the second row, 25 to 44, so the press selects "two".
        click(list, 50, 30);
        Assert.Same(two, list.SelectedItem);

        list.Items.Remove(two);
        // RemoveAt with index 5 past the end leaves the list as it was.
        list.Items.RemoveAt(5);
        Assert.Equal(new[] { "one", "three" }, names(list));
        Assert.Equal(new object[] { one, three }, list.Items.Cast<object>().ToArray());
        list.Items.Clear();
        Assert.Equal(0, list.Items.Count);
        // Clear also drops the selection.
        Assert.Null(list.SelectedItem);
    }

    static UIComboBox comboOnForm(params string[] items)
    {
        // The combo lives on a shown form so it has a window and a screen position for its popup;
        // the form stays open, and each caller disposes it through FindForm in a finally block.
        var form = new Form();
        var combo = new UIComboBox { Width = 150 };
        form.Controls.Add(combo);
        form.Show();
        foreach (var s in items) combo.Nodes.Add(node(s));
        return combo;
    }

    [Fact]
    public void ComboBox_SelectsAndPicksFromItsPopup()
    {
        var combo = comboOnForm("a", "b", "c");
        // The index starts at 0 while SelectedName is still empty; an explicit selection sets both
        // the name and the Text.
        Assert.Equal(0, combo.SelectedIndex);
        Assert.Equal("", combo.SelectedName);
        combo.SelectedIndex = 1;
        Assert.Equal("b", combo.SelectedName);
        Assert.Equal("b", combo.Text);
        combo.SelectedName = "c";
        Assert.Equal(2, combo.SelectedIndex);
        // -1 and 3 are both out of range and the combo keeps "c"; MoveDown at the last item and
        // MoveUp past the first stop at the ends.
        combo.SelectedIndex = -1;
        combo.SelectedIndex = 3;
        Assert.Equal("c", combo.Node.NodeName);
        combo.MoveDown();
        Assert.Equal("c", combo.Node.NodeName);
        combo.MoveUp();
        combo.MoveUp();
        combo.MoveUp();
        Assert.Equal("a", combo.Node.NodeName);

        int changes = 0;
        combo.OnChange = () => changes++;
        // OnCheck vetoes "c", and OnChange counts the choices that are accepted.
        combo.OnCheck = n => n.NodeName != "c";
        combo.DropDown();
        var popup = combo.TreeForm;
        try
        {
            Assert.True(popup.Visible);
            Assert.Equal(new[] { "a", "b", "c" }, names(popup.Tree));

            // y 50 is the third row, "c": the veto still closes the popup but keeps "a" and raises
            // no change.
            click(popup.Tree, 50, 50);
            Assert.False(popup.Visible);
            Assert.Equal("a", combo.Node.NodeName);
            Assert.Equal(0, changes);

            combo.DropDown();
            // y 30 picks "b", which is accepted, so OnChange runs once and the popup closes; its
            // width is the one PopupWidth reports.
            click(popup.Tree, 50, 30);
            Assert.False(popup.Visible);
            Assert.Equal("b", combo.Node.NodeName);
            Assert.Equal(1, changes);
            Assert.Equal(popup.Width, combo.PopupWidth);

            // Clear resets both Text and SelectedName to empty.
            combo.Clear();
            Assert.Equal("", combo.Text);
            Assert.Equal("", combo.SelectedName);
        }
        finally
        {
            popup.Hide();
            combo.FindForm().Dispose();
        }
    }

    [Fact]
    public void ComboBoxPopup_SearchFiltersLeavesFromEveryDepth()
    {
        var combo = comboOnForm("English", "Deutsch");
        var group = node("Group");
        group.IsFolder = true;
        // Englisch sits one level down, inside the folder Group.
        group.Add(node("Englisch"));
        combo.Nodes.Add(group);
        combo.DropDown();
        var popup = combo.TreeForm;
        try
        {
            // Matching ignores case; "EN" gives a flat list of matching leaves from every depth,
            // Deutsch left out, with the first match selected.
            popup.findTextBox.Text = "EN";
            Assert.Equal(new[] { "English", "Englisch" }, names(popup.Tree));
            Assert.Equal("English", popup.Tree.SelectedNode.NodeName);

            // The one-letter search shows the top-level list, Group included though its name has
            // no E, with Englisch still inside it.
            popup.findTextBox.Text = "E";
            Assert.Equal(new[] { "English", "Deutsch", "Group" }, names(popup.Tree));
        }
        finally
        {
            popup.Hide();
            combo.FindForm().Dispose();
        }
    }

    [Fact]
    public void ComboBoxPopup_KeysAndExpandWorkForTheComboThatOwnsIt()
    {
        // A combo that dropped the shared popup before and is gone since.
        var gone = comboOnForm("x");
        // Dropping the popup from another combo and then disposing that combo leaves a gone owner
        // behind, so the keys below must reach the newer owner.
        gone.DropDown();
        gone.TreeForm.Hide();
        gone.FindForm().Dispose();

        var combo = comboOnForm("English", "Deutsch");
        combo.UseTree = true;
        var group = node("Group");
        group.IsFolder = true;
        // The 40-character child makes the list wider than the default once its folder is open.
        group.Add(node(new string('x', 40)));
        combo.Nodes.Add(group);
        combo.DropDown();
        var popup = combo.TreeForm;
        var tree = popup.Tree;
        // Each key goes first to the popup's message filter, and only if the filter does not
        // consume it is it sent to the tree as a key-down.
        Action<Keys> press = k =>
        {
            var m = Message.Create(tree.Handle, 0x0100, (IntPtr)k, IntPtr.Zero);
            if (!popup.PreFilterMessage(ref m)) Win32.SendMessage(tree.Handle, 0x0100, (IntPtr)k, IntPtr.Zero);
        };
        try
        {
            // Collapsed children are not measured.
            popup.SetWidth();
            Assert.Equal(popup.DefWidth, popup.Width);

            // Scans down from the top for the group's row; x 2 then lands on its plus box, and the
            // press at y + 2 expands it.
            int y = 0;
            while (tree.GetNodeAt(2, y) != group) y++;
            click(tree, 2, y + 2);
            Assert.True(group.IsExpandedInTree(tree));
            // With the long child showing, the popup widens to at least 400 px, and its height is
            // four visible rows at 21 px plus 10, or the room left below the combo on its screen
            // if that is less.
            Assert.True(popup.Width >= 400);
            var below = combo.Parent.PointToScreen(new Point(combo.Left, combo.Bottom));
            Assert.Equal(Math.Min(21 * 4 + 10, Screen.FromControl(combo).WorkingArea.Bottom - below.Y), popup.Height);

            // Enter toggles the selected folder once.
            tree.SelectedNode = group;
            // If both the filter and the tree acted on Return, the folder would toggle twice and
            // end up expanded again.
            press(Keys.Return);
            Assert.False(group.IsExpandedInTree(tree));

            // Arrow keys leave the search alone; the first letter opens it once.
            int height = popup.Height;
            press(Keys.Down);
            Assert.Equal(height, popup.Height);
            Assert.Equal("", popup.findTextBox.Text);
            press(Keys.E);
            press(Keys.N);
            // The letters open the find panel, which adds its own height to the popup, and go into
            // the search box in lower case; "en" leaves only English.
            Assert.Equal(height + popup.findPanel.Height, popup.Height);
            Assert.Equal("en", popup.findTextBox.Text);
            Assert.Equal(new[] { "English" }, names(tree));
        }
        finally
        {
            popup.Hide();
            combo.FindForm().Dispose();
        }
    }

    [Fact]
    public void TreeNode_AddInsertMoveSortAndClone()
    {
        var root = node("root");
        var a = node("a");
        var b = node("b");
        var c = node("c");
        root.Add(b);
        root.Insert(0, a);
        // An index past the end appends, so c lands third.
        root.Insert(10, c);
        // string.Join of the nodes gives their names, so a node's text is its NodeName.
        Assert.Equal("a b c", string.Join(" ", root.Nodes));
        Assert.Same(root, c.Parent);
        Assert.Equal(2, c.Index);

        c.MoveUp();
        Assert.Equal("a c b", string.Join(" ", root.Nodes));
        // MoveUp and MoveDown swap with a neighbour and do nothing at either end.
        a.MoveUp();
        b.MoveDown();
        Assert.Equal("a c b", string.Join(" ", root.Nodes));
        a.MoveDown();
        Assert.Equal("c a b", string.Join(" ", root.Nodes));
        // MoveTo takes a position within the parent: c goes from first to index 2.
        c.MoveTo(2);
        Assert.Equal("a b c", string.Join(" ", root.Nodes));

        var z = node("Z");
        root.Add(z);
        // Sort puts Z before the lowercase names, as an ordinal comparison does.
        root.Sort();
        Assert.Equal("Z a b c", string.Join(" ", root.Nodes));

        a.Add(node("child"));
        a.Value = "v";
        // The clone keeps NodeID and Value and copies the child as a new node, and it has no
        // parent until added.
        var copy = a.CloneNode();
        Assert.Equal(a.NodeID, copy.NodeID);
        Assert.Equal("v", copy.Value);
        Assert.Equal("child", copy.Nodes[0].NodeName);
        Assert.NotSame(a.Nodes[0], copy.Nodes[0]);
        Assert.Null(copy.Parent);

        b.Remove();
        Assert.Equal("Z a c", string.Join(" ", root.Nodes));
        // Name lookup ignores case: "z" finds Z.
        Assert.True(root.ExistsName("z"));
        Assert.Same(c, root.GetNodeByName("c"));
    }

    [Fact]
    public void TreeNode_CheckPassesThroughFoldersOnly()
    {
        var root = node("root");
        var folder = node("folder");
        folder.IsFolder = true;
        var sub = node("sub");
        sub.IsFolder = true;
        var leaf = node("leaf");
        var deep = node("deep");
        var objectNode = node("object");
        var objectChild = node("objectChild");
        // root holds folder; folder holds the folder sub and objectNode, which is no folder; sub
        // holds two leaves and objectNode holds objectChild.
        root.Add(folder);
        folder.Add(sub);
        folder.Add(objectNode);
        sub.Add(leaf);
        sub.Add(deep);
        objectNode.Add(objectChild);

        folder.Checked = true;
        // SetNodesChecked passes the state to every descendant reached through folders: objectNode
        // gets it as folder's child but, being no folder, does not pass it on to objectChild.
        folder.SetNodesChecked(true);
        Assert.True(sub.Checked && leaf.Checked && deep.Checked && objectNode.Checked);
        Assert.False(objectChild.Checked);

        deep.Checked = false;
        // setParentChecked walks up: with deep cleared, sub and folder no longer have all children
        // checked and turn off.
        deep.setParentChecked();
        Assert.False(sub.Checked);
        Assert.False(folder.Checked);
        Assert.False(root.Checked);

        deep.Checked = true;
        // With deep checked again, sub and folder turn back on, but root, never marked as a
        // folder, stays off.
        deep.setParentChecked();
        Assert.True(sub.Checked && folder.Checked);
        Assert.False(root.Checked);
    }

    [Fact]
    public void TreeNode_FreeReturnsTheSubtreeToThePool()
    {
        var root = node("root");
        var parent = node("parent");
        var child = node("child");
        root.Add(parent);
        parent.Add(child);
        // Non-default values on parent show which fields Free resets.
        parent.IsStatic = true;
        parent.NodeState = 2;
        parent.KeyImageIndex = 3;
        parent.OnDrawIcon = n => { };
        // Free detaches parent from root, marks it and its child as unused and puts both into
        // UITreeNode.Pool.
        parent.Free();
        Assert.Empty(root.Nodes);
        Assert.False(parent.Use || child.Use);
        Assert.Equal("", parent.NodeName);
        Assert.False(parent.IsStatic);
        Assert.Equal(0, parent.NodeState);
        Assert.Equal(-1, parent.KeyImageIndex);
        Assert.Null(parent.OnDrawIcon);
        Assert.Contains(parent, UITreeNode.Pool);
        Assert.Contains(child, UITreeNode.Pool);
        // A second Free on a node already in the pool does not add it again.
        parent.Free();
        Assert.Single(UITreeNode.Pool.Where(n => n == parent));
    }

    static TreeIOItem prop(string name, string value)
    {
        // Builds a property item, written as P.name=value as the saved lines show.
        return new TreeIOItem { Mode = TreeIOItem.PROP, Name = name, Value = value };
    }

    static void writeSample(TreeSaver ts, string longValue)
    {
        // One object with a PropID, three properties and an END; checkSample expects them back in
        // this order.
        ts.Write(new TreeIOItem { Mode = TreeIOItem.OBJECT, Name = "Obj", PropID = "00000000000000FF" });
        ts.Write(prop("Text", "one\ntwo=three"));
        ts.Write(prop("Long", longValue));
        ts.Write(prop("Num", "42"));
        ts.Write(new TreeIOItem { Mode = TreeIOItem.END, Name = "Obj" });
    }

    static void checkSample(TreeLoader tl, string longValue)
    {
        var o = tl.Read();
        Assert.Equal(TreeIOItem.OBJECT, o.Mode);
        Assert.Equal("Obj", o.Name);
        Assert.Equal("00000000000000FF", o.PropID);
        Assert.Equal("one\ntwo=three", tl.Read().ReadString());
        Assert.Equal(longValue, tl.Read().Value);
        Assert.Equal(42, tl.Read().ReadInt32());
        Assert.Equal(TreeIOItem.END, tl.Read().Mode);
        // After the END item the loader reports the end of the data, and any further Read returns
        // an item whose Mode is 0.
        Assert.True(tl.EndFile);
        Assert.Equal(0, tl.Read().Mode);
    }

    [Fact]
    public void TreeSaver_WritesTextFilesAndBinaryBuffers()
    {
        // A 5001-character value with a newline inside, long enough to be stored differently from
        // short values.
        var longValue = new string('x', 3000) + "\n" + new string('y', 2000);
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
        using (var ts = new TreeSaver(file)) writeSample(ts, longValue);
        var lines = File.ReadAllLines(file);
        // Five lines: the object, three properties indented by two spaces and the unindented END;
        // the newline in Text is written as #&1310, so each value stays on one line.
        Assert.Equal(5, lines.Length);
        Assert.Equal("  P.Text=one#&1310two=three", lines[1]);
        // The long value is not written out in full: its line starts with # and stays under 1000
        // characters, yet loading gives back every character.
        Assert.StartsWith("  P.Long=#", lines[2]);
        Assert.True(lines[2].Length < 1000);
        Assert.Equal("E.Obj", lines[4]);
        using (var tl = new TreeLoader(file)) checkSample(tl, longValue);

        byte[] data;
        // Without a path the saver writes to memory; ToArray gives the bytes, which TreeLoader
        // reads as it reads the file.
        using (var ts = new TreeSaver())
        {
            writeSample(ts, longValue);
            data = ts.ToArray();
        }
        using (var tl = new TreeLoader(data)) checkSample(tl, longValue);

        // The readers take a comma as the decimal separator, turn text that is no number into 0,
        // and read dates in day.month.year hours:minutes:seconds order.
        Assert.Equal(1.5, new TreeIOItem("P.F=1,5").ReadDouble());
        Assert.Equal(0, new TreeIOItem("P.N=abc").ReadInt32());
        Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), new TreeIOItem("P.D=02.01.2024 03:04:05").ReadDateTime());
    }

    [Fact]
    public void TreeNode_SavesAndLoadsThroughFolders()
    {
        // The path ends in a slash so the expected file paths below can be joined by plain
        // concatenation.
        var dir = Path.Combine(Path.GetTempPath(), "tn_" + Guid.NewGuid().ToString("N")) + "/";
        var tree = new UITree { SaveFilePath = dir };
        var folder = node("Folder");
        folder.IsFolder = true;
        var item = node("Item");
        item.NodeType = 3;
        item.Value = "value\nsecond line";
        item.Checked = true;
        item.NumID = 7;
        tree.Node.Add(folder);
        folder.Add(item);
        // The folder is saved before the item, whose directory goes inside the folder's: each node
        // gets a directory of its name holding a .dat of the same name.
        folder.SaveNode();
        item.SaveNode();
        Assert.True(File.Exists(dir + "Folder/Item/Item.dat"));

        var loaded = new UITree { SaveFilePath = dir };
        // Loading the directory adds one top node for it, with Folder beneath it and Item beneath
        // that.
        loaded.Node.LoadNode(dir);
        var root = loaded.Nodes[0];
        Assert.Equal("Folder", root.Nodes[0].NodeName);
        Assert.True(root.Nodes[0].IsFolder);
        var back = root.Nodes[0].Nodes[0];
        Assert.Equal(item.NodeID, back.NodeID);
        Assert.Equal("Item", back.NodeName);
        Assert.Equal("value\nsecond line", back.Value);
        Assert.True(back.Checked);
        Assert.Equal(7, back.NumID);
        // NodeType 3 comes back as ImageIndex 3.
        Assert.Equal(3, back.ImageIndex);

        // Renaming to the same name keeps the node's folder and what lies below it.
        var inner = node("Sub");
        item.Add(inner);
        inner.SaveNode();
        item.RenameNode();
        Assert.True(File.Exists(dir + "Folder/Item/Sub/Sub.dat"));

        // DeleteNode removes the item's directory and detaches the item from folder.
        item.DeleteNode();
        Assert.False(Directory.Exists(dir + "Folder/Item"));
        Assert.Empty(folder.Nodes);
    }

    [Fact]
    public void SkinString_SerializesAndDeserializesNodes()
    {
        var tree = new UITree();
        var top = node("Top node");
        top.NodeInfo = "info\nmore";
        top.NodeType = 2;
        top.Checked = true;
        var child = node("child");
        child.NumID = 5;
        top.Add(child);
        tree.Node.Add(top);
        // The expansion is held per tree, so expanding here is what lets the copy below come back
        // expanded in its own tree.
        top.Expand(tree);

        string text;
        string[] lines;
        using (var sw = new SkinStringWriter())
        {
            top.Serialize(sw, "");
            text = sw.ToString();
            lines = sw.GetLines();
        }
        // The first line starts with O.Top_ and the NodeID, and no line is empty.
        Assert.StartsWith("O.Top_" + top.NodeID, lines[0]);
        Assert.DoesNotContain("", lines);

        // One reader is built from the whole text and one from the line array, and both must give
        // the same node.
        foreach (var reader in new[] { new SkinStringReader(text), new SkinStringReader(lines) })
        {
            var item = reader.RootObject.ReadObject(0);
            Assert.Equal("info\nmore", item.ReadString("Info"));
            var copyTree = new UITree();
            // Deserialize rebuilds the node into copyTree, restoring its expansion there and
            // linking each child to its parent.
            var copy = UITreeNode.Deserialize(item, copyTree);
            Assert.Equal(top.NodeID, copy.NodeID);
            Assert.Equal("Top node", copy.NodeName);
            Assert.Equal("info\nmore", copy.NodeInfo);
            Assert.True(copy.Checked);
            Assert.True(copy.IsExpandedInTree(copyTree));
            Assert.Equal(5, copy.Nodes[0].NumID);
            Assert.Same(copy, copy.Nodes[0].Parent);
        }

        // A freed tree's items come back from the pool with empty field lists.
        new SkinStringReader(new[] { "O.A", "P.X=1", "E.A" }).RootObject.Free();
        var second = new SkinStringReader(new[] { "O.B", "P.Y=2", "E.B" }).RootObject.ReadObject(0);
        Assert.Equal("B", second.Name);
        // The second tree's object holds Y=2, with nothing of X left from the freed tree.
        Assert.Equal("2", second.ReadObject(0).Value);

        // Dates are written as they are read back, whatever the culture's calendar.
        var date = new DateTime(2024, 5, 6, 7, 8, 9);
        // The culture is saved and restored in finally; Thai uses a Buddhist-era calendar, which
        // would shift the year if writing followed it.
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        try
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("th-TH");
            using (var sw = new SkinStringWriter())
            {
                sw.WriteField("", "D", date);
                Assert.Equal(date, new SkinStringReader(sw.GetLines()).RootObject.ReadDateTime("D"));
            }
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void CheckAndRadioButtons_FollowClicks()
    {
        var form = new Form();
        var check = new UICheckBox();
        int changes = 0;
        check.OnCheckChanged = () => changes++;
        var r1 = new UIRadioButton();
        var r2 = new UIRadioButton();
        form.Controls.AddRange(new Control[] { check, r1, r2 });
        form.Show();
        try
        {
            // A press and release at 5,5 checks the box and raises OnCheckChanged once.
            click(check, 5, 5);
            Assert.True(check.Checked);
            // ReadOnly blocks mouse clicks, but PerformClick still toggles the box off.
            check.ReadOnly = true;
            click(check, 5, 5);
            Assert.True(check.Checked);
            Assert.Equal(1, changes);
            check.PerformClick();
            Assert.False(check.Checked);

            click(r1, 5, 5);
            Assert.True(r1.Checked);
            // Both radios sit on one form, so checking r2 clears r1, and clicking a checked radio
            // leaves it checked.
            click(r2, 5, 5);
            Assert.True(r2.Checked);
            Assert.False(r1.Checked);
            click(r2, 5, 5);
            Assert.True(r2.Checked);

            // OnCheck returning false vetoes the check.
            r1.OnCheck = () => false;
            click(r1, 5, 5);
            Assert.False(r1.Checked);
        }
        finally
        {
            form.Dispose();
        }
    }

    [Fact]
    public void StackPanel_LaysOutChildrenFromBothEdges()
    {
        var panel = new UIStackPanel { Width = 200, Height = 30 };
        var left = new UILabel { Width = 40 };
        var right = new UILabel { Width = 30, Align = TabAlignment.Right };
        panel.Controls.Add(left);
        panel.Controls.Add(right);
        // Children get top 2 and height 23 in the 30 px panel; a left child starts 2 + 4 from the
        // left edge, and a right-aligned one ends 2 + 4 from the right: 200 - 30 - 6 = 164.
        Assert.Equal(2, left.Top);
        Assert.Equal(23, left.Height);
        Assert.Equal(2 + 4, left.Left);
        Assert.Equal(200 - 30 - 2 - 4, right.Left);

        // A new Padding lays the children out again at once, and its left value of 3 adds to the 2
        // px edge: 5 + 4 = 9.
        panel.Padding = new Padding(3, 0, 0, 0);
        Assert.Equal(5 + 4, left.Left);
    }

    [Fact]
    public void Splitter_ResizesThePanelItMoves()
    {
        var form = new Form();
        var leftPanel = new UIPanelBase { Width = 100 };
        var bottomPanel = new UIStackPanel { Height = 80 };
        var splitter = new UISplitter { LeftPanel = leftPanel };
        int changed = 0;
        splitter.OnChanged = () => changed++;
        form.Controls.AddRange(new Control[] { leftPanel, bottomPanel, splitter });
        try
        {
            // A move with no button held (wParam 0) leaves the panel as it is.
            Win32.SendMessage(splitter.Handle, 0x0200, IntPtr.Zero, point(7, 1));
            Assert.Equal(100, leftPanel.Width);
            // A press at 0,0 and a move with the left button flag to x 7 widen the left panel by
            // 7, from 100 to 107; the release raises OnChanged once.
            Win32.SendMessage(splitter.Handle, 0x0201, (IntPtr)1, point(0, 0));
            Win32.SendMessage(splitter.Handle, 0x0200, (IntPtr)1, point(7, 1));
            Assert.Equal(107, leftPanel.Width);
            Win32.SendMessage(splitter.Handle, 0x0202, IntPtr.Zero, point(7, 1));
            Assert.Equal(1, changed);

            // For a bottom panel the drag runs vertically and the other way round: moving 5 px
            // down shrinks it from 80 to 75.
            splitter.LeftPanel = null;
            splitter.BottomPanel = bottomPanel;
            Win32.SendMessage(splitter.Handle, 0x0201, (IntPtr)1, point(0, 0));
            Win32.SendMessage(splitter.Handle, 0x0200, (IntPtr)1, point(1, 5));
            Assert.Equal(75, bottomPanel.Height);
        }
        finally
        {
            form.Dispose();
        }
    }

    [Fact]
    public void MagnetForm_SnapsToTheNearEdgesOfVisibleForms()
    {
        var forms = new System.Collections.Generic.List<UIBaseForm>();
        var fixedForm = new UIBaseForm { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(100, 100, 200, 100) };
        var moving = new UIBaseForm { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(500, 500, 150, 80) };
        Action<Form, int, int> move = (f, x, y) =>
        {
            f.Location = new Point(x, y);
            // Location changes reach the forms as messages, and pumping lets the move handling run
            // before the assert.
            pumpMessages();
        };
        forms.Add(fixedForm);
        forms.Add(moving);
        try
        {
            fixedForm.Show();
            moving.Show();
            // Show may place the windows anew, so the bounds are set again afterwards.
            fixedForm.Bounds = new Rectangle(100, 100, 200, 100);
            moving.Bounds = new Rectangle(500, 500, 150, 80);

            // Without IsMagnetForm the form stays where it is put.
            move(moving, 307, 104);
            Assert.Equal(new Point(307, 104), moving.Location);

            moving.FormList = forms;
            moving.IsMagnetForm = true;
            // 306,104 lies 6 and 4 px from fixedForm's right edge (300) and top (100), so both
            // coordinates snap.
            move(moving, 306, 104);
            Assert.Equal(new Point(300, 100), moving.Location);
            // 96,207 snaps to the left edge at 100 and the bottom edge at 200.
            move(moving, 96, 207);
            Assert.Equal(new Point(100, 200), moving.Location);
            // Far from every edge, nothing snaps.
            move(moving, 400, 400);
            Assert.Equal(new Point(400, 400), moving.Location);

            // A hidden form is no longer a snap target.
            fixedForm.Hide();
            move(moving, 306, 104);
            Assert.Equal(new Point(306, 104), moving.Location);
        }
        finally
        {
            fixedForm.Dispose();
            moving.Dispose();
        }
    }

    [Fact]
    public void Form_RepaintsWhenAWindowOverItCloses()
    {
        var below = new UIBaseForm();
        var over = new UIBaseForm();
        int paints = 0;
        below.OnRepaint = () => paints++;
        try
        {
            below.Show();
            over.Show();
            pumpMessages();
            // Paints from showing the forms are discarded, so only those after over closes count.
            paints = 0;
            over.Close();
            pumpMessages();
            Assert.True(paints > 0);
        }
        finally
        {
            below.Dispose();
        }
    }

    /// <summary>
    /// Counts each system command (0x0112) that reaches the default window procedure.
    /// </summary>
    class TitleForm : UIForm
    {
        public int SysCommands;
        protected override void DefWndProc(ref Message m)
        {
            if (m.Msg == 0x0112) SysCommands++;
            base.DefWndProc(ref m);
        }
    }

    [Fact]
    public void Form_TitleButtonsAreMadeOnceAndCloseOnce()
    {
        var form = new TitleForm { UseCloseBut = true };
        int closed = 0;
        bool cancel = true;
        form.Closed += (s, e) => closed++;
        form.FormClosing += (s, e) => e.Cancel = cancel;
        try
        {
            form.Show();
            var close = form.Controls.OfType<UIButton>().Single(b => b.Text == "X");
            // UseCloseBut gives three title buttons after Show, the X among them, with no
            // duplicates.
            Assert.Equal(3, form.Controls.OfType<UIButton>().Count());

            // A maximize goes through the default handling once.
            Win32.SendMessage(form.Handle, 0x0112, (IntPtr)0xF030, IntPtr.Zero);
            Assert.Equal(1, form.SysCommands);

            // A new text is painted at once.
            int repaints = 0;
            close.Invalidated += (s, e) => repaints++;
            close.Text = "x";
            Assert.True(repaints > 0);

            // While FormClosing cancels, the X press leaves the form open and Closed unraised.
            click(close, 5, 5);
            Assert.Equal(0, closed);
            Assert.True(form.Visible);
            cancel = false;
            // The press alone clicks; the form is gone before a release.
            Win32.SendMessage(close.Handle, 0x0201, (IntPtr)1, point(5, 5));
            Assert.Equal(1, closed);
        }
        finally
        {
            form.Dispose();
        }
    }

    class PlainControl : UIControl { }

    /// <summary>
    /// Renders the control off screen with DrawToBitmap at its own size and reads one pixel, so
    /// painting is checked without showing a window.
    /// </summary>
    static Color pixel(Control c, int x, int y)
    {
        using (var b = new Bitmap(c.Width, c.Height))
        {
            c.DrawToBitmap(b, new Rectangle(0, 0, c.Width, c.Height));
            return b.GetPixel(x, y);
        }
    }

    [Fact]
    public void Controls_PaintTheirCurrentColoursAndBars()
    {
        var plain = new PlainControl { Size = new Size(20, 20), BackColor = Color.Red };
        Assert.Equal(Color.Red.ToArgb(), pixel(plain, 5, 5).ToArgb());
        // The second read must show the new colour, so a BackColor change has to reach painting.
        plain.BackColor = Color.Blue;
        Assert.Equal(Color.Blue.ToArgb(), pixel(plain, 5, 5).ToArgb());

        // Vertical set after the size, as the designer does; a bar at half fills the lower half.
        var bar = new UIProgressBar { Size = new Size(20, 80), ForeColor = Color.Lime };
        bar.Vertical = true;
        bar.Value = 50;
        // Value 50 fills the lower half of the 80 px bar: y 70 is lime and y 20 is not.
        Assert.Equal(Color.Lime.ToArgb(), pixel(bar, 10, 70).ToArgb());
        Assert.NotEqual(Color.Lime.ToArgb(), pixel(bar, 10, 20).ToArgb());
        // With Maximum 0 nothing is filled.
        bar.Maximum = 0;
        Assert.NotEqual(Color.Lime.ToArgb(), pixel(bar, 10, 70).ToArgb());
        plain.Dispose();
        bar.Dispose();
    }

    [Fact]
    public void Drawing_HelpersScaleColoursAndRegions()
    {
        // Add(rect, 1) moves the corner by 1 and grows each size by 2: (10, 20, 30, 40) becomes
        // (11, 21, 32, 42).
        Assert.Equal(new Rectangle(11, 21, 32, 42), UIConst.Add(new Rectangle(10, 20, 30, 40), 1));
        var dark = Color.FromArgb(40, 40, 46);
        // Add raises the channels and stops at 255: 250 + 100 gives 255.
        var lighter = dark.Add(20);
        Assert.True(lighter.B > dark.B && lighter.R > dark.R);
        Assert.Equal(Color.FromArgb(255, 255, 255), Color.FromArgb(250, 250, 250).Add(100));

        // ScaleImage fits the image into 100 × 100 and keeps its shape: 400 × 200 becomes 100 ×
        // 50, and the smaller 10 × 20 is enlarged to 50 × 100.
        using (var wide = new Bitmap(400, 200))
        using (var scaled = GR.ScaleImage(wide, 100, 100))
            Assert.Equal(new Size(100, 50), scaled.Size);
        using (var small = new Bitmap(10, 20))
        using (var scaled = GR.ScaleImage(small, 100, 100))
            Assert.Equal(new Size(50, 100), scaled.Size);

        using (var shape = new Bitmap(10, 10))
        using (var control = new Control())
        {
            using (var g = Graphics.FromImage(shape))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 2, 3, 4, 5);
            }
            // The region comes from the bitmap: the black rectangle, x 2 to 5 and y 3 to 7, is
            // inside, the white rest is not, and the control takes the bitmap's size.
            GR.CreateControlRegion(control, shape);
            Assert.Equal(new Size(10, 10), control.Size);
            Assert.True(control.Region.IsVisible(3, 4));
            Assert.False(control.Region.IsVisible(1, 1));
            Assert.False(control.Region.IsVisible(6, 8));
        }

        // Each corner whose flag is off stays square, and the sides stay straight.
        var rect = new RectangleF(10, 20, 100, 50);
        // Points one pixel in from the top-left, top-right, bottom-left and bottom-right corners
        // of the 100 × 50 rectangle at 10,20.
        var corners = new[] { new PointF(11, 21), new PointF(109, 21), new PointF(11, 69), new PointF(109, 69) };
        for (int off = 0; off < 4; off++)
            using (var path = GR.GetRoundedRect(rect, 10, off != 0, off != 1, off != 2, off != 3))
            {
                // The four flags follow the corners' order; only the corner whose flag is off
                // holds its point, as the 10 px rounding cuts the other three away.
                for (int c = 0; c < 4; c++) Assert.Equal(c == off, path.IsVisible(corners[c]));
                Assert.True(path.IsVisible(108, 45) && path.IsVisible(12, 45) && path.IsVisible(60, 68));
            }
    }
}
