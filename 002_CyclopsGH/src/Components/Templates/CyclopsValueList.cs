/*
 * A Grasshopper parameter that outputs one string chosen from a fixed list through a dropdown
 * drawn on the canvas. Derived lists call SetValueList to fill ListItems, keyed by Name, and the
 * first entry becomes the selection. The selected Name is saved on write and looked up again on
 * read. CyclopsValueListAttributes lays out an icon, the nickname and a box showing the selected
 * name with an arrow, and stores each item's hit boxes in its ListValue. Clicking the arrow opens
 * a menu of all items; picking one calls SelectItem, which expires the solution so
 * CollectVolatileData_Custom emits the new Value at path {0}.
 */
using Cyclops.GH.Helpers;
using Cyclops.Helpers;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cyclops.Properties;
using GH_IO.Serialization;
using Color = System.Drawing.Color;
using SolidBrush = System.Drawing.SolidBrush;
using StringBuilder = System.Text.StringBuilder;
using System.Drawing;
using System.Drawing.Drawing2D;
using IO = System.IO;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;
using Image = System.Drawing.Image;
using Bitmap = System.Drawing.Bitmap;

namespace Cyclops.GH.Components.Templates
{
    /// <summary>
    /// One dropdown entry: Name is both the dictionary key and the shown label, Value is what the
    /// parameter outputs, and Description and ValueType feed the menu tooltip. The three boxes are
    /// set during layout and used for drawing and hit tests.
    /// </summary>
    public class ListValue
    {
        public string Description = "";
        public string Name = "";
        public string Value = "";
        public string ValueType = "";

        private RectangleF _boxLeft;
        private RectangleF _boxName;
        private RectangleF _boxRight;

        public RectangleF BoxName()
        {
            return _boxName;
        }

        public RectangleF BoxLeft()
        {
            return _boxLeft;
        }        
        
        public RectangleF BoxRight()
        {
            return _boxRight;
        }

        /// <summary>
        /// Example: bounds 100 wide at X 0 give a name box 78 wide starting at 0 and a 22-wide
        /// arrow box from 78 to 100; the left box has zero width.
        /// </summary>
        internal void SetDropdownBounds(RectangleF bounds)
        {
            _boxLeft = new RectangleF(bounds.X, bounds.Y, 0, bounds.Height);
            _boxName = new RectangleF(bounds.X, bounds.Y, bounds.Width - 22, bounds.Height);
            _boxRight = new RectangleF(bounds.Right - 22, bounds.Y, 22, bounds.Height);
        }

        /// <summary>
        /// Zero-size boxes contain no point, so hit tests on items that are not selected never
        /// succeed.
        /// </summary>
        internal void SetEmptyBounds(RectangleF bounds)
        {
            _boxLeft = new RectangleF(bounds.X, bounds.Y, 0, 0);
            _boxName = new RectangleF(bounds.X, bounds.Y, 0, 0);
            _boxRight = new RectangleF(bounds.X, bounds.Y, 0, 0);
        }
    }
    public abstract class CyclopsValueList : GH_Param<GH_String>, IVersionedComponent
    {
        /// <summary>
        /// Replaced as a whole by SetValueList; until then it is empty and SelectedItem stays null.
        /// </summary>
        public Dictionary<string, ListValue> ListItems { get; private set; } = new Dictionary<string, ListValue>();

        protected CyclopsValueList() : base(new GH_InstanceDescription()) { }

        protected override Bitmap Icon => ResourceHelpers.GetResource("Ctor_Enum");
        
        public ListValue SelectedItem { get; private set; }
        /// <summary>
        /// Null when nothing is selected, which leaves the output empty and makes Render use the
        /// grey palette.
        /// </summary>
        public string Value => SelectedItem?.Value;

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            CyclopsVersion.WriteVersion(this, writer);

            // With no selection no key is written, so Read falls back to the first item.
            if(SelectedItem != null)
                writer.SetString("CyclopsValueList", SelectedItem.Name);
            
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            CyclopsVersion.ReadVersion(this, reader);
            
            string selectedItem = null;
            reader.TryGetString("CyclopsValueList", ref selectedItem);

            // Lookup works only if SetValueList has filled ListItems before Read runs. A missing
            // or unknown saved name falls back to the first item, and with an empty list the
            // current selection is left as it is.
            if (selectedItem != null && ListItems.TryGetValue(selectedItem, out var item))
            {
                SelectedItem = item;
            }        
            else if (ListItems.Any())
            {
                SelectedItem = ListItems.Values.First();
            }

            return base.Read(reader);
        }

        public string Version { get; set; }

        protected void SetValueList(IEnumerable<ListValue> listItems)
        {
            // ToDictionary throws on duplicate Names and First throws on an empty sequence, so the
            // list must be non-empty with unique names.
            ListItems = listItems.ToDictionary(x => x.Name, x => x);
            
            SelectedItem = ListItems.Values.First();
        }

        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            
            CyclopsVersion.SetVersion(this);
        }

        public override void CreateAttributes()
        {
            m_attributes = new CyclopsValueListAttributes(this);
        }

        /// <summary>
        /// Unknown names are ignored; a known name replaces the selection and expires the solution
        /// so downstream components are recomputed with the new value.
        /// </summary>
        public void SelectItem(string name)
        {
            if (!ListItems.ContainsKey(name)) return;
            SelectedItem = ListItems[name];
            ExpireSolution(true);
        }

        protected override void CollectVolatileData_Custom()
        {
            // Output is always rebuilt from the selection alone: either a single GH_String at path
            // {0}, index 0, or an empty tree.
            VolatileData.Clear();

            if (Value != null)
                AddVolatileData(new GH_Path(0), 0, new GH_String(Value));
        }
    }

    /// <summary>
    /// Canvas attributes for CyclopsValueList: an output grip but no input grip, with layout,
    /// drawing and the dropdown click handled here.
    /// </summary>
    public class CyclopsValueListAttributes : GH_Attributes<CyclopsValueList>
    {
        public CyclopsValueListAttributes(CyclopsValueList owner) : base(owner) { }

        public override bool HasInputGrip => false;
        public override bool HasOutputGrip => true;
        

        /// <summary>
        /// Working rectangle that Layout uses while it widens Bounds step by step.
        /// </summary>
        private RectangleF ItemBounds { get; set; }
        
        private RectangleF NameBounds { get; set; }
        private RectangleF IconBounds { get; set; }
        
        private static Bitmap _iconGreyscale;        
        /// <summary>
        /// Greyscale, dulled and blurred copy of the icon, built on first use and cached in a
        /// static field shared by all instances; Render draws it when the owner is locked.
        /// Release(true) ends the pixel edit so the filtered result is in the bitmap before it is
        /// cached.
        /// </summary>
        private static Bitmap IconGreyscale
        {
            get
            {
                if (_iconGreyscale != null)
                    return _iconGreyscale;
                
                var greyscale = new Bitmap(Icon);
                var memoryBitmap = new GH_MemoryBitmap(greyscale);
                
                memoryBitmap.Filter_GreyScale();
                memoryBitmap.Filter_Dullify();
                memoryBitmap.Filter_Blur(3, 1);
                memoryBitmap.Release(true);
                
                _iconGreyscale = greyscale;

                return _iconGreyscale;
            }
        }

        private static Bitmap Icon => ResourceHelpers.GetResource("Enum_16");

        /// <summary>
        /// Layout grows leftwards from the pivot: the dropdown box is placed first, then the
        /// nickname area to its left, then a 16x16 icon, then 5 units of padding. Example: a
        /// dropdown at X 100 and a nickname measuring 35 (plus 5 gives 40) put the name box from 60
        /// to 100 and the icon from 44 to 60 at Y+3, centred in the 22 height, and final bounds
        /// start at 39.
        /// </summary>
        protected override void Layout()
        {
            LayoutDropDown();

            ItemBounds = Bounds;
            
            var space = Bounds;
            // A zero-width name box tells Render to skip the icon, the nickname and the etch when
            // NickName is null.
            NameBounds = new RectangleF(space.X, space.Y, 0, space.Height);
            
            if (Owner.NickName == null)
            {
                return;
            }
            
            var nameWidth = GH_FontServer.StringWidth(Owner.NickName, GH_FontServer.Standard) + 5;
            
            space = Bounds;
            NameBounds = new RectangleF(space.X - nameWidth, space.Y, nameWidth, space.Height);
            Bounds = RectangleF.Union(NameBounds, ItemBounds);
            
            ItemBounds = Bounds;
            
            space = Bounds;
            double x = space.X;
            double y = space.Y;
            double height = space.Height;
            
            IconBounds = new RectangleF((float) x - 16f, (float) (y + (height - 16.0) / 2.0), 16, 16);
            
            Bounds = RectangleF.Union(IconBounds, ItemBounds);
            
            // A union with a copy shifted 5 to the left only moves the left edge out by 5.
            Bounds = RectangleF.Union(Bounds, new RectangleF(Bounds.X - 5, Bounds.Y, Bounds.Width + 5, Bounds.Height));
        }

        /// <summary>
        /// Width is the widest item name plus padding plus 22 for the arrow, so the box keeps one
        /// size whichever item is selected; height is fixed at 22. The pivot is converted to whole
        /// coordinates first.
        /// </summary>
        private void LayoutDropDown()
        {
            var width = ItemMaximumWidth() + 22;
            Pivot = GH_Convert.ToPoint(Pivot);
            
            Bounds = new RectangleF(Pivot.X, Pivot.Y, width, 22);
            
            var item = Owner.SelectedItem;
            
            // Only the selected item gets real boxes, so mouse hit tests can only land on its
            // arrow.
            foreach (var i in Owner.ListItems.Values)
            {
                if (i == item)
                {
                    i.SetDropdownBounds(Bounds);
                }
                else
                {
                    i.SetEmptyBounds(Bounds);
                }
            }

        }
        
        private void RenderDropDown(Graphics graphics, Color color)
        {
            var item = Owner.SelectedItem;
            
            if (item == null)
                return;
            
            var drawBrush = new SolidBrush(color);
            
            graphics.DrawString(item.Name, GH_FontServer.StandardAdjusted, drawBrush, item.BoxName(), GH_TextRenderingConstants.CenterCenter);
            
            drawBrush.Dispose();

            RenderDownArrow(graphics, item.BoxRight(), color);
        }

        /// <summary>
        /// Takes the widest name in the standard font, with a floor of 20, and adds 10. Example:
        /// names measuring 12 and 35 give 45, and an empty list gives 30.
        /// </summary>
        private int ItemMaximumWidth()
        {
            var widths = from listItem in Owner.ListItems.Values
                select GH_FontServer.StringWidth(listItem.Name, GH_FontServer.Standard);
            
            return widths.Prepend(20).Max() + 10;
        }
        
        private bool _isDropdownOpen;
        private void RenderDownArrow(Graphics graphics, RectangleF bounds, Color color)
        {
            // Builds a triangle pointing down and centred in the arrow box: the tip is 6 below the
            // centre and the base is 6 above it and 12 wide.
            int x = Convert.ToInt32(bounds.X + 0.5f * bounds.Width);
            int y = Convert.ToInt32(bounds.Y + 0.5f * bounds.Height);
            
            PointF[] arrow = new PointF[]
            {
                new PointF(x, y + 6),
                new PointF(x + 6, y - 6),
                new PointF(x - 6, y - 6)
            };

            // While the menu is open the arrow is drawn in a fixed blue instead of the text
            // colour.
            if (_isDropdownOpen)
                color = Color.FromArgb(66, 148, 212);

            RenderShape(graphics, arrow, color);
        }

        /// <summary>
        /// Fills the polygon with a vertical gradient from the colour to a 50-offset shade across
        /// its bounding box, inflated by 1. It adds a fading white inner highlight only when
        /// ZoomFadeMedium is above zero, then draws a 1-unit outline whose alpha follows
        /// ZoomFadeLow.
        /// </summary>
        private void RenderShape(Graphics graphics, PointF[] points, Color color)
        {
            int medium = GH_Canvas.ZoomFadeMedium;
            
            float minX = points[0].X;
            float maxX = minX;
            float minY = points[0].Y;
            float maxY = minY;
            
            for (int index = 1; index <= points.Length - 1; ++index)
            {
                minX = Math.Min(minX, points[index].X);
                
                maxX = Math.Max(maxX, points[index].X);
                
                minY = Math.Min(minY, points[index].Y);
                
                maxY = Math.Max(maxY, points[index].Y);
            }
            
            RectangleF boundingBox = RectangleF.FromLTRB(minX, minY, maxX, maxY);
            
            boundingBox.Inflate(1f, 1f);
            
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush(boundingBox, color, GH_GraphicsUtil.OffsetColour(color, 50), LinearGradientMode.Vertical);
            
            linearGradientBrush.WrapMode = WrapMode.TileFlipXY;
            
            graphics.FillPolygon(linearGradientBrush, points);
            
            linearGradientBrush.Dispose();
            
            if (medium > 0)
            {
                // Highlight alpha is half of ZoomFadeMedium, for example 200 gives 100, fading to
                // fully transparent down the shape.
                Color startColor = Color.FromArgb(Convert.ToInt32(0.5 * medium), Color.White);
                
                Color endColor = Color.FromArgb(0, Color.White);
                
                LinearGradientBrush highlightBrush = new LinearGradientBrush(boundingBox, startColor, endColor, LinearGradientMode.Vertical)
                {
                    
                    WrapMode = WrapMode.TileFlipXY
                    
                };
                
                // The compound array draws only the first half of the 3-unit pen width.
                Pen pen = new Pen(highlightBrush, 3f)
                {
                    
                    LineJoin = LineJoin.Round,
                
                    CompoundArray = new float[2] { 0.0f, 0.5f }
                
                };
                
                graphics.DrawPolygon(pen, points);
                
                highlightBrush.Dispose();
                
                pen.Dispose();
            }
            
            using (var outline = new Pen(Color.FromArgb(GH_Canvas.ZoomFadeLow, GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Normal, this).Text), 1f)
            {
                
                LineJoin = LineJoin.Round
            
            })
                graphics.DrawPolygon(outline, points);
        }

        /// <summary>
        /// The menu opens only on a left click, with the owner unlocked and a selection present,
        /// inside the selected item's arrow box; any other click goes to the base handler.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left && !Owner.Locked)
            {
                var item = Owner.SelectedItem;
                if (item != null)
                {
                    if (item.BoxRight().Contains(e.CanvasLocation))
                    {
                        var dropdown = new ToolStripDropDownMenu();
                        var selected = Owner.SelectedItem;
                    
                        foreach (var listItem in Owner.ListItems.Values)
                        {
                            var menuItem = new ToolStripMenuItem(listItem.Name);
                            menuItem.Click += ValueMenuItem_Click;
                            menuItem.MouseHover += ValueMenuItem_Hover;
                            menuItem.MouseLeave += ValueMenuItem_Leave;
                            // Each menu item's Tag holds its own ToolTip and the description,
                            // which the hover and leave handlers read back; the title adds the
                            // ValueType in brackets when one is set.
                            menuItem.Tag = new Tuple<ToolTip, string>(
                                new ToolTip()
                                {
                                    ToolTipTitle = string.IsNullOrWhiteSpace(listItem.ValueType) ? listItem.Name : $"{listItem.Name} [{listItem.ValueType}]",
                                    InitialDelay = 500,
                                    ReshowDelay = 200,
                                    UseAnimation = false,
                                    UseFading = false
                                },
                                listItem.Description
                            );

                            if (listItem == selected)
                                menuItem.Checked = true;

                            dropdown.Items.Add(menuItem);
                        }

                        dropdown.Closed += DropdownClosed;
                    
                        // The flag and the display refresh turn the arrow blue while the menu is
                        // open, and DropdownClosed resets both; returning Capture claims the mouse
                        // event for this object.
                        _isDropdownOpen = true;
                        Owner.OnDisplayExpired(true);
                        dropdown.Show(sender, e.ControlLocation);
                        return GH_ObjectResponse.Capture;
                    }
                }
            }

            return base.RespondToMouseDown(sender, e);
        }

        private void ValueMenuItem_Click(object sender, EventArgs e)
        {
            var menuItem = (ToolStripMenuItem) sender;

            // Clicking the item that is already checked does nothing, so no recompute is
            // triggered.
            if (menuItem.Checked)
                return;

            // The menu text is the item's Name, which is the dictionary key that SelectItem looks
            // up.
            Owner.SelectItem(menuItem.Text);
        }

        private void DropdownClosed(object sender, EventArgs e)
        {
            _isDropdownOpen = false;
            
            Owner.OnDisplayExpired(true);
        }
        
        private static void ValueMenuItem_Hover(object sender, EventArgs e)
        {
            var menuItem = (ToolStripMenuItem)sender;
            var tag = (Tuple<ToolTip, string>)menuItem.Tag;

            var parent = menuItem.GetCurrentParent();

            // An empty description shows "-"; the tip appears at the item's lower-right corner for
            // up to 10 seconds.
            tag.Item1.Show(string.IsNullOrWhiteSpace(tag.Item2) ? "-" : tag.Item2, parent, menuItem.Bounds.Right, menuItem.Bounds.Bottom, 10000);
        }

        private static void ValueMenuItem_Leave(object sender, EventArgs e)
        {
            var menuItem = (ToolStripMenuItem)sender;
            var tag = (Tuple<ToolTip, string>)menuItem.Tag;

            var parent = menuItem.GetCurrentParent();

            tag.Item1.Hide(parent);
        }
        
        /// <summary>
        /// Draws only in the Objects channel: first the capsule, grey when Value is null or blank.
        /// If zoom fade leaves any alpha, it then draws the icon, the nickname and a vertical etch
        /// that separates them from the dropdown, and finally the selected name and arrow.
        /// </summary>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects)
                return;
            
            var palette = string.IsNullOrWhiteSpace(Owner.Value) ? GH_Palette.Grey : GH_Palette.Normal;
            var style = GH_CapsuleRenderEngine.GetImpliedStyle(palette, this);

            GH_Capsule capsule = GH_Capsule.CreateCapsule(Bounds, palette);
            
            capsule.AddOutputGrip(base.OutputGrip.Y);
            capsule.Render(canvas.Graphics, this.Selected, this.Owner.Locked, true);
            capsule.Dispose();
            
            int alpha = GH_Canvas.ZoomFadeLow;
            if (alpha <= 0)
                return;
            
            canvas.SetSmartTextRenderingHint();
            Color textColor = Color.FromArgb(alpha, style.Text);
            if (NameBounds.Width > 0.0)
            {
                var drawBrush = new SolidBrush(textColor);
                
                // A locked owner shows the cached greyscale icon instead of the normal one.
                graphics.DrawImage(Owner.Locked ? IconGreyscale : Icon, IconBounds);
                graphics.DrawString(Owner.NickName, GH_FontServer.StandardAdjusted, drawBrush, NameBounds, GH_TextRenderingConstants.CenterCenter);
                
                drawBrush.Dispose();

                int left = Convert.ToInt32(NameBounds.Right);
                int top = Convert.ToInt32(NameBounds.Top);
                int bottom = Convert.ToInt32(NameBounds.Bottom);
                
                GH_GraphicsUtil.EtchFadingVertical(graphics, top, bottom, left, Convert.ToInt32(0.8 * alpha), Convert.ToInt32(0.3 * alpha));
            }

            RenderDropDown(graphics, textColor);
        }

    }
}
