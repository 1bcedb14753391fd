/*
 * Shows a folder tree of block libraries next to a thumbnail list of the .dwg files in the
 * selected folder. LoadRoots builds the tree and selects the first node that carries a folder
 * path, which fires AfterSelect and fills the list through PopulateSigns. Each list item keeps the
 * file name without extension as its text and the full path in its Tag. Its thumbnail comes from a
 * same-named image file, or else from DwgPreviewProvider. Host forms read the selection through
 * SelectedSignName and SelectedSignPath and react to SelectionChanged and SignActivated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ElbeRel.Controls
{
    // Library picker: a folder tree on the left and a thumbnail list on the
    // right. Folders are shown when they contain .dwg files or subfolders.
    // Thumbnails come from a paired image file or an optional provider hook.
    public class SignBlockBrowser : UserControl
    {
        /// <summary>
        /// Checked in this order, so a .png beside the drawing wins over a .jpg of the same name.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".png", ".jpeg", ".jpg", ".bmp" };

        private System.ComponentModel.IContainer components = null;
        private SplitContainer split;
        private TreeView treeFolders;
        private ListView lstSigns;
        private ImageList imgSigns;

        public SignBlockBrowser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Optional preview provider for items with no paired image (e.g. a
        /// .dwg): given the dwg path, returns a thumbnail (ownership passes
        /// to the caller) or null.
        /// </summary>
        public Func<string, Image> DwgPreviewProvider { get; set; }

        /// <summary>Currently selected library file name (without extension), or "".</summary>
        public string SelectedSignName
        {
            get
            {
                // MultiSelect is off, so at most one item is selected and index 0 is that item.
                return (lstSigns.SelectedItems.Count > 0) ? lstSigns.SelectedItems[0].Text : "";
            }
        }

        /// <summary>Currently selected library file path, or "".</summary>
        public string SelectedSignPath
        {
            get
            {
                // The Tag holds the full .dwg path set in PopulateSigns; a Tag that is not a
                // string also yields "".
                return (lstSigns.SelectedItems.Count > 0) ? (lstSigns.SelectedItems[0].Tag as string) ?? "" : "";
            }
        }

        /// <summary>
        /// SelectionChanged is raised both when the list selection changes and after every refill;
        /// SignActivated is raised only on a double-click with an item selected.
        /// </summary>
        public event EventHandler SelectionChanged;
        public event EventHandler SignActivated;

        /// <summary>
        /// Loads the tree from several named roots (e.g. project biblioteca +
        /// inscrições no pavimento). Each root folder without its own .dwg
        /// files still shows its subfolders.
        /// </summary>
        public void LoadRoots(IEnumerable<KeyValuePair<string, string>> roots)
        {
            // Roots are added in the given order; a root whose path is empty or missing, or that
            // holds neither drawings nor kept subfolders, is left out.
            treeFolders.BeginUpdate();
            treeFolders.Nodes.Clear();
            if (roots != null)
            {
                foreach (var r in roots)
                    AddFolderNode(r.Key, r.Value);
            }
            // The placeholder has a null Tag, so FirstFolderNode skips it, and selecting it shows
            // an empty list.
            if (treeFolders.Nodes.Count == 0)
                treeFolders.Nodes.Add(new TreeNode("(no folders found)") { Tag = null });
            treeFolders.EndUpdate();

            // Selecting a node raises AfterSelect, which is what fills the thumbnail list; when no
            // node has a path the list keeps its previous contents.
            var first = FirstFolderNode(treeFolders.Nodes);
            if (first != null) treeFolders.SelectedNode = first;
        }

        private void AddFolderNode(string label, string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return;
            // A root gets its path as Tag only when it holds .dwg files directly; otherwise it
            // acts as a heading for its subfolders, and selecting it empties the list.
            var node = new TreeNode(label) { Tag = HasDwgs(folder) ? folder : null };
            // Only one level below the root is added. A subfolder kept because it has subfolders
            // of its own still gets its path as Tag, but those deeper subfolders are not shown.
            foreach (var sub in SafeSubdirs(folder))
            {
                // Skip subfolders with neither .dwg files nor subfolders.
                if (!HasDwgs(sub) && SafeSubdirs(sub).Length == 0)
                    continue;
                node.Nodes.Add(new TreeNode(Path.GetFileName(sub)) { Tag = sub });
            }
            // Example: a root with no drawings whose only subfolder is empty ends with a null Tag
            // and no children, so it is not added.
            if (node.Tag != null || node.Nodes.Count > 0)
                treeFolders.Nodes.Add(node);
        }

        /// <summary>
        /// Searches depth-first, parent before children, and returns the first node whose Tag is a
        /// path, or null.
        /// </summary>
        private static TreeNode FirstFolderNode(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.Tag is string) return n;
                var c = FirstFolderNode(n.Nodes);
                if (c != null) return c;
            }
            return null;
        }

        private void treeFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A node with a null Tag passes null, which clears the list.
            PopulateSigns(e.Node?.Tag as string);
        }

        private void PopulateSigns(string folder)
        {
            lstSigns.BeginUpdate();
            // Old items and thumbnails are removed before the refill, so images do not pile up
            // from one folder to the next.
            lstSigns.Items.Clear();
            foreach (var img in imgSigns.Images)
                ((Image)img).Dispose();
            imgSigns.Images.Clear();

            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                // Only .dwg files directly in the folder are listed, in the order
                // Directory.GetFiles returns them.
                foreach (var f in SafeDwgs(folder))
                {
                    var name = Path.GetFileNameWithoutExtension(f);
                    var item = new ListViewItem(name) { Tag = f, ToolTipText = name };
                    // ThumbnailFor hands over ownership, so the thumbnail is disposed here after
                    // it has been added under the file path as key; files with no thumbnail are
                    // listed without an image.
                    using (var img = ThumbnailFor(f))
                    {
                        if (img != null)
                        {
                            imgSigns.Images.Add(f, img);
                            item.ImageKey = f;
                        }
                    }
                    lstSigns.Items.Add(item);
                }
            }

            lstSigns.ShowItemToolTips = true;
            lstSigns.EndUpdate();
            // Raised even though the list now has no selection, so listeners see an empty name
            // after each folder change.
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Paired preview (png/jpg/...) or provider fallback.</summary>
        private Image ThumbnailFor(string dwgPath)
        {
            // A paired image takes priority. The provider is asked only when no extension yields a
            // readable file; a missing provider or one that throws gives null.
            var img = TryPairedImage(dwgPath);
            if (img != null) return img;
            try
            {
                return DwgPreviewProvider?.Invoke(dwgPath);
            }
            catch
            {
                return null;
            }
        }

        private static Image TryPairedImage(string dwgPath)
        {
            // Example: folder/sign.dwg gives the base folder/sign, and then folder/sign.png,
            // folder/sign.jpeg and so on are tried.
            var baseName = Path.Combine(Path.GetDirectoryName(dwgPath) ?? "",
                Path.GetFileNameWithoutExtension(dwgPath));
            foreach (var ext in ImageExtensions)
            {
                var candidate = baseName + ext;
                if (!File.Exists(candidate)) continue;
                try
                {
                    // Copy into a memory stream so the file is not locked.
                    var bytes = File.ReadAllBytes(candidate);
                    // The Bitmap copy is made while the stream is still open, so the returned
                    // image does not need the stream afterwards.
                    using (var ms = new MemoryStream(bytes))
                    using (var src = Image.FromStream(ms))
                        return new Bitmap(src);
                }
                catch { /* unreadable image: try the next extension */ }
            }
            return null;
        }

        private void lstSigns_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void lstSigns_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with no selected item raises nothing.
            if (lstSigns.SelectedItems.Count > 0)
                SignActivated?.Invoke(this, EventArgs.Empty);
        }

        // Directory scans tolerate access errors (unreadable folders are
        // hidden instead of crashing the browser).
        private static string[] SafeDwgs(string f)
        {
            // Unreadable or vanished folders yield an empty array instead of an exception, so they
            // count as having no drawings or subfolders.
            try { return Directory.GetFiles(f, "*.dwg"); } catch { return new string[0]; }
        }
        private static string[] SafeSubdirs(string f)
        {
            try { return Directory.GetDirectories(f); } catch { return new string[0]; }
        }
        /// <summary>
        /// Runs a full directory scan on each call; AddFolderNode calls it for the root and for
        /// every subfolder it checks.
        /// </summary>
        private static bool HasDwgs(string f) { return SafeDwgs(f).Length > 0; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// imgSigns is created with the components container, so it is disposed with the control;
        /// its 80 by 80 size and 32-bit depth apply to every thumbnail added.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            split = new SplitContainer();
            treeFolders = new TreeView();
            lstSigns = new ListView();
            imgSigns = new ImageList(components);
            ((System.ComponentModel.ISupportInitialize)split).BeginInit();
            split.Panel1.SuspendLayout();
            split.Panel2.SuspendLayout();
            split.SuspendLayout();
            SuspendLayout();
            // split
            split.Dock = DockStyle.Fill;
            split.Location = new Point(0, 0);
            split.Name = "split";
            split.Panel1.Controls.Add(treeFolders);
            split.Panel2.Controls.Add(lstSigns);
            split.Size = new Size(480, 260);
            split.SplitterDistance = 170;
            split.TabIndex = 0;
            // treeFolders
            treeFolders.Dock = DockStyle.Fill;
            treeFolders.HideSelection = false;
            treeFolders.Location = new Point(0, 0);
            treeFolders.Name = "treeFolders";
            treeFolders.Size = new Size(170, 260);
            treeFolders.TabIndex = 0;
            treeFolders.AfterSelect += treeFolders_AfterSelect;
            // lstSigns
            lstSigns.Dock = DockStyle.Fill;
            lstSigns.HideSelection = false;
            lstSigns.LargeImageList = imgSigns;
            lstSigns.Location = new Point(0, 0);
            lstSigns.MultiSelect = false;
            lstSigns.Name = "lstSigns";
            lstSigns.Size = new Size(306, 260);
            lstSigns.TabIndex = 0;
            lstSigns.UseCompatibleStateImageBehavior = false;
            lstSigns.View = View.LargeIcon;
            lstSigns.SelectedIndexChanged += lstSigns_SelectedIndexChanged;
            lstSigns.DoubleClick += lstSigns_DoubleClick;
            // imgSigns
            imgSigns.ColorDepth = ColorDepth.Depth32Bit;
            imgSigns.ImageSize = new Size(80, 80);
            // SignBlockBrowser
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(split);
            Name = "SignBlockBrowser";
            Size = new Size(480, 260);
            split.Panel1.ResumeLayout(false);
            split.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)split).EndInit();
            split.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
