/*
 * The mouse handlers drive a small drag state machine. OnMouseDown picks the kind of drag with
 * GetSelectEvent and saves the start point and selection. OnMouseMove turns the pointer into a new
 * rectangle and stores it through MakeSelection, and OnMouseUp ends the drag and decides whether a
 * right click counts. GetImageScale, the ratio of image size to control size, converts between the
 * stored image pixels and the control pixels used for hit testing and painting; a 640 by 480 image
 * filling a 320 by 240 box gives 2 by 2.
 */
namespace BelreTo.Controls {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// A picture box (its image stretched over it as BackgroundImage) on which the user drags a
    /// selection rectangle with SelectionMouseButton while EnableSelection is on. Dragging inside
    /// the selection moves it, dragging its edges resizes it, Escape or ClearSelection clears it,
    /// and a right click inside it raises OnSelectionRightClick. The selection is kept in image
    /// pixels, so it stays on the same part of the image when the box is zoomed.
    /// </summary>
    public class TwSelectablePictureBox : PictureBox {
        /// <summary>
        /// Half-width, in control pixels, of the band around each edge that grabs that edge for
        /// resizing.
        /// </summary>
        private const int EdgeSize = 4;
        private RectangleF selection = RectangleF.Empty;
        private SelectEvent selectEvent = SelectEvent.None;
        /// <summary>
        /// The selection in control pixels at mouse-down; every move during the drag is measured
        /// from this and dragStart, not from the previous move.
        /// </summary>
        private RectangleF dragStartSelection;
        private Point dragStart;
        private bool dragged;
        /// <summary>
        /// The last pointer position seen by any mouse handler, (-1, -1) until the first one;
        /// MouseInSelectionArea tests it rather than the live cursor.
        /// </summary>
        private Point mouseLocation = new Point(-1, -1);
        private Cursor defaultCursor = Cursors.Default;

        public event EventHandler OnSelectionRightClick;

        public bool EnableSelection { get; set; }

        public MouseButtons SelectionMouseButton { get; set; }

        public TwSelectablePictureBox() {
            SelectionMouseButton = MouseButtons.Left;
            // Selectable lets Focus in OnMouseDown take keyboard focus so that Escape reaches
            // OnKeyDown; double buffering keeps repaints during a drag from flickering.
            SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// The selection in image pixels (imageCoordinates) or in pixels of this control; Empty when there is none.
        /// </summary>
        public RectangleF GetSelection(bool imageCoordinates) {
            if (selection.IsEmpty || imageCoordinates) {
                return selection;
            }
            SizeF scale = GetImageScale();
            // For example, with scale 2 by 2 a stored (20, 20, 100, 60) comes back as (10, 10, 50,
            // 30).
            return new RectangleF(selection.X / scale.Width, selection.Y / scale.Height, selection.Width / scale.Width, selection.Height / scale.Height);
        }

        /// <summary>
        /// Selects the rectangle given in image pixels, cut to the image.
        /// </summary>
        public void MakeSelection(RectangleF imageRectangle) {
            SizeF scale = GetImageScale();
            // The selection is clipped to the image's own size, Width * scale.Width by Height *
            // scale.Height, so a moved selection that runs past an edge shrinks. Less than one
            // image pixel in either direction leaves no selection.
            selection = RectangleF.Intersect(imageRectangle, new RectangleF(0, 0, Width * scale.Width, Height * scale.Height));
            if (selection.Width < 1 || selection.Height < 1) {
                selection = RectangleF.Empty;
            }
            Invalidate();
        }

        public void ClearSelection() {
            selection = RectangleF.Empty;
            selectEvent = SelectEvent.None;
            Cursor = defaultCursor;
            Invalidate();
        }

        /// <summary>
        /// Whether the mouse was last seen over the selection (its edges included).
        /// </summary>
        public bool MouseInSelectionArea() {
            return GetSelectEvent(mouseLocation) != SelectEvent.None;
        }

        public void ShowPopUpMenu(ContextMenu menu) {
            menu.Show(this, PointToClient(Cursor.Position));
        }

        public void SetDefaultCursor(Cursor cursor) {
            defaultCursor = cursor;
            Cursor = cursor;
        }

        private SizeF GetImageScale() {
            if (BackgroundImage == null || Width == 0 || Height == 0) {
                // With no image or a zero-sized box the scale is 1, so image and control pixels
                // coincide and nothing is divided by zero.
                return new SizeF(1, 1);
            }
            return new SizeF((float)BackgroundImage.Width / Width, (float)BackgroundImage.Height / Height);
        }

        /// <summary>
        /// What a drag starting at the point (control pixels) does to the selection: move it, size
        /// some of its edges, or nothing when the point is outside it.
        /// </summary>
        private SelectEvent GetSelectEvent(Point p) {
            RectangleF r = GetSelection(false);
            if (r.IsEmpty || p.X < r.Left - EdgeSize || p.X > r.Right + EdgeSize || p.Y < r.Top - EdgeSize || p.Y > r.Bottom + EdgeSize) {
                return SelectEvent.None;
            }
            SelectEvent e = SelectEvent.None;
            // Left wins over right, and top over bottom, when a selection is narrow enough for
            // both bands to hold the point. For (10, 10, 50, 30), (12, 25) gives SizeLeft, (12,
            // 12) gives SizeLeft and SizeTop, (30, 25) gives Move, and (5, 5) gives None.
            if (Math.Abs(p.X - r.Left) <= EdgeSize) e |= SelectEvent.SizeLeft;
            else if (Math.Abs(p.X - r.Right) <= EdgeSize) e |= SelectEvent.SizeRight;
            if (Math.Abs(p.Y - r.Top) <= EdgeSize) e |= SelectEvent.SizeTop;
            else if (Math.Abs(p.Y - r.Bottom) <= EdgeSize) e |= SelectEvent.SizeBottom;
            return e == SelectEvent.None ? SelectEvent.Move : e;
        }

        private static Cursor GetCursor(SelectEvent e, Cursor defaultCursor) {
            switch (e) {
                case SelectEvent.Move: return Cursors.SizeAll;
                case SelectEvent.SizeLeft:
                case SelectEvent.SizeRight: return Cursors.SizeWE;
                case SelectEvent.SizeTop:
                case SelectEvent.SizeBottom: return Cursors.SizeNS;
                case SelectEvent.SizeTop | SelectEvent.SizeLeft:
                case SelectEvent.SizeBottom | SelectEvent.SizeRight: return Cursors.SizeNWSE;
                case SelectEvent.SizeTop | SelectEvent.SizeRight:
                case SelectEvent.SizeBottom | SelectEvent.SizeLeft: return Cursors.SizeNESW;
                default: return defaultCursor;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            mouseLocation = e.Location;
            Focus();
            if (EnableSelection && e.Button == SelectionMouseButton) {
                dragged = false;
                dragStart = e.Location;
                selectEvent = GetSelectEvent(e.Location);
                dragStartSelection = GetSelection(false);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            mouseLocation = e.Location;
            if (EnableSelection && e.Button == SelectionMouseButton && e.Location != dragStart) {
                dragged = true;
                SizeF scale = GetImageScale();
                // With no selection under the start point, a new rectangle is spanned from
                // dragStart to the pointer; otherwise the start selection is moved or resized.
                RectangleF r = selectEvent == SelectEvent.None ? RectangleF.FromLTRB(dragStart.X, dragStart.Y, e.X, e.Y) : GetDraggedSelection(e.Location);
                // Normalising lets the user drag left or up, or pull an edge past the opposite
                // one, and still get a positive width and height.
                RectangleF normalized = RectangleF.FromLTRB(Math.Min(r.Left, r.Right), Math.Min(r.Top, r.Bottom), Math.Max(r.Left, r.Right), Math.Max(r.Top, r.Bottom));
                MakeSelection(new RectangleF(normalized.X * scale.Width, normalized.Y * scale.Height, normalized.Width * scale.Width, normalized.Height * scale.Height));
            } else if (e.Button == MouseButtons.None) {
                // The cursor follows the hit test only while no button is down, so it keeps its
                // shape through a drag.
                Cursor = GetCursor(EnableSelection ? GetSelectEvent(e.Location) : SelectEvent.None, defaultCursor);
            }
            base.OnMouseMove(e);
        }

        private RectangleF GetDraggedSelection(Point p) {
            float dx = p.X - dragStart.X, dy = p.Y - dragStart.Y;
            RectangleF r = dragStartSelection;
            if (selectEvent == SelectEvent.Move) {
                r.Offset(dx, dy);
                return r;
            }
            float left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom;
            // Starting from (10, 10, 50, 30) with SizeRight, dx 20 gives right 80 and width 70. Dx
            // -70 gives right -10, which OnMouseMove normalises to (-10, 10, 20, 30) before
            // MakeSelection clips it to start at 0.
            if ((selectEvent & SelectEvent.SizeLeft) != 0) left += dx;
            if ((selectEvent & SelectEvent.SizeRight) != 0) right += dx;
            if ((selectEvent & SelectEvent.SizeTop) != 0) top += dy;
            if ((selectEvent & SelectEvent.SizeBottom) != 0) bottom += dy;
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            mouseLocation = e.Location;
            // A press of the selection button counts as a click only if the pointer never moved
            // while it was held; other buttons always count.
            bool clicked = !dragged || e.Button != SelectionMouseButton;
            if (e.Button == SelectionMouseButton) {
                selectEvent = SelectEvent.None;
                dragged = false;
            }
            base.OnMouseUp(e);
            // The event is raised after base.OnMouseUp, and only when the last pointer position
            // hits the selection or its edge band.
            if (clicked && e.Button == MouseButtons.Right && MouseInSelectionArea() && OnSelectionRightClick != null) {
                OnSelectionRightClick(this, EventArgs.Empty);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            if (e.KeyCode == Keys.Escape) {
                ClearSelection();
            }
            base.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs pe) {
            // Base painting draws the image first. The selection is then laid over it in control
            // pixels, filled translucent blue with a dashed black outline.
            base.OnPaint(pe);
            RectangleF r = GetSelection(false);
            if (!r.IsEmpty) {
                using (Brush shade = new SolidBrush(Color.FromArgb(48, Color.DodgerBlue)))
                using (Pen pen = new Pen(Color.Black) { DashStyle = DashStyle.Dash }) {
                    pe.Graphics.FillRectangle(shade, r);
                    pe.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
                }
            }
        }
    }
}
