// A short Windows Forms program that does SMath Studio's part for the plug-in: it loads PluginRegion, shows its
// menu buttons, places the regions on a worksheet canvas and hands them paint, mouse, keys and the worksheet file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Regions;
using SMath.Control;
using SMath.Manager;

namespace Example
{
    public class Program : Form
    {
        /// <summary>
        /// The plug-in is created once here, initialized in the constructor before its menu buttons
        /// are read, and disposed when the form closes.
        /// </summary>
        private readonly PluginRegion plugin = new PluginRegion();
        /// <summary>
        /// Regions are painted in list order, and mouse hits take the last match. Where regions
        /// overlap, the one added later is drawn on top and gets the click.
        /// </summary>
        private readonly List<RegionBase> regions = new List<RegionBase>();
        private readonly Panel canvas = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
        private readonly string path;
        /// <summary>
        /// Key presses, and mouse moves with no button down, go to focused. Moves with a button
        /// down, and the next release, go to held. copied is a clone kept by Copy.
        /// </summary>
        private RegionBase focused, held, copied;

        [STAThread]
        public static void Main(string[] args)
        {
            Application.Run(new Program(args.Length > 0 ? args[0] : "sheet.xml"));
        }

        public Program(string path)
        {
            this.path = path;
            this.plugin.Initialize();
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Save", null, (s, e) => this.Save());
            var edit = new ToolStripMenuItem("Edit");
            // A clone is stored, so editing the focused region later does not change what Paste
            // inserts.
            edit.DropDownItems.Add("Copy", null, (s, e) => { if (this.focused != null) this.copied = this.focused.Clone(); });
            // Each Paste clones again, so two pastes never place the same instance twice.
            edit.DropDownItems.Add("Paste", null, (s, e) => { if (this.copied != null) this.Place(this.copied.Clone()); });
            var insert = new ToolStripMenuItem("Insert");
            foreach (MenuButton button in this.plugin.MenuItems)
            {
                // Each handler captures its own button, so every menu entry activates the button
                // it shows.
                MenuButton pressed = button;
                insert.DropDownItems.Add(button.Title, null, (s, e) =>
                {
                    // The button's action is expected to put the new region into CurrentRegion,
                    // which Place then positions.
                    var args = new MenuButtonArgs();
                    pressed.Activate(args);
                    this.Place(args.CurrentRegion);
                });
            }
            menu.Items.AddRange(new ToolStripItem[] { file, edit, insert });
            // Docking lays out controls from the last added to the first. Adding the Fill canvas
            // before the menu lets the menu take the top strip and the canvas the rest.
            this.Controls.Add(this.canvas);
            this.Controls.Add(menu);
            this.MainMenuStrip = menu;
            this.Text = "SMath Studio worksheet: " + path;
            this.Size = new Size(640, 720);
            // The form sees key presses before its child controls, so keys reach the focused
            // region whichever control has input focus.
            this.KeyPreview = true;
            this.KeyDown += (s, e) => { if (this.focused != null) this.focused.OnKeyDown(e); };
            this.FormClosed += (s, e) => this.plugin.Dispose();

            // The clip rectangle is the region's own bounds in canvas coordinates, and later
            // regions paint over earlier ones.
            this.canvas.Paint += (s, e) => this.regions.ForEach(r => r.OnPaint(new PaintEventArgs(e.Graphics, new Rectangle(r.Location, r.Size))));
            this.canvas.MouseDown += this.OnCanvasMouseDown;
            this.canvas.MouseMove += (s, e) =>
            {
                // While a button is down, moves keep going to the pressed region even after the
                // pointer leaves its bounds.
                RegionBase region = e.Button == MouseButtons.None ? this.focused : this.held;
                if (region != null)
                    region.OnMouseMove(ToRegion(region, e));
            };
            this.canvas.MouseUp += (s, e) =>
            {
                if (this.held != null)
                    this.held.OnMouseUp(ToRegion(this.held, e));
                // Clearing held sends later button-less moves to the focused region again.
                this.held = null;
            };

            // With no file the sheet starts empty, and Save creates the file.
            if (File.Exists(path))
                this.Open();
        }

        // Mouse positions are given relative to the region's Location plus 4 px, the margin of its ClientRectangle.
        private static MouseEventArgs ToRegion(RegionBase region, MouseEventArgs e)
        {
            // A press at canvas point (20, 30) on a region at (10, 10) arrives as (6, 16).
            return new MouseEventArgs(e.Button, e.Clicks, e.X - region.Location.X - 4, e.Y - region.Location.Y - 4, e.Delta);
        }

        private void OnCanvasMouseDown(object sender, MouseEventArgs e)
        {
            // A press on empty canvas leaves held null and keeps the current focus.
            this.held = this.regions.LastOrDefault(r => new Rectangle(r.Location, r.Size).Contains(e.Location));
            if (this.held == null)
                return;
            this.held.OnMouseDown(ToRegion(this.held, e));
            this.focused = this.held;
            // Only one region carries Focused at a time, and the repaint shows the change.
            this.regions.ForEach(r => r.Focused = r == this.focused);
            this.canvas.Invalidate();
        }

        private void Add(RegionBase region)
        {
            // The parent lets the region's own Invalidate repaint the canvas.
            region.Parent = this.canvas;
            this.regions.Add(region);
            this.canvas.Invalidate();
        }

        private void Place(RegionBase region)
        {
            // A new region goes at x 10, 10 px below the last region in the list. The first goes
            // at (10, 10), and after a region at y 10 of height 200 the next goes at y 220.
            region.Location = new Point(10, this.regions.Count == 0 ? 10 : this.regions[this.regions.Count - 1].Bottom + 10);
            this.Add(region);
        }

        private void Open()
        {
            using (var reader = new XmlTextReader(this.path))
            {
                while (reader.Read())
                {
                    // Every element named by the plug-in's tag becomes a region, at any depth of
                    // the file, and keeps the Location it reads.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == this.plugin.TagName)
                    {
                        RegionBase region = this.plugin.CreateNew();
                        region.FromXml(reader, new FileParsingContext());
                        this.Add(region);
                    }
                }
            }
        }

        private void Save()
        {
            using (var writer = new XmlTextWriter(this.path, null) { Formatting = Formatting.Indented })
            {
                // Open does not check this root, since it finds regions by tag name only.
                writer.WriteStartElement("worksheet");
                foreach (RegionBase region in this.regions)
                {
                    writer.WriteStartElement(this.plugin.TagName);
                    // ToXml writes attributes, so it has to run while the region's element is
                    // still open.
                    region.ToXml(writer, new FileParsingContext());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
