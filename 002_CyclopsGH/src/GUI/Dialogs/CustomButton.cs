/*
 * Draws a rounded button on a Drawable and raises its own Clicked event. The mouse handlers keep
 * hover and pressed flags and call Invalidate after each change so OnPaint redraws from them.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace CustomControls
{
    public class CustomButton : Drawable
    {
        public string Text { get; set; }
        public Font Font { get; set; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public Color? ActiveColor { get; set; }

        /// <summary>
        /// Pressed is set only by a primary press on the control and is cleared on release or when
        /// the pointer leaves. Dragging off and back before releasing therefore does not click.
        /// </summary>
        private bool _isHover;
        private bool _isPressed;

        public event EventHandler<EventArgs> Clicked;

        public CustomButton()
        {
            Cursor = new Cursor(CursorType.Pointer);

            // These are only defaults; object initializers, like those in the terms dialog, run
            // after this constructor and override them.
            Text = "Button";
            Font = Fonts.Sans(12);
            BackgroundColor = Colors.Blue;
            TextColor = Colors.White;
            Size = new Size(100, 40);

            MouseEnter += (_, __) =>
            {
                _isHover = true;
                Invalidate();
            };

            MouseLeave += (_, __) =>
            {
                _isHover = false;
                _isPressed = false;
                Invalidate();
            };

            MouseDown += (_, e) =>
            {
                if (e.Buttons == MouseButtons.Primary)
                {
                    _isPressed = true;
                    Invalidate();
                }
            };

            MouseUp += (_, e) =>
            {
                if (_isPressed && e.Buttons == MouseButtons.Primary)
                {
                    _isPressed = false;
                    Invalidate();

                    if (_isHover)
                    {
                        Clicked?.Invoke(this, EventArgs.Empty);
                    }
                }
            };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var color = BackgroundColor;
            // ActiveColor replaces the fill while pressed and draws the hover outline. Without it,
            // pressing and hovering change nothing visible.
            if (_isPressed)
            {
                if (ActiveColor.HasValue)
                    color = ActiveColor.Value;
            }


            // Rounded background
            using (var path = GraphicsPath.GetRoundRect(
                new RectangleF(0, 0, Width, Height), 5f))
            {
                e.Graphics.FillPath(color, path);
            }

            // Subtle hover border
            if (_isHover)
            {
                if (ActiveColor.HasValue)
                {
                    // The outline rectangle is one pixel smaller so its stroke stays within the
                    // control's bounds.
                    using (var path = GraphicsPath.GetRoundRect(
                        new RectangleF(0, 0, Width - 1, Height - 1), 5f))
                    {
                        e.Graphics.DrawPath(ActiveColor.Value, path);
                    }
                }
            }

            // Text
            if (!string.IsNullOrEmpty(Text))
            {
                var size = e.Graphics.MeasureString(Font, Text);
                // Centres the measured text; for example, a width of 200 with text 80 wide puts x
                // at 60.
                float x = (Width - size.Width) / 2f;
                float y = (Height - size.Height) / 2f;
                e.Graphics.DrawText(Font, TextColor, x, y, Text);
            }
        }
    }
}
