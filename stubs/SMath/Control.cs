// Stand-in for SMath Studio's plug-in API (namespace SMath.Control). SMath Studio is the host program and
// can't be had here: this plain replacement holds only what the plug-in and the example call.
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace SMath.Control
{
    public class FileParsingContext
    {
    }

    public abstract class RegionBase
    {
        protected RegionBase()
        {
        }

        protected RegionBase(RegionBase region)
        {
            this.Location = region.Location;
            this.Size = region.Size;
        }

        public Size Size { get; set; }

        public Point Location { get; set; }

        public bool Focused { get; set; }

        public int Right
        {
            get { return this.Location.X + this.Size.Width; }
        }

        public int Bottom
        {
            get { return this.Location.Y + this.Size.Height; }
        }

        // The Windows Forms control that holds the region on the worksheet.
        public System.Windows.Forms.Control Parent { get; set; }

        public void Invalidate()
        {
            if (this.Parent != null)
                this.Parent.Invalidate();
        }

        public abstract RegionBase Clone();

        public virtual void OnPaint(PaintEventArgs e)
        {
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        public virtual void FromXml(XmlTextReader reader, FileParsingContext parsingContext)
        {
            this.Location = new Point(Convert.ToInt32(reader.GetAttribute("left")), Convert.ToInt32(reader.GetAttribute("top")));
        }

        public virtual void ToXml(XmlTextWriter writer, FileParsingContext parsingContext)
        {
            writer.WriteAttributeString("left", this.Location.X.ToString());
            writer.WriteAttributeString("top", this.Location.Y.ToString());
        }
    }
}
