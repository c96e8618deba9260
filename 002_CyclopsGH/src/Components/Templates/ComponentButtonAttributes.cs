/*
 * Component attributes that grow the standard layout by a 22-unit strip at the bottom and draw a
 * clickable button in it. A left click on the button calls MouseDownHandler and captures the
 * mouse. The capture is released on mouse up, or on a move once the left button is no longer held.
 * _buttonDown selects the pressed fill while drawing, _captured tracks the capture, and every
 * change of state repaints the owner.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cyclops.GH.Components.Templates {
    public class ComponentButtonAttributes : GH_ComponentAttributes {
        public string ButtonText { get; set; } = "Add";
        public ComponentButtonAttributes(IGH_Component owner) : base(owner) { }
        private RectangleF _button;
        private bool _buttonDown;
        private bool _captured;
        /// <summary>
        /// Invoked directly from RespondToMouseDown; ButtonFilterResults attaches its
        /// Button_DoClick here.
        /// </summary>
        public EventHandler MouseDownHandler;

        /// <summary>
        /// Fill used only while the button is pressed.
        /// </summary>
        private static readonly Color _buttonColor = Color.FromArgb(66, 148, 212);
        protected override void Layout() {
            base.Layout();
            // Converting to an integer rectangle makes the strip and button edges fall on whole
            // units.
            var bounds = GH_Convert.ToRectangle(Bounds);
            bounds.Height += 22;
            var button = bounds;

            // The button takes the added strip, and Inflate(-2, -2) leaves a 2-unit margin; e.g. Y
            // 100 and height 60 become height 82, so the button spans Y 160–182 before inflation
            // and Y 162 with height 18 after.
            button.Y = button.Bottom - 22;
            button.Height = 22;
            button.Inflate(-2, -2);

            Bounds = bounds;
            _button = button;
        }
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) {
            base.Render(canvas, graphics, channel);

            // The button is drawn only on the Objects channel, after the base class has drawn the
            // component body.
            if (channel != GH_CanvasChannel.Objects) return;
            var capsule = GH_Capsule.CreateCapsule(_button, GH_Palette.White, 1, 9);
            var style = Owner.Locked ? GH_Skin.palette_locked_standard : GH_Skin.palette_black_standard;
            // When released, the button uses the palette background (the locked palette if the
            // owner is locked); when pressed, its outline shape is filled with the blue colour.
            if (!_buttonDown) capsule.RenderEngine.RenderBackground(graphics, canvas.Viewport.Zoom, style);
            else {
                var brush = new SolidBrush(_buttonColor);
                graphics.FillPath(brush, capsule.OutlineShape);
                brush.Dispose();
            }
            capsule.RenderEngine.RenderOutlines(graphics, canvas.Viewport.Zoom, style);
            var textBrush = new SolidBrush(style.Text);
            if (!string.IsNullOrEmpty(ButtonText))
                graphics.DrawString(ButtonText, GH_FontServer.StandardAdjusted, textBrush, capsule.Box_Content, GH_TextRenderingConstants.CenterCenter);
            textBrush.Dispose();
            capsule.Dispose();
        }
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) {
            GH_ObjectResponse rc;
            // Clicks are ignored below half zoom, when the component is locked, outside the button
            // or with any other mouse button, and are then handled by the base class.
            if (e.Button == MouseButtons.Left && sender.Viewport.Zoom >= 0.5F && _button.Contains(e.CanvasLocation) && !Owner.Locked) {
                _captured = true;
                _buttonDown = true;
                MouseDownHandler(this, EventArgs.Empty);
                // Capturing makes the canvas send the matching mouse-up to these attributes so the
                // pressed state can be cleared.
                rc = GH_ObjectResponse.Capture;
                Owner.OnDisplayExpired(true);
            } else
                rc = base.RespondToMouseDown(sender, e);
            return rc;
        }
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) {
            GH_ObjectResponse rc;
            // The non-short-circuit | checks both flags, and either one being set resets both and
            // releases the capture.
            if (_buttonDown | _captured) {
                _captured = false;
                _buttonDown = false;
                rc = GH_ObjectResponse.Release;
                Owner.OnDisplayExpired(true);
            } else
                rc = base.RespondToMouseUp(sender, e);
            return rc;
        }
        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) {
            GH_ObjectResponse rc;
            // A move during capture without the left button held means the release was missed, so
            // the button state is reset here.
            if (_captured & e.Button != MouseButtons.Left) {
                _captured = false;
                _buttonDown = false;
                rc = GH_ObjectResponse.Release;
                Owner.OnDisplayExpired(true);
            } else
                rc = base.RespondToMouseMove(sender, e);
            return rc;
        }
    }
}
