/*
 * Implements a resizable region for the host's worksheet that imitates part of the WinForms
 * Control surface, with many members as no-ops, and paints an offscreen bitmap framed by a black
 * rectangle. While focused, three square handles are drawn. Mouse down picks a handle and resize
 * direction, mouse move either raises ResizeHandler or sets the parent's cursor, and mouse up ends
 * resizing and raises Click or DoubleClick depending on a timer that each release starts. The
 * click, double-click and resize handlers write a label into the shared canvas and invalidate.
 * Width and height round-trip through XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

namespace Regions
{
    public class Control : SMath.Control.RegionBase
    {

        /// <summary>
        /// Raised from OnMouseUp when the double-click timer is not running or the release falls
        /// outside ClientRectangle, including a release that ends a resize drag.
        /// </summary>
        public event MouseEventHandler Click;



        /// <summary>
        /// Raised from OnMouseUp when the release comes while the timer started by the previous
        /// release is still running and lies inside ClientRectangle.
        /// </summary>
        public event MouseEventHandler DoubleClick;

        /// <summary>
        /// Raised on each mouse move while a handle drag is active. The constructors subscribe
        /// OnResize to it.
        /// </summary>
        public event MouseEventHandler ResizeHandler;

        public bool DesignMode
        {
            get { return false; }
        }

        private const float HolderWidth = 7;

        /// <summary>
        /// True from a mouse down on a handle until the next mouse up. OnMouseMove checks it to
        /// choose between resizing and cursor feedback.
        /// </summary>
        private bool resizeModeEnabled = false;
        private EnumResizeDirection resizeDirection;

        [System.ComponentModel.DefaultValue(true)]
        public bool Enabled { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ReadOnly { get; set; }

        public int Width
        {
            get
            {
                return this.Size.Width;
            }
            set
            {
                this.Size = new Size(value, this.Size.Height);
            }
        }

        public int Height
        {
            get
            {
                return this.Size.Height;
            }
            set
            {
                this.Size = new Size(this.Size.Width, value);
            }
        }

        public object Tag { get; set; }

        public virtual string Text { get; set; }

        /// <summary>
        /// Values map to holder indexes from OnMouseDown: 0 is bottom-middle, 1 is right-middle and
        /// 2 is the bottom-right corner.
        /// </summary>
        private enum EnumResizeDirection
        {
            None,
            UpDown,
            LeftRight,
            Both,
        }

        /// <summary>
        /// Pointer position in event coordinates from the last mouse down or move. OnResize reads
        /// it as the previous point.
        /// </summary>
        Point MousePosition;

        /// <summary>
        /// Always three rectangles, in the index order used by the switches in OnMouseDown and
        /// OnMouseMove.
        /// </summary>
        private List<RectangleF> holders;

        /// <summary>
        /// Offscreen bitmap painted each OnPaint. The canvas field draws into it, and OnResize
        /// replaces both together.
        /// </summary>
        Image image;

        Graphics canvas;

        /// <summary>
        /// Started on every mouse up and stopped by its own first tick. While it is enabled, the
        /// previous release was recent enough to count toward a double click.
        /// </summary>
        Timer dblclick;

        public Rectangle ClientRectangle
        {
            get
            {
                Size s = this.Size;
                // Size shrunk by 8 on each axis, so a 200x200 region gives (0, 0, 192, 192).
                return new Rectangle(0, 0, s.Width - 8, s.Height - 8);
            }
        }

        private ContextMenuStrip contextMenuStrip;

        public ContextMenuStrip ContextMenuStrip
        {
            get { return contextMenuStrip; }
            set { contextMenuStrip = value; }
        }

        public Control()
        {
            this.Size = new Size(200, 200);
            this.Click += OnClick;
            this.DoubleClick += OnDoubleClick;
            this.ResizeHandler += OnResize;

            this.resizeDirection = EnumResizeDirection.None;
            // Gives holders an initial value for hit tests. DrawFrame recomputes them on every
            // focused paint.
            this.CalculateHolders(new Rectangle(new Point(this.Right, this.Bottom), this.Size));

            // Properties
            Enabled = true;
            ReadOnly = false;

            // Some fields
            image = new Bitmap(this.Size.Width, this.Size.Height);
            canvas = Graphics.FromImage(image);
            contextMenuStrip = new ContextMenuStrip();
            dblclick = new Timer { Interval = SystemInformation.DoubleClickTime };
            dblclick.Tick += (sender, e) => dblclick.Stop();
        }

        /// <summary>
        /// Copies size, flags and bitmap pixels. The clone gets its own context menu and timer, and
        /// only its own handlers on the events.
        /// </summary>
        public Control(Control region) : base(region)
        {
            this.Size = region.Size;
            this.Click += OnClick;
            this.DoubleClick += OnDoubleClick;
            this.ResizeHandler += OnResize;

            this.resizeDirection = EnumResizeDirection.None;
            this.CalculateHolders(new Rectangle(new Point(this.Right, this.Bottom), this.Size));

            // Properties
            Enabled = region.Enabled;
            ReadOnly = region.ReadOnly;

            // Some fields
            image = new Bitmap(region.image);
            canvas = Graphics.FromImage(image);
            contextMenuStrip = new ContextMenuStrip();
            dblclick = new Timer { Interval = SystemInformation.DoubleClickTime };
            dblclick.Tick += (sender, e) => dblclick.Stop();
        }

        public override SMath.Control.RegionBase Clone()
        {
            return new Control(this);
        }

        /// <summary>
        /// No-op members like this keep WinForms-style calls compiling without effect.
        /// </summary>
        public void SuspendLayout()
        {
        }
        public void ResumeLayout(bool performLayout)
        {
        }

        /// <summary>
        /// Returns the point unchanged. No coordinate conversion is done.
        /// </summary>
        public Point PointToClient(Point p)
        {
            return p;
        }

        public virtual bool ProcessDialogKey(Keys keyData)
        {
            return false;
        }
        public virtual void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
        public void OnEvaluation(SMath.Math.Store store)
        {
        }
        public void SetStyle(ControlStyles style, bool b)
        {
        }
        public void Refresh()
        {
            this.Invalidate();
        }

        /// <summary>
        /// The rectangle is ignored, and the whole region is invalidated.
        /// </summary>
        public void Invalidate(Rectangle thumbRectangle)
        {
            this.Invalidate();
        }

        public void Focus()
        {
            this.Focused = true;
        }

        public virtual void OnPaintBackground(PaintEventArgs e)
        {
        }

        public override void FromXml(XmlTextReader reader, SMath.Control.FileParsingContext parsingContext)
        {
            // Missing or empty attributes fall back to 200. Non-numeric text makes Convert.ToInt32
            // throw FormatException.
            int width = 200;
            int height = 200;
            if (!String.IsNullOrEmpty(reader.GetAttribute("width")))
                width = Convert.ToInt32(reader.GetAttribute("width"));
            if (!String.IsNullOrEmpty(reader.GetAttribute("height")))
                height = Convert.ToInt32(reader.GetAttribute("height"));
            Size = new Size(width, height);

            base.FromXml(reader, parsingContext);
        }

        public override void ToXml(XmlTextWriter writer, SMath.Control.FileParsingContext parsingContext)
        {
            // Written before base output, in the same order that FromXml reads them.
            writer.WriteAttributeString("width", Size.Width.ToString());
            writer.WriteAttributeString("height", Size.Height.ToString());

            base.ToXml(writer, parsingContext);
        }

        /// <summary>
        /// Example with rect (0, 0, 200, 200): bottom-middle is at (95.5, 193), right-middle at
        /// (193, 95.5) and the corner at (193, 193), each 7 by 7. The math is float because
        /// HolderWidth is float.
        /// </summary>
        private void CalculateHolders(Rectangle rect)
        {
            this.holders = new List<RectangleF>(3);

            SizeF s = new SizeF(HolderWidth, HolderWidth);

            this.holders.Add(new RectangleF(new PointF(rect.X + (rect.Width - HolderWidth) / 2 - 1, rect.Bottom - HolderWidth), s));
            this.holders.Add(new RectangleF(new PointF(rect.Right - HolderWidth, rect.Y + (rect.Height - HolderWidth) / 2 - 1), s));
            this.holders.Add(new RectangleF(new PointF(rect.Right - HolderWidth, rect.Bottom - HolderWidth), s));
        }

        private void DrawFrame(Graphics g, Rectangle rect, bool focused)
        {
            if (focused)
            {
                // Recomputing here ties hit-testing to the geometry of the last focused paint.
                this.CalculateHolders(rect);
                this.holders.ForEach(x => g.FillRectangle(new SolidBrush(Color.Black), x));
            }
            // DrawRectangle covers width+1 by height+1 pixels, so shrinking by one keeps the
            // outline inside rect.
            rect.Width -= 1;
            rect.Height -= 1;
            g.DrawRectangle(new Pen(Color.Black), rect);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            if (image != null)
                g.DrawImage(image, e.ClipRectangle.Location);

            // The clip rectangle serves as both the image origin and the frame bounds.
            DrawFrame(g, e.ClipRectangle, this.Focused);
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            int holderIndex;
            base.OnMouseDown(e);
            // When not focused, a press resets the parent's cursor to the arrow. The cast requires
            // Parent to be a WinForms Control, or the assignment throws NullReferenceException.
            if (this.Focused)
            {
                this.resizeModeEnabled = true;
                this.MousePosition = e.Location;
                // Shifts the event point by Location plus 4 into the space the holders were built
                // in. FindIndex gives -1 when no handle is hit, which falls to default and leaves
                // resize mode off.
                holderIndex = this.holders.FindIndex(x => x.Contains(e.Location.X + this.Location.X + 4, e.Location.Y + this.Location.Y + 4));
                switch (holderIndex)
                {
                    case 0:
                        this.resizeDirection = EnumResizeDirection.UpDown;
                        break;
                    case 1:
                        this.resizeDirection = EnumResizeDirection.LeftRight;
                        break;
                    case 2:
                        this.resizeDirection = EnumResizeDirection.Both;
                        break;
                    default:
                        this.resizeDirection = EnumResizeDirection.None;
                        this.resizeModeEnabled = false;
                        break;
                }
            }
            else
            {
                (this.Parent as System.Windows.Forms.Control).Cursor = Cursors.Arrow;
            }

            // Repaints after every press so the frame and handles reflect the current focus state.
            this.Invalidate();
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            int holderIndex;
            base.OnMouseMove(e);
            if (this.Focused)
            {
                if (this.resizeModeEnabled)
                {
                    ResizeHandler(this, e);
                }
                else
                {
                    // Hovering only changes the parent's cursor. It does not change the resize
                    // state.
                    holderIndex = this.holders.FindIndex(x => x.Contains(e.Location.X + this.Location.X + 4, e.Location.Y + this.Location.Y + 4));
                    switch (holderIndex)
                    {
                        case 0:
                            (this.Parent as System.Windows.Forms.Control).Cursor = Cursors.SizeNS;
                            break;
                        case 1:
                            (this.Parent as System.Windows.Forms.Control).Cursor = Cursors.SizeWE;
                            break;
                        case 2:
                            (this.Parent as System.Windows.Forms.Control).Cursor = Cursors.SizeNWSE;
                            break;
                        default:
                            break;
                    }
                }
            }
            // Updated after ResizeHandler runs, so OnResize measures the delta against the
            // previous position.
            this.MousePosition = e.Location;
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Ends any drag before choosing between Click and DoubleClick.
            this.resizeModeEnabled = false;
            this.resizeDirection = EnumResizeDirection.None;

            if (dblclick.Enabled && ClientRectangle.Contains(e.Location))
            {
                DoubleClick(this, e);
            }
            else
            {
                Click(this, e);
            }

            // Started after the click decision, so only the next release sees it running.
            dblclick.Start();
        }

        protected virtual void OnClick(object sender, MouseEventArgs e)
        {
            // Clears the shared canvas so the label replaces the previous one.
            this.canvas.Clear(Color.White);
            this.canvas.DrawString("OnClick", new Font("Courier New", 10, FontStyle.Bold), new SolidBrush(Color.Black),
                10, 10);

            this.Invalidate();
        }

        protected virtual void OnDoubleClick(object sender, MouseEventArgs e)
        {
            this.canvas.Clear(Color.White);
            this.canvas.DrawString("OnDoubleClick", new Font("Courier New", 10, FontStyle.Bold), new SolidBrush(Color.Black), 
                10, 10);
            this.Invalidate();
        }

        protected virtual void OnResize(object sender, MouseEventArgs e)
        {
            // Offsets are the previous point minus the current one. Dragging down from y=100 to
            // y=105 gives offsetY = -5, so the height grows by 5.
            int offsetX = this.MousePosition.X - e.Location.X,
                offsetY = this.MousePosition.Y - e.Location.Y;

            switch (this.resizeDirection)
            {
                case EnumResizeDirection.UpDown:
                    (this.Parent as System.Windows.Forms.Control).Cursor = Cursors.SizeNS;
                    this.Size = new Size(this.Size.Width, this.Size.Height - offsetY);
                    break;
                case EnumResizeDirection.LeftRight:
                    (this.Parent as System.Windows.Forms.Control).Cursor = Cursors.SizeWE;
                    this.Size = new Size(this.Size.Width - offsetX, this.Size.Height);
                    break;
                case EnumResizeDirection.Both:
                    (this.Parent as System.Windows.Forms.Control).Cursor = Cursors.SizeNWSE;
                    this.Size = new Size(this.Size.Width - offsetX, this.Size.Height - offsetY);
                    break;
                default:
                    break;
            }
            // A 9-pixel minimum keeps ClientRectangle at least 1x1, since Bitmap rejects zero or
            // negative sizes.
            this.Size = new Size(Math.Max(this.Size.Width, 9), Math.Max(this.Size.Height, 9));

            // Reallocates the bitmap at client size on every move event, discarding the previous
            // drawing. The canvas is rebuilt to target the new image.
            this.image = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
            this.canvas = Graphics.FromImage(image);
            this.canvas.Clear(Color.White);
            this.canvas.DrawString("OnResize", new Font("Courier New", 10, FontStyle.Bold), new SolidBrush(Color.Black), 
                10, 10);
            this.Invalidate();
        }

        public virtual void OnScroll(ScrollEventArgs e)
        {
        }

        public virtual void OnSizeChanged(EventArgs e)
        {
        }

        public virtual void OnEnabledChanged(EventArgs e)
        {
        }

    }

}
