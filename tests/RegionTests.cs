// The plug-in's jobs, through PluginRegion and Control joined as SMath Studio joins them:
// the menu button pressed, the region placed on a Panel, painted and clicked with the host's coordinates.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Regions;
using SMath.Control;
using SMath.Manager;
using Xunit;
using Region = Regions.Control;

public class RegionTests
{
    // Centres of the bottom, right and corner holders of a 200x200 region at (20, 30) on the sheet.
    static readonly Point[] Holders = { new Point(119, 226), new Point(216, 129), new Point(216, 226) };

    /// <summary>
    /// This follows the host's path: initialize, press the first menu button, and take the region
    /// it hands back. The Panel gives Invalidate and cursor changes a control, and the fixed
    /// Location makes Holders and At line up.
    /// </summary>
    static Region Insert()
    {
        var plugin = new PluginRegion();
        plugin.Initialize();
        var args = new MenuButtonArgs();
        plugin.MenuItems[0].Activate(args);
        var region = (Region)args.CurrentRegion;
        region.Parent = new Panel();
        region.Location = new Point(20, 30);
        return region;
    }

    static Bitmap Paint(Region region)
    {
        // 300x300 holds a 200x200 region at (20, 30) with room to grow.
        var sheet = new Bitmap(300, 300);
        using (Graphics g = Graphics.FromImage(sheet))
        {
            g.Clear(Color.White);
            region.OnPaint(new PaintEventArgs(g, new Rectangle(region.Location, region.Size)));
        }
        return sheet;
    }

    // A point of the sheet as the host hands it to the region: relative to its Location plus 4 px.
    static MouseEventArgs At(Region region, int x, int y)
    {
        return new MouseEventArgs(MouseButtons.Left, 1, x - region.Location.X - 4, y - region.Location.Y - 4, 0);
    }

    static void AssertShows(Region region, string text)
    {
        // The compared band starts 1 px inside the region, so its frame is left out. It covers x
        // from Location.X + 1 to + 149 and y to + 39, and must match the text pixel for pixel.
        Bitmap sheet = Paint(region), expected = new Bitmap(300, 300);
        using (Graphics g = Graphics.FromImage(expected))
        {
            g.Clear(Color.White);
            g.DrawString(text, new Font("Courier New", 10, FontStyle.Bold), Brushes.Black, region.Location.X + 10, region.Location.Y + 10);
        }
        for (int x = region.Location.X + 1; x < region.Location.X + 150; x++)
            for (int y = region.Location.Y + 1; y < region.Location.Y + 40; y++)
                Assert.Equal(expected.GetPixel(x, y).ToArgb(), sheet.GetPixel(x, y).ToArgb());
    }

    static Region Load(string xml)
    {
        var reader = new XmlTextReader(new StringReader(xml));
        // The reader is put on the root element, where FromXml expects to start.
        reader.MoveToContent();
        // CreateNew is called here on a plug-in that was never initialized.
        RegionBase region = new PluginRegion().CreateNew();
        region.FromXml(reader, new FileParsingContext());
        return (Region)region;
    }

    [Fact]
    public void PluginRegistersItsRegionAndMenuButton()
    {
        var plugin = new PluginRegion();
        plugin.Initialize();
        AssemblyInfo dependence = Assert.Single(plugin.Dependences);
        Assert.Equal("SMath Studio", dependence.Title);
        Assert.Equal(new Version(0, 96), dependence.Version);
        Assert.Equal(new Guid("a37cba83-b69c-4c71-9992-55ff666763bd"), dependence.Guid);
        MenuButton button = Assert.Single(plugin.MenuItems);
        Assert.Equal("Control", button.Title);
        Assert.Equal(MenuButtonBehavior.OpensAndClosesTheMotherMenu, button.Behavior);
        Assert.Equal("control", plugin.TagName);
        Assert.Equal(new[] { DataFormats.UnicodeText }, plugin.SupportedClipboardFormats);
        Assert.Empty(plugin.DragAndDropFileTypes);
        Assert.Empty(plugin.GetContextMenuItems(new MenuContext()));

        var args = new MenuButtonArgs();
        button.Activate(args);
        Assert.IsType<Region>(args.CurrentRegion);
        // New regions are 200x200 until resized.
        Assert.Equal(new Size(200, 200), plugin.CreateNew().Size);
    }

    [Fact]
    public void QuickSecondReleaseInsideIsADoubleClick()
    {
        Region region = Insert();
        region.OnMouseUp(At(region, 60, 60));
        AssertShows(region, "OnClick");
        // A second release at the same point right away shows OnDoubleClick.
        region.OnMouseUp(At(region, 60, 60));
        AssertShows(region, "OnDoubleClick");
        // x 219 is the region's last column (20 + 200 - 1), so this release is still inside but at
        // another point.
        region.OnMouseUp(At(region, 219, 60));
        AssertShows(region, "OnClick");
    }

    [Fact]
    public void ReleaseAfterTheDoubleClickTimeIsAClick()
    {
        Region region = Insert();
        region.OnMouseUp(At(region, 60, 60));
        region.OnMouseUp(At(region, 60, 60));
        // Messages are pumped for the system double-click time plus 300 ms before the third
        // release.
        DateTime end = DateTime.Now.AddMilliseconds(SystemInformation.DoubleClickTime + 300);
        while (DateTime.Now < end)
            Application.DoEvents();
        region.OnMouseUp(At(region, 60, 60));
        AssertShows(region, "OnClick");
    }

    [Theory]
    [InlineData(0, 200, 220, 200, 9)]
    [InlineData(1, 210, 200, 9, 200)]
    [InlineData(2, 210, 220, 9, 9)]
    public void DraggingAHolderResizes(int holder, int width, int height, int narrowest, int lowest)
    {
        Region region = Insert();
        // The region is focused and painted before the press, as on a sheet where holders show
        // only on a focused region.
        region.Focused = true;
        Paint(region);
        Point p = Holders[holder];
        region.OnMouseDown(At(region, p.X, p.Y));
        // Each row drags by (10, 20). The bottom holder adds 20 to the height, the right holder
        // adds 10 to the width, and the corner holder does both.
        region.OnMouseMove(At(region, p.X + 10, p.Y + 20));
        Assert.Equal(new Size(width, height), region.Size);
        Assert.Same(new[] { Cursors.SizeNS, Cursors.SizeWE, Cursors.SizeNWSE }[holder], region.Parent.Cursor);
        AssertShows(region, "OnResize");
        // Dragging far up and left stops each resized side at 9 px.
        region.OnMouseMove(At(region, p.X - 300, p.Y - 300));
        Assert.Equal(new Size(narrowest, lowest), region.Size);
    }

    [Fact]
    public void OnlyAHeldHolderResizes()
    {
        Region region = Insert();
        region.Focused = true;
        Paint(region);
        // (100, 100) lies inside the region but on no holder, so this drag must not resize.
        region.OnMouseDown(At(region, 100, 100));
        region.OnMouseMove(At(region, 120, 130));
        region.OnMouseUp(At(region, 120, 130));
        region.OnMouseDown(At(region, 216, 226));
        region.OnMouseUp(At(region, 216, 226));
        // Moving after the corner holder is released must not resize either.
        region.OnMouseMove(At(region, 236, 246));
        Assert.Equal(new Size(200, 200), region.Size);
    }

    [Fact]
    public void PaintDrawsTheFrameAndTheHoldersOnlyWhenFocused()
    {
        Region region = Insert();
        Bitmap plain = Paint(region);
        // Unfocused, the frame is drawn at the left edge (20, 100) and the last pixel (219, 229),
        // while the corner holder's centre stays white.
        Assert.Equal(Color.Black.ToArgb(), plain.GetPixel(20, 100).ToArgb());
        Assert.Equal(Color.Black.ToArgb(), plain.GetPixel(219, 229).ToArgb());
        Assert.Equal(Color.White.ToArgb(), plain.GetPixel(216, 226).ToArgb());
        region.Focused = true;
        Bitmap focused = Paint(region);
        foreach (Point holder in Holders)
            Assert.Equal(Color.Black.ToArgb(), focused.GetPixel(holder.X, holder.Y).ToArgb());
    }

    [Fact]
    public void SizeAndPlaceAreSavedAndLoaded()
    {
        Region region = Insert();
        region.Size = new Size(150, 90);
        var text = new StringWriter();
        using (var writer = new XmlTextWriter(text))
        {
            writer.WriteStartElement("control");
            region.ToXml(writer, new FileParsingContext());
            writer.WriteEndElement();
        }
        Region loaded = Load(text.ToString());
        Assert.Equal(region.Size, loaded.Size);
        Assert.Equal(region.Location, loaded.Location);
        // A missing attribute keeps the default 200 for that side.
        Assert.Equal(new Size(120, 200), Load("<control width=\"120\" />").Size);
        Assert.Equal(new Size(200, 80), Load("<control height=\"80\" />").Size);
    }

    [Fact]
    public void CloneKeepsSizeEnabledAndReadOnly()
    {
        Region region = Insert();
        region.Size = new Size(150, 90);
        region.Enabled = false;
        region.ReadOnly = true;
        Region copy = Assert.IsType<Region>(region.Clone());
        Assert.Equal(region.Size, copy.Size);
        Assert.False(copy.Enabled);
        Assert.True(copy.ReadOnly);
    }
}
