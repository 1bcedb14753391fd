/*
 * A user control that shows a JSON token tree in a TreeView and lets the user edit it in place.
 * Each TreeNode's Tag holds the very JToken it displays, so edits change the tree under _root
 * directly, and GetJson serializes that changed tree. Every mutation method follows the same
 * steps: it changes the token, rebuilds the affected node's children from the token through
 * RefreshNode and SetNodeAppearance, then raises StatusChanged and JsonChanged. Node text always
 * begins with the label followed by two spaces, and LabelOf depends on this to recover the label
 * when a node is redrawn.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeRel
{
    public class JsonTreeEditor : UserControl
    {
        /// <summary>
        /// Dot colours for each token kind; BuildImageList turns them into the image keys that
        /// SetNodeAppearance and IconKeyFor choose from.
        /// </summary>
        private static readonly Color ColObject = Color.FromArgb(41, 128, 185);
        private static readonly Color ColArray  = Color.FromArgb(230, 126, 34);
        private static readonly Color ColString = Color.FromArgb(39, 174, 96);
        private static readonly Color ColNumber = Color.FromArgb(142, 68, 173);
        private static readonly Color ColBool   = Color.FromArgb(192, 57, 43);
        private static readonly Color ColNull   = Color.FromArgb(127, 140, 141);

        private Panel   _toolbar;
        private Button  _btnExpand, _btnCollapse;
        private TreeView _tree;

        /// <summary>
        /// Never null after construction, because LoadToken replaces a null token with an empty
        /// object.
        /// </summary>
        private JToken _root;
        /// <summary>
        /// Checked first by every mutation and by the key handler; the ReadOnly setter also
        /// detaches the context menu.
        /// </summary>
        private bool   _readOnly;

        /// <summary>
        /// JsonChanged fires after each successful edit; StatusChanged carries a short message such
        /// as "Deleted: name".
        /// </summary>
        public event EventHandler JsonChanged;
        public event EventHandler<string> StatusChanged;

        public JsonTreeEditor()
        {
            // BuildUi must run first because LoadToken uses _tree; loading an empty object then
            // gives a _root and a root node before any LoadJson call.
            BuildUi();
            LoadToken(new JObject());
        }

        public void LoadJson(string json)
        {
            // Blank or whitespace text loads an empty object without parsing. Other text goes to
            // JToken.Parse, which throws on invalid JSON before LoadToken runs, so the current
            // tree stays as it was.
            LoadToken(string.IsNullOrWhiteSpace(json) ? new JObject() : JToken.Parse(json));
        }
        public string GetJson() => _root?.ToString(Formatting.Indented) ?? "{}";
        /// <summary>
        /// Replaces the whole tree: every node is rebuilt from the token, and only the root node is
        /// left expanded.
        /// </summary>
        public void LoadToken(JToken token)
        {
            _root = token ?? new JObject();
            // BeginUpdate and EndUpdate hold off redrawing while the tree is cleared and every
            // node is added.
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            _tree.Nodes.Add(BuildNode("root", _root));
            _tree.Nodes[0].Expand();
            _tree.EndUpdate();
            RaiseStatus("Loaded.");
        }
        public JToken Root => _root;
        /// <summary>
        /// BuildUi keeps the context menu in _tree.Tag, so switching ReadOnly off reattaches that
        /// same menu instance.
        /// </summary>
        public bool ReadOnly { get => _readOnly; set { _readOnly = value; _tree.ContextMenuStrip = value ? null : _tree.Tag as ContextMenuStrip; } }
        public void ExpandAll()   => _tree.ExpandAll();
        /// <summary>
        /// After collapsing, the root is expanded again so that its direct children stay visible.
        /// </summary>
        public void CollapseAll() { _tree.CollapseAll(); if (_tree.Nodes.Count > 0) _tree.Nodes[0].Expand(); }

        // UI
        private void BuildUi()
        {
            Font      = new Font("Segoe UI", 9.5f);
            BackColor = Color.FromArgb(245, 246, 247);

            _toolbar = new Panel { Dock = DockStyle.Top, Height = 38, BackColor = Color.FromArgb(34, 40, 49), Padding = new Padding(8, 6, 8, 6) };
            _btnExpand   = MakeButton("Expand",   Color.FromArgb(52, 73, 94));
            _btnCollapse = MakeButton("Collapse", Color.FromArgb(52, 73, 94));
            _btnExpand.Click   += (s, e) => ExpandAll();
            _btnCollapse.Click += (s, e) => CollapseAll();

            int x = 8;
            // Lays the buttons out left to right with a 6 pixel gap: Expand at x = 8, and Collapse
            // at 8 + 76 + 6 = 90.
            foreach (var b in new[] { _btnExpand, _btnCollapse }) { b.Location = new Point(x, 4); x += b.Width + 6; }
            _toolbar.Controls.AddRange(new Control[] { _btnExpand, _btnCollapse });

            _tree = new TreeView
            {
                Dock = DockStyle.Fill,
                Font = new Font("Consolas", 10f),
                ShowLines = true,
                FullRowSelect = true,
                HideSelection = false,
                ImageList = BuildImageList(),
                BorderStyle = BorderStyle.None,
                BackColor = Color.FromArgb(250, 251, 252),
                Indent = 20
            };
            var menu = BuildContextMenu();
            _tree.Tag = menu;
            _tree.ContextMenuStrip = menu;
            _tree.NodeMouseDoubleClick += (s, e) => EditLeafNode(e.Node);
            _tree.KeyDown += TreeKeyDown;

            // The fill-docked tree is added before the top-docked toolbar so that the toolbar
            // takes its strip and the tree fills the space that remains.
            Controls.Add(_tree);
            Controls.Add(_toolbar);
        }

        private Button MakeButton(string text, Color backColor)
        {
            var b = new Button { Text = text, Width = 76, Height = 26, FlatStyle = FlatStyle.Flat,
                                 BackColor = backColor, ForeColor = Color.White,
                                 Font = new Font("Segoe UI", 8.5f, FontStyle.Bold), Cursor = Cursors.Hand };
            b.FlatAppearance.BorderSize = 0;
            return b;
        }

        private ImageList BuildImageList()
        {
            // The image keys added here are the strings that SetNodeAppearance assigns to
            // ImageKey; the 14 by 14 size matches the bitmaps Dot draws.
            var il = new ImageList { ImageSize = new Size(14, 14), ColorDepth = ColorDepth.Depth32Bit };
            il.Images.Add("object", Dot(ColObject));
            il.Images.Add("array",  Dot(ColArray));
            il.Images.Add("string", Dot(ColString));
            il.Images.Add("number", Dot(ColNumber));
            il.Images.Add("bool",   Dot(ColBool));
            il.Images.Add("null",   Dot(ColNull));
            return il;
        }

        private static Bitmap Dot(Color c)
        {
            // Draws a 10 pixel circle, inset 2 pixels, on a transparent 14 by 14 bitmap.
            var bmp = new Bitmap(14, 14);
            using var g = Graphics.FromImage(bmp);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.Clear(Color.Transparent);
            using var brush = new SolidBrush(c);
            g.FillEllipse(brush, 2, 2, 10, 10);
            return bmp;
        }

        private ContextMenuStrip BuildContextMenu()
        {
            var menu = new ContextMenuStrip();

            var miEdit     = new ToolStripMenuItem("Edit value\tF2");
            var miAddProp  = new ToolStripMenuItem("Add property");
            var miAddItem  = new ToolStripMenuItem("Add array item");
            var miAddObj   = new ToolStripMenuItem("Add child object {}");
            var miAddArr   = new ToolStripMenuItem("Add child array []");
            var miDelete   = new ToolStripMenuItem("Delete\tDel");

            miEdit.Click    += (s, e) => EditLeafNode(_tree.SelectedNode);
            miAddProp.Click += (s, e) => AddProperty(_tree.SelectedNode);
            miAddItem.Click += (s, e) => AddArrayItem(_tree.SelectedNode);
            miAddObj.Click  += (s, e) => AddChildComplex(_tree.SelectedNode, false);
            miAddArr.Click  += (s, e) => AddChildComplex(_tree.SelectedNode, true);
            miDelete.Click  += (s, e) => DeleteNode(_tree.SelectedNode);

            menu.Items.AddRange(new ToolStripItem[] {
                miEdit, new ToolStripSeparator(),
                miAddProp, miAddItem, miAddObj, miAddArr,
                new ToolStripSeparator(), miDelete
            });

            // Menu items are enabled afresh from the selected node's token each time the menu
            // opens. Edit is enabled only for leaves, Add property only for objects, Add array
            // item only for arrays, the nested containers for either, and Delete for anything but
            // the root. With no selection the menu does not open.
            menu.Opening += (s, e) =>
            {
                var node = _tree.SelectedNode;
                if (node == null) { e.Cancel = true; return; }

                var tok = node.Tag as JToken;
                bool isObj  = tok is JObject;
                bool isArr  = tok is JArray;
                bool isLeaf = tok is JValue;
                bool isRoot = node.Parent == null;

                miEdit.Enabled    =  isLeaf;
                miAddProp.Enabled =  isObj;
                miAddItem.Enabled =  isArr;
                miAddObj.Enabled  =  isObj || isArr;
                miAddArr.Enabled  =  isObj || isArr;
                miDelete.Enabled  = !isRoot;
            };

            return menu;
        }

        private TreeNode BuildNode(string label, JToken token)
        {
            var node = new TreeNode { Tag = token };
            SetNodeAppearance(node, label, token);
            return node;
        }

        private void SetNodeAppearance(TreeNode node, string label, JToken token)
        {
            // Clearing the children first lets this one method both build a new node and rebuild
            // an existing one from RefreshNode without duplicating children.
            node.Nodes.Clear();
            node.Tag = token;

            string imgKey;
            switch (token)
            {
                case JObject obj:
                    imgKey    = "object";
                    // The label and two spaces come first, so an object with 3 properties labelled
                    // "style" reads "style  {}  - 3 properties".
                    node.Text = $"{label}  {{}}  - {obj.Count} {(obj.Count == 1 ? "property" : "properties")}";
                    // Child nodes are built recursively, so the whole subtree below this token is
                    // recreated.
                    foreach (var prop in obj.Properties())
                        node.Nodes.Add(BuildNode(prop.Name, prop.Value));
                    break;

                case JArray arr:
                    imgKey    = "array";
                    node.Text = $"{label}  []  - {arr.Count} {(arr.Count == 1 ? "item" : "items")}";
                    for (int i = 0; i < arr.Count; i++)
                        node.Nodes.Add(BuildNode($"[{i}]", arr[i]));
                    break;

                case JValue val:
                    imgKey = IconKeyFor(token.Type);
                    // A JSON null has a null Value and is shown as the word null.
                    string display = val.Value == null ? "null" : val.Value.ToString();
                    node.Text = $"{label}  =  {display}";
                    break;

                default:
                    // Any other token kind shows only its label, with the grey null dot.
                    imgKey    = "null";
                    node.Text = label;
                    break;
            }

            node.ImageKey = node.SelectedImageKey = imgKey;
        }

        private static string IconKeyFor(JTokenType t)
        {
            switch (t)
            {
                case JTokenType.String:  return "string";
                case JTokenType.Integer: return "number";
                case JTokenType.Float:   return "number";
                case JTokenType.Boolean: return "bool";
                case JTokenType.Null:    return "null";
                case JTokenType.Object:  return "object";
                case JTokenType.Array:   return "array";
                // Token types without their own dot, such as dates, use the string dot.
                default:                 return "string";
            }
        }

        /// <summary>
        /// Returns just the label part of a node's display text (everything before the first double space).
        /// </summary>
        private string LabelOf(TreeNode node)
        {
            string t = node.Text;
            // A label that itself contains two spaces is cut at the first of them: "a  b  =  1"
            // yields "a".
            int idx1 = t.IndexOf("  ", StringComparison.Ordinal);
            return idx1 >= 0 ? t.Substring(0, idx1).Trim() : t.Trim();
        }

        /// <summary>Refresh a node's display after its underlying token has changed.</summary>
        private void RefreshNode(TreeNode node)
        {
            _tree.BeginUpdate();
            // Rebuilding clears and recreates the node's children, so the expanded state is saved
            // before and restored after.
            bool wasExpanded = node.IsExpanded;
            // LabelOf reads the current text before SetNodeAppearance overwrites it, so the label
            // carries over unchanged.
            SetNodeAppearance(node, LabelOf(node), (JToken)node.Tag);
            if (wasExpanded) node.Expand();
            _tree.EndUpdate();
        }

        // ── Mutations ────────────────────────────────────────────────────────

        private void EditLeafNode(TreeNode node)
        {
            if (_readOnly) return;
            // Only leaf values can be edited; a null node or a container node returns without
            // opening a dialog.
            if (!(node?.Tag is JValue val)) return;

            using (var dlg = new EditValueDialog(LabelOf(node), val))
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;

                // Setting Value on the existing JValue changes the token inside the tree in place,
                // so no node needs rebuilding; the icon is recomputed because the new value may be
                // of another type.
                val.Value = dlg.ResultValue;

                // Refresh display
                string imgKey = IconKeyFor(val.Type);
                string display = val.Value == null ? "null" : val.Value.ToString();
                node.ImageKey = node.SelectedImageKey = imgKey;
                // LabelOf still reads the old text here, before this assignment replaces it.
                node.Text = $"{LabelOf(node)}  =  {display}";

                RaiseStatus("Updated: " + LabelOf(node));
                RaiseChanged();
            }
        }

        private void AddProperty(TreeNode node)
        {
            if (_readOnly) return;
            if (!(node?.Tag is JObject obj)) return;

            using (var dlg = new AddPropertyDialog())
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;

                // A name that already exists is refused with a warning rather than overwriting the
                // existing value.
                if (obj.ContainsKey(dlg.PropertyName))
                {
                    MessageBox.Show($"Property \"{dlg.PropertyName}\" already exists.",
                                    "Duplicate key", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The indexer adds the new property to the object; RefreshNode then rebuilds the
                // children so that it appears.
                obj[dlg.PropertyName] = dlg.NewValue;
                RefreshNode(node);
                node.Expand();
                RaiseStatus("Added property: " + dlg.PropertyName);
                RaiseChanged();
            }
        }

        private void AddArrayItem(TreeNode node)
        {
            if (_readOnly) return;
            if (!(node?.Tag is JArray arr)) return;
            // New items always start as JSON null, to be edited later. With 2 items the new one is
            // [2], which the status reports as Count - 1.
            arr.Add(JValue.CreateNull());
            RefreshNode(node);
            node.Expand();
            RaiseStatus($"Added item [{arr.Count - 1}]");
            RaiseChanged();
        }

        private void AddChildComplex(TreeNode node, bool isArray)
        {
            if (_readOnly) return;
            if (node == null) return;

            string typeLabel = isArray ? "[]" : "{}";
            JToken newToken = isArray ? (JToken)new JArray() : new JObject();

            // Determine how to attach
            if (node.Tag is JObject obj)
            {
                using (var dlg = new InputPromptDialog("Property name for new " + typeLabel, "name"))
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK) return;
                    // The indexer sets the named property, so a name already in use has its value
                    // replaced by the new container; AddProperty refuses such names.
                    obj[dlg.Value] = newToken;
                }
            }
            else if (node.Tag is JArray arr)
            {
                arr.Add(newToken);
            }
            else
            {
                // Leaf values cannot hold children, so nothing is added.
                return;
            }

            RefreshNode(node);
            node.Expand();
            RaiseStatus("Added " + typeLabel);
            RaiseChanged();
        }

        private void DeleteNode(TreeNode node)
        {
            if (_readOnly) return;
            // The root node has no parent and cannot be deleted.
            if (node == null || node.Parent == null) return;

            string label = LabelOf(node);
            JToken tok = (JToken)node.Tag;
            // An object member's value sits inside a JProperty, so the whole property is removed
            // to drop its name as well; array items are removed directly.
            var prop = tok.Parent as JProperty;

            if (prop != null) prop.Remove();
            else tok.Remove();

            // The parent is rebuilt from its token, which drops the deleted node and renumbers
            // array labels.
            TreeNode parent = node.Parent;
            RefreshNode(parent);
            parent.Expand();
            RaiseStatus("Deleted: " + label);
            RaiseChanged();
        }

        private void TreeKeyDown(object sender, KeyEventArgs e)
        {
            if (_readOnly) return;
            TreeNode node = _tree.SelectedNode;
            switch (e.KeyCode)
            {
                // SuppressKeyPress keeps the key from reaching the TreeView's own handling; both
                // keys act on the current selection.
                case Keys.F2:     e.SuppressKeyPress = true; EditLeafNode(node); break;
                case Keys.Delete: e.SuppressKeyPress = true; DeleteNode(node);   break;
            }
        }

        private void RaiseChanged()
        {
            // The null-conditional call skips raising the event when nothing has subscribed.
            JsonChanged?.Invoke(this, EventArgs.Empty);
        }
        private void RaiseStatus(string msg)
        {
            StatusChanged?.Invoke(this, msg);
        }
    }
}
