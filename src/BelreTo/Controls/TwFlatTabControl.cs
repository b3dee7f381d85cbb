/*
 * A flat, owner-painted tab strip whose header row also carries image buttons on its right-hand
 * side. Painting runs from OnPaint through DrawControl into DrawTab for each tab; tab 0's pass
 * also draws the top-menu buttons. Drawing records where each tab header and button lands in the
 * rectangle dictionaries, and the mouse and click handlers hit-test against those rectangles. So
 * nothing can be hovered or clicked until at least one paint has happened. The hover key, hovered
 * header index and current tool tip are shared between the drawing and the mouse handlers.
 */
using BelreTo.Styles;
using BelreTo.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BelreTo.Controls
{
    [System.Drawing.ToolboxBitmap(typeof(TabControl))]
    public class TwFlatTabControl : TabControl
    {
        /// <summary>
        /// Registered with Application in the constructor and removed again in Dispose; this
        /// control passes itself to it.
        /// </summary>
        private TwFlatTabControlFilter _messageFilter;
        private System.ComponentModel.Container components;
        private const int WM_NCHITTEST = 0x0084;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int TTCM_FIRST = 0x1300;
        private const int TCM_SETPADDING = (TTCM_FIRST + 43);
        /// <summary>
        /// The only message WndProc rewrites; the other message constants are declared alongside
        /// it.
        /// </summary>
        private const int TCM_ADJUSTRECT = (TTCM_FIRST + 40);

        /// <summary>
        /// Sequential layout lets GetLParam and StructureToPtr copy the Win32 rectangle in lParam
        /// field by field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Subscribers for OnMenuButtonClick are kept here under menuButtonClickEventKey rather
        /// than in a compiler-generated field.
        /// </summary>
        protected System.ComponentModel.EventHandlerList menuClickEventDelegates = new System.ComponentModel.EventHandlerList();
        private static readonly object menuButtonClickEventKey = new object();

        public event EventHandler<TwMenuItemEventArgs> OnMenuButtonClick
        {
            add
            {
                menuClickEventDelegates.AddHandler(menuButtonClickEventKey, value);
            }
            remove
            {
                menuClickEventDelegates.RemoveHandler(menuButtonClickEventKey, value);
            }
        }

        /// <summary>
        /// Field initializers run before this body, so style and DefaultItemSize already hold
        /// values when BackColor and ItemSize are set below.
        /// </summary>
        public TwFlatTabControl()
        {
            _messageFilter = new TwFlatTabControlFilter(this);
            Application.AddMessageFilter(_messageFilter);

            InitializeComponent();
            // With UserPaint set, the header row comes from DrawControl and DrawTab rather than
            // from the native control.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.Padding = new Point(0, 0);
            this.DrawMode = TabDrawMode.OwnerDrawFixed;
            this.SizeMode = TabSizeMode.Fixed;
            this.Margin = new Padding(0);
            DefaultFontSize = 14f;
            this.BackColor = style.GetControlForeColor();
            base.ItemSize = DefaultItemSize;
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Rewrites the display rectangle in lParam before base.WndProc runs, using this control's
        /// parent-relative edges. For example, at Location (0,0) with Right 200 and Bottom 100, the
        /// rectangle becomes left -3, top -5, right 210 and bottom 104. In design mode the message
        /// passes through untouched.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == TCM_ADJUSTRECT && !this.DesignMode)
            {
                RECT rect = (RECT)m.GetLParam(typeof(RECT));
                rect.Left = this.Location.X - 3;
                rect.Right = this.Right + 10;
                rect.Top = this.Location.Y - 5;
                rect.Bottom = this.Bottom + 4;
                Marshal.StructureToPtr(rect, m.LParam, true);
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            Application.RemoveMessageFilter(_messageFilter);
            base.Dispose(disposing);
        }

        #region Custom TopMenuItems
        string topMenuMouseOver = "";
        string topMenuMouseOverToolTip = "";
        int headerItemMouseOver = -1;
        Dictionary<string, Bitmap> topMenuButtons = new Dictionary<string, Bitmap>();
        Dictionary<string, Rectangle> topMenuButtonsPositions = new Dictionary<string, Rectangle>();
        Dictionary<int, Rectangle> headerItemRectangles = new Dictionary<int, Rectangle>();

        /// <summary>
        /// Dictionary.Add throws on a duplicate id. The button gets no position, and so no hit
        /// area, until the next paint runs DrawTopMenuButtons.
        /// </summary>
        public void AddTopMenuButton(Bitmap buttonImage, string buttonId)
        {
            topMenuButtons.Add(buttonId, buttonImage);
        }

        /// <summary>
        /// Every button whose last painted rectangle contains the point clears the hover state,
        /// hides the tool tip and repaints. It then raises OnMenuButtonClick with its id, if any
        /// handler is subscribed.
        /// </summary>
        internal void MouseClicked(Point mouseControlPosition)
        {
            foreach (var buttonId in topMenuButtonsPositions.Keys)
            {
                if (topMenuButtonsPositions[buttonId].Contains(mouseControlPosition))
                {
                    topMenuMouseOverToolTip = "";
                    topMenuMouseOver = "";
                    HideMenuToolTip();
                    this.Invalidate(false);

                    var eventHandler = (EventHandler<TwMenuItemEventArgs>)menuClickEventDelegates[menuButtonClickEventKey];

                    if (eventHandler != null)
                        eventHandler(this, new TwMenuItemEventArgs(buttonId));
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
        }
        #endregion

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawControl(e.Graphics);
        }

        /// <summary>
        /// A Fill-docked control is pinned to its parent's origin whenever its location changes.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            if (Dock == DockStyle.Fill)
                Location = new Point(0, 0);
        }

        /// <summary>
        /// Fills the item bounds with the page's own back colour. The text is shifted 1 pixel
        /// right, and 2 pixels up when the state is Selected, otherwise 1 down.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            TabPage tabPage = TabPages[e.Index];

            e.Graphics.FillRectangle(new SolidBrush(tabPage.BackColor), e.Bounds);

            Rectangle paddedBounds = e.Bounds;

            var yOffset = e.State == DrawItemState.Selected ? -2 : 1;

            paddedBounds.Offset(1, yOffset);
            TextRenderer.DrawText(e.Graphics, tabPage.Text, e.Font, paddedBounds, tabPage.ForeColor);
        }

        bool showTabs = true;

        /// <summary>
        /// Hiding the tabs shrinks the headers to 0x1 pixels, and showing them restores
        /// DefaultItemSize.
        /// </summary>
        [System.ComponentModel.Description("Style settings")]
        [System.ComponentModel.Category("Style")]
        public bool ShowTabItems
        {
            get
            {
                return showTabs;
            }
            set
            {
                showTabs = value;
                UpdateTabItemSize();
            }
        }

        ITwStyle style = new TwDefaultStyle();
        /// <summary>
        /// Scaled once at construction; this is what UpdateTabItemSize restores when tabs are shown
        /// again.
        /// </summary>
        Size DefaultItemSize = new Size(TwUtil.GetDPIScaledValue(130), TwUtil.GetDPIScaledValue(40));
        float DefaultFontSize = 14f;
        /// <summary>
        /// Size of Tab Items.
        /// </summary>
        public new Size ItemSize
        {
            get
            {
                return base.ItemSize;
            }
            // The base control receives the unscaled value. The DPI-scaled copy is kept for
            // UpdateTabItemSize, so toggling ShowTabItems can change the header size to the scaled
            // one.
            set
            {
                DefaultItemSize = new Size(TwUtil.GetDPIScaledValue(value.Width), TwUtil.GetDPIScaledValue(value.Height));
                base.ItemSize = value;
            }
        }

        private void UpdateTabItemSize()
        {
            if (!showTabs)
            {
                base.ItemSize = new Size(0, 1);
                return;
            }
            base.ItemSize = DefaultItemSize;
        }

        /// <summary>
        /// The whole client area is filled with the style colour first. Headers are then drawn
        /// under a clip that spans the display rectangle's width but the full client height. Hit
        /// rectangles are cleared first so they always match the tabs just drawn.
        /// </summary>
        internal void DrawControl(Graphics g)
        {
            if (!Visible)
                return;

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

            Rectangle clientRect = this.ClientRectangle;
            Rectangle displayRectangle = this.DisplayRectangle;

            Brush b = new SolidBrush(style.GetControlForeColor());
            g.FillRectangle(b, clientRect);
            b.Dispose();

            Region oldClip = g.Clip;
            Rectangle clipRectangle = new Rectangle(displayRectangle.Left, clientRect.Top, displayRectangle.Width, clientRect.Height);
            g.SetClip(clipRectangle);

            // Header rectangles are rebuilt from scratch on each paint; IsHeaderItemMouseOver
            // reads them between paints.
            headerItemRectangles.Clear();

            for (int i = 0; i < TabCount; i++)
            {
                DrawTab(g, TabPages[i], i);
            }

            if (SelectedTab != null)
            {
                displayRectangle.Offset(1, 1);
                displayRectangle.Width -= 2;
                displayRectangle.Height -= 2;

                displayRectangle.Width -= 1;
                displayRectangle.Height -= 1;
            }
        }

        /// <summary>
        /// Each tab page added gets the style's flat page colour, overriding whatever BackColor it
        /// had.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control != null && e.Control is TabPage)
            {
                e.Control.BackColor = style.GetFlatTabPageColor();
            }
        }

        /// <summary>
        /// Draws one header: a background fill, an underline for the selected or hovered tab,
        /// centred text and a dotted focus box. The headerItemRectangles entry it records is what
        /// mouse hover tests against.
        /// </summary>
        internal void DrawTab(Graphics g, TabPage tabPage, int nIndex)
        {
            Rectangle recBounds = this.GetTabRect(nIndex);
            RectangleF tabTextArea = (RectangleF)this.GetTabRect(nIndex);

            if (headerItemRectangles.ContainsKey(nIndex))
                headerItemRectangles.Add(nIndex, recBounds);
            else
                headerItemRectangles[nIndex] = recBounds;

            bool selected = (this.SelectedIndex == nIndex);

            Brush b = new SolidBrush(style.GetControlForeColor());
            g.FillRectangle(b, recBounds);
            b.Dispose();

            // Hover takes precedence over selection: a hovered selected tab gets the gray pen, not
            // the highlight colour.
            if (selected || headerItemMouseOver == nIndex)
            {
                Pen pen = new Pen(style.GetControlHighlightColor(), 2f);

                if (headerItemMouseOver == nIndex)
                {
                    pen.Dispose();
                    pen = new Pen(Color.Gray, 2f);
                }
                switch (this.Alignment)
                {
                    case TabAlignment.Top:
                        g.DrawLine(pen, recBounds.Left + 8 , recBounds.Bottom - 5, recBounds.Right -8 , recBounds.Bottom -5);
                        break;
                    case TabAlignment.Bottom:
                        g.DrawLine(pen, recBounds.Left + 1, recBounds.Top, recBounds.Right - 1, recBounds.Top);
                        g.DrawLine(pen, recBounds.Left + 1, recBounds.Top - 1, recBounds.Right - 1, recBounds.Top - 1);
                        g.DrawLine(pen, recBounds.Left + 1, recBounds.Top - 2, recBounds.Right - 1, recBounds.Top - 2);
                        break;
                }
                pen.Dispose();
            }
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            b = new SolidBrush(tabPage.ForeColor);
            // The pixel size comes from DefaultFontSize truncated to int, then DPI-scaled, so 14f
            // asks for 14 before scaling.
            Font tabFont = new System.Drawing.Font(style.GetFontFamily(), TwUtil.GetDPIScaledValue((int)DefaultFontSize), System.Drawing.FontStyle.Regular, GraphicsUnit.Pixel);
            if (!tabFont.Equals(Font)) // Mono repaints on every Font set, even of an equal font
                Font = tabFont;
            else
                tabFont.Dispose();

            g.DrawString(tabPage.Text, Font, b, tabTextArea, stringFormat);
            b.Dispose();
            stringFormat.Dispose();

            // Buttons are drawn once per paint, inside tab 0's pass. With no tabs, none are drawn
            // and none get hit rectangles.
            if (nIndex == 0)
            {
                DrawTopMenuButtons(g);
            }
            #region TabPage FocuseLine

            if (selected)
            {
                if (this.Focused || tabPage.Focused)
                {
                    Rectangle bounds = GetTabRect(nIndex);
                    Size textSize = TextRenderer.MeasureText(tabPage.Text, Font, bounds.Size, TextFormatFlags.WordBreak);
                    // Centres the measured text inside the tab. For a 130x40 tab with 60x20 text,
                    // the box starts 35 pixels in and 10 down.
                    Rectangle focusBounds = new Rectangle(bounds.Left + (bounds.Width - textSize.Width) / 2, bounds.Top + (bounds.Height - textSize.Height)/ 2, textSize.Width, textSize.Height);
                    Pen pen = new Pen(Color.Black);
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
                    pen.DashPattern = new float[] { 0.5f, 1.5f };
                    g.DrawRectangle(pen, focusBounds);
                    pen.Dispose();
                }
            }
            #endregion
        }

         /// <summary>
         /// Lays buttons out right to left from Width - 50 at y 2, each 40x40 and 42 pixels left of
         /// the previous one. At width 500 they land at x 450, 408, 366, following the dictionary's
         /// enumeration order. Each position is stored as it is drawn.
         /// </summary>
         private void DrawTopMenuButtons(Graphics g)
        {
            Rectangle bounds = new Rectangle(Width - 50, 2, 40, 40);

            foreach (var key in topMenuButtons.Keys)
            {
                Bitmap image = topMenuButtons[key];

                topMenuButtonsPositions[key] = bounds;

                g.DrawImage(image, bounds);

                if (topMenuMouseOver == key)
                {
                    // The hover outline is drawn shorter than the image by a DPI-scaled 6 pixels.
                    Rectangle antialiasRectangle = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height - TwUtil.GetDPIScaledValue(6));
                    using (Pen pen = new Pen(Color.Gray, 1.6f))
                        g.DrawRectangle(pen, antialiasRectangle);
                }
                bounds.X -= 42;
            }
        }

        /// <summary>
        /// A point with both coordinates negative is treated as leaving the header: menu hover is
        /// cleared and the tool tip hidden. Otherwise menu buttons are tested first, then tab
        /// headers. Each state is cleared and repainted only when it was set and the pointer is no
        /// longer over it.
        /// </summary>
        internal void OnHeaderMouseMove(Point point)
        {
            if (point.Y < 0 && point.X < 0)
            {
                topMenuMouseOverToolTip = "";
                topMenuMouseOver = "";
                HideMenuToolTip();
                Invalidate(false);
                return;
            }
            if (IsMenuButtonMouseOver(point))
            {
                ShowMenuButtonToolTip(topMenuMouseOver, point);
            }
            else
            {
                if (topMenuMouseOver.Length > 0)
                {
                    topMenuMouseOverToolTip = "";
                    topMenuMouseOver = "";

                    HideMenuToolTip();
                    Invalidate(false);
                }
                if (IsHeaderItemMouseOver(point))
                {
                    return;
                }
                if (headerItemMouseOver > -1)
                {
                    headerItemMouseOver = -1;
                    Invalidate(false);
                }
            }
        }

        ToolTip menuToolTip;
        /// <summary>
        /// The parameter shadows the field of the same name. A new tool tip is created only when
        /// the hovered button differs from the one already shown. It shows the button id below the
        /// button's lower-left corner for 1000 ms.
        /// </summary>
        private void ShowMenuButtonToolTip(string topMenuMouseOver, Point point)
        {
            if (topMenuMouseOverToolTip != topMenuMouseOver)
            {
                HideMenuToolTip();
                menuToolTip = new ToolTip();
                menuToolTip.Show(topMenuMouseOver, this, topMenuButtonsPositions[topMenuMouseOver].Left, topMenuButtonsPositions[topMenuMouseOver].Bottom, 1000);
                topMenuMouseOverToolTip = topMenuMouseOver;
            }
        }

        private void HideMenuToolTip()
        {
            if (menuToolTip != null)
                menuToolTip.Dispose();
        }

        /// <summary>
        /// Stores the first header containing the point and repaints only when that index changes.
        /// </summary>
        private bool IsHeaderItemMouseOver(Point point)
        {
            foreach (var key in headerItemRectangles.Keys)
            {
                if (headerItemRectangles[key].Contains(point))
                {
                    if (headerItemMouseOver != key)
                    {
                        Invalidate(false);
                    }
                    headerItemMouseOver = key;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Buttons not yet painted have no position and are skipped. A point below a button's
        /// bottom edge clears all menu hover state and returns false without checking later
        /// buttons; all buttons share one row, so this covers the whole strip.
        /// </summary>
        private bool IsMenuButtonMouseOver(Point point)
        {
            foreach (var key in topMenuButtons.Keys)
            {
                if (topMenuButtonsPositions.ContainsKey(key))
                {
                    Rectangle rec = topMenuButtonsPositions[key];

                    if (rec.Bottom < point.Y)
                    {
                        if (topMenuMouseOver.Length > 0)
                        {
                            Invalidate(false);
                        }
                        topMenuMouseOverToolTip = "";
                        topMenuMouseOver = "";

                        HideMenuToolTip();
                        return false;
                    }
                    if (rec.Contains(point))
                    {
                        if (topMenuMouseOver != key)
                        {
                            topMenuMouseOver = key;
                            Invalidate(false);
                        }
                        topMenuMouseOver = key;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes only the first page whose Text matches exactly, with case-sensitive string
        /// equality. Returning straight after Remove keeps the loop from enumerating the collection
        /// after it has changed. With no match, nothing happens.
        /// </summary>
        public void RemoveTabPage(string tabName)
        {
            foreach (TabPage item in TabPages)
            {
                if (item.Text.Equals(tabName))
                {
                    TabPages.Remove(item);
                    return;
                }
            }
        }
    }
}
