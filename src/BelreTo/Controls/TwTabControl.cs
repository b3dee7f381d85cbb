/*
 * Turns a tab control into a side-bar navigation view. When its handle is created, it adds a
 * companion panel to its own parent and docks it to fill. That panel gets a menu button, one
 * button per tab page, and one button per image in SideBottomButtons. Resizes and moves of either
 * the control or the panel, and each paint of the control, run UpdateLocAndSize. That method fits
 * the control to the right of the side bar (260 or 48 pixels wide) and clips the panel so a strip
 * of BottomOffset pixels stays uncovered. Side buttons select pages by name, and all side buttons
 * raise OnItemClick with a string key as sender.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using BelreTo.Styles;
using System.Collections.Generic;
using BelreTo.Properties;
using System.Runtime.InteropServices;

/// <summary>
/// Summary description for TwTabControl.
/// </summary>
namespace BelreTo.Controls
{
    public class TwTabControl : TabControl
    {
        /// <summary>
        /// Height of each side button (40) and the gap left for its icon; button text starts at
        /// Width + 5 = 51 pixels and the title at Width + 10 = 56.
        /// </summary>
        protected readonly Size IconSize = new Size(46, 40);
        private const int FormCaptionHeight = 0;
        private const int BottomButtonOffset = 32;
        /// <summary>
        /// Tab control message whose rectangle WndProc widens before the native control handles it.
        /// </summary>
        private const int TCM_ADJUSTRECT = 4904;

        /// <summary>
        /// Toggles SideBarCollapsed; it is set up once in CreateMenuButton at (0, 50) on the panel.
        /// </summary>
        private Control menuButton = new Control();
        /// <summary>
        /// Companion panel that lives in the control's parent, not inside the control; it paints
        /// the side bar, hosts every side button, and has its region reshaped in UpdateLocAndSize.
        /// </summary>
        private Panel mainPanel = new Panel();
        private ITwStyle style = new TwDefaultStyle();
        /// <summary>
        /// Side bar widths; they set both the tab control's left edge and the width of the panel
        /// area kept below the control.
        /// </summary>
        internal const int CollapsedSideBarWidth = 48;
        internal const int UnCollapsedSideBarWidth = 260;
        private const int SideBarOffset = 150;

        private Font sideBarFont;
        private Font titleFont;
        /// <summary>
        /// Read by GetTabControlRectangle and GetMainPanelRegion to pick 48 or 260; changing it
        /// moves nothing until UpdateLocAndSize runs.
        /// </summary>
        internal bool SideBarCollapsed = false;
        private ImageList buttonImageList;
        
        private string title;
        private string subTitle;
        private int bottomOffset;
        /// <summary>
        /// Keeps CreateHandle from building a second set of buttons when the handle is recreated.
        /// </summary>
        private bool ButtonsCreated = false;

        /// <summary>
        /// Layout of the rectangle carried in LParam with TCM_ADJUSTRECT; field order must match
        /// the native structure for GetLParam and StructureToPtr to work.
        /// </summary>
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        #region Property

        [Description("Style settings")]
        [Category("Style")]
        public ImageList SideButtonImageList
        {
            get
            {
                return buttonImageList;
            }
            set
            {
                buttonImageList = value;
            }
        }

        private ImageList sideBottomButtons;

        [Description("Style settings")]
        [Category("Style")]
        public ImageList SideBottomButtons
        {
            get
            {
                return sideBottomButtons;
            }
            set
            {
                sideBottomButtons = value;
            }
        }

        [Description("Style settings")]
        [Category("Style")]
        public String Title
        {
            get
            {
                // Falls back to a placeholder and stores it, so drawing never receives null.
                if (title == null)
                {
                    title = "Title";
                }
                return title;
            }
            set
            {
                title = value;
            }
        }

        [Description("Style settings")]
        [Category("Style")]
        public String SubTitle
        {
            get
            {
                if (subTitle == null)
                {
                    subTitle = "Title";
                }
                return subTitle;
            }
            set
            {
                subTitle = value;
            }
        }

        [Browsable(false)]
        [Description("Style settings")]
        [Category("Style")]
        internal int BottomOffset
        {
            get
            {
                return bottomOffset;
            }
            set
            {
                // Reflows at once: the control's height shrinks by this amount and the panel
                // region leaves a strip of that height uncovered to the right of the side bar.
                bottomOffset = value;
                UpdateLocAndSize();
            }
        }

        #endregion

        /// <summary>
        /// Holds OnItemClick handlers under one static key; RaiseItemClickEvent reads the combined
        /// delegate back from this list.
        /// </summary>
        protected EventHandlerList itemClickEventDelegates = new EventHandlerList();
        private static readonly object itemClickEventKey = new Object();

        public event EventHandler OnItemClick
        {
            add { itemClickEventDelegates.AddHandler(itemClickEventKey, value); }
            remove { itemClickEventDelegates.RemoveHandler(itemClickEventKey, value); }
        }

        public TwTabControl()
        {
            // ResizeRedraw repaints on every size change, and each paint re-runs the layout in
            // OnPaint.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            this.Margin = new Padding(0);
            this.Padding = new Point(0, 0);

            titleFont = new Font(style.GetFontFamily(), 9, FontStyle.Bold);
            sideBarFont = new Font(style.GetFontFamily(), 9, FontStyle.Regular);
            
            if (!this.DesignMode)
            {
                this.Multiline = true;
            }
        }

        protected override void DestroyHandle()
        {
            // The base handle goes first; the panel is then taken out of the parent so a later
            // CreateHandle can add it back.
            base.DestroyHandle();

            if (Parent != null) // a control taken from its parent has none (Mono takes it when a closing form disposes it)
                Parent.Controls.Remove(mainPanel);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        protected override void CreateHandle()
        {
            // Runs again whenever the handle is recreated; the panel is re-added to the current
            // parent each time, while buttons are built only on the first pass.
            base.CreateHandle();

            mainPanel.Paint += new PaintEventHandler(MainPanel_Paint);
            mainPanel.Resize += new EventHandler(MainPanel_Resize);
            mainPanel.LocationChanged += new EventHandler(MainPanel_LocationChanged);
            mainPanel.BackColor = style.GetControlForeColor();

            // Without a parent at handle creation the panel is not added, so no side bar is shown.
            if (Parent != null)
            {
                Parent.Controls.Add(mainPanel);
                mainPanel.Dock = DockStyle.Fill;
            }

            if (!ButtonsCreated)
            {
                CreateMenuButton();
                CreateSideButtons();
                CreateSideBottomButtons();
                ButtonsCreated = true;
            }
        }

        /// <summary>
        /// Traces the visible panel area: full width down to the control's Height, then only the
        /// side bar width down to the panel bottom. For an 800×600 panel with BottomOffset 100 and
        /// an open side bar, the control is 540×500 at (260, 0). The region is then 800×500 plus
        /// 260×100 below it, leaving the 540×100 bottom-right corner uncovered. With BottomOffset 0
        /// the region is the whole panel.
        /// </summary>
        private GraphicsPath GetMainPanelRegion()
        {
            int leftSideOffset = UnCollapsedSideBarWidth;
            if (SideBarCollapsed)
            {
                leftSideOffset = CollapsedSideBarWidth;
            }

            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.StartFigure();
            path.AddLine(0, 0, mainPanel.Width, 0);
            path.AddLine(mainPanel.Width, 0, mainPanel.Width, Height);
            path.AddLine(mainPanel.Width, Height, leftSideOffset, Height);
            path.AddLine(leftSideOffset, Height, leftSideOffset, mainPanel.Height);
            path.AddLine(leftSideOffset, mainPanel.Height, 0, mainPanel.Height);
            path.AddLine(0, mainPanel.Height, 0, 0);
            path.CloseFigure();

            return path;
        }

        private void CreateSideButtons()
        {
            // The index follows TabPages order and fixes each button's row.
            int index = 0;
            foreach (TabPage tabPage in TabPages)
            {
                CreateSideButton(index, tabPage);
                index++;
            }
        }

        /// <summary>
        /// create side buttons using tab pages
        /// </summary>
        /// <param name="index"></param>
        /// <param name="tabPage"></param>
        private void CreateSideButton(int index, TabPage tabPage)
        {
            // The button name carries the page's Name; Button_Click and Button_Paint strip the
            // prefix to look the page up again, so a page's Name is its key.
            string controlKey = "sideButton" + tabPage.Name;
            Control newButton = GetSideBarButton(controlKey);

            int controlX = 1;
            // Rows start at 138 and step by 40: index 0 is at y 138, index 2 at y 218.
            int controlY = 138 + IconSize.Height * index;

            newButton.Name = controlKey;
            newButton.Size = new System.Drawing.Size(UnCollapsedSideBarWidth, IconSize.Height);
            newButton.BackgroundImageLayout = ImageLayout.None;
            newButton.Location = new Point(controlX, controlY);
            newButton.Click += new EventHandler(Button_Click);
            newButton.Paint += new PaintEventHandler(Button_Paint);
            newButton.MouseMove += new MouseEventHandler(Button_MouseMove);
            newButton.MouseLeave += new EventHandler(Button_MouseLeave);

            newButton.Text = tabPage.Text;
            mainPanel.Controls.Add(newButton);
        }

        private void CreateSideBottomButtons()
        {
            // Without an image list there are no bottom buttons, and DrawSideBarButtons skips them
            // as well.
            if (SideBottomButtons == null)
            {
                return;
            }

            int index = 0;
            // Each image key becomes one button; the key is both its label and the OnItemClick
            // sender.
            foreach (string key in SideBottomButtons.Images.Keys)
            {
                CreateSideBottomButton(index, key, SideBottomButtons.Images[key]);
                index++;
            }

            mainPanel.Invalidate();
        }

        private void CreateSideBottomButton(int index, string key, Image image)
        {
            string controlKey = "sideBottomButton" + key;
            Control newButton = GetSideBarButton(controlKey);

            int controlX = 1;
            // Stacks upward from the panel bottom: with a 600-pixel panel, index 0 sits at y 556
            // and index 1 at y 516. Because this depends on the panel height at creation,
            // UpdateBottomButtonsLocation recomputes it on every layout.
            int controlY = mainPanel.Height - BottomButtonOffset - 12 - IconSize.Height * index;

            newButton.Name = controlKey;
            newButton.Size = new System.Drawing.Size(UnCollapsedSideBarWidth, IconSize.Height);
            newButton.BackgroundImageLayout = ImageLayout.None;
            newButton.Location = new Point(controlX, controlY);
            newButton.Click += new EventHandler(Button_Click);
            newButton.Paint += new PaintEventHandler(Button_Paint);
            newButton.MouseMove += new MouseEventHandler(Button_MouseMove);
            newButton.MouseLeave += new EventHandler(Button_MouseLeave);

            newButton.Text = key;
            mainPanel.Controls.Add(newButton);
        }

        private void InvalidateSideButtons()
        {
            // Matches by name; bottom buttons are not touched because "sideBottomButton" does not
            // contain "sideButton".
            foreach (Control control in mainPanel.Controls)
            {
                if (control.Name.Contains("sideButton"))
                {
                    control.Invalidate();
                }
            }
        }

        private void UpdateBottomButtonsLocation()
        {
            int index = 0;
            // The running index counts only bottom buttons, in panel control order, which is the
            // order CreateSideBottomButtons added them unless the collection is reordered.
            foreach (Control control in mainPanel.Controls)
            {
                if (control.Name.Contains("sideBottomButton"))
                {
                    int controlX = 1;
                    int controlY = mainPanel.Height - BottomButtonOffset - 12 - IconSize.Height * index;
                    index++;

                    Point newPoint = new Point(controlX, controlY);
                    // Assigns only on change, since this runs on every layout pass.
                    if (control.Location != newPoint)
                    {
                        control.Location = newPoint;
                    }
                }
            }
        }

        private void Button_MouseLeave(object sender, EventArgs e)
        {
            Control button = (Control)sender;
            button.BackColor = style.GetControlForeColor();
        }

        private void Button_MouseMove(object sender, MouseEventArgs e)
        {
            Control button = (Control)sender;
            // The hover colour is set on every mouse move; MouseLeave restores the style's fore
            // colour, which is also the panel background.
            button.BackColor = style.GetSideBarMouseOver();
        }

        private void Button_Paint(object sender, PaintEventArgs e)
        {
            Control button = (Control)sender;
            SizeF textSize = e.Graphics.MeasureString(button.Text, sideBarFont);

            int textX = IconSize.Width + 5;
            // Centres the text vertically: a 40-pixel button with 15-pixel text gives textY = 20 −
            // 7 = 13.
            int textY = button.Height / 2 - (int)(textSize.Height / 2);
            
            // Clearing with BackColor first lets the hover colour fill the whole button before the
            // text and icon are drawn.
            e.Graphics.Clear(button.BackColor);
            TextRenderer.DrawText(e.Graphics, button.Text, sideBarFont, new Point(textX, textY), style.GetButtonTextNormalColor(), button.BackColor);

            if (button.Name.Contains("sideBottomButton"))
            {
                string tabName = button.Name.Replace("sideBottomButton", "");
                // Looks up the image by the key taken from the button name, the same key the
                // button was created from.
                Image sideImage = SideBottomButtons.Images[tabName];

                e.Graphics.DrawImage(sideImage, 0, 0);
            }
            else if (button.Name.Contains("sideButton"))
            {
                string tabName = button.Name.Replace("sideButton", "");
                Image sideImage = null;
                
                // Tab-button icons are matched by page position, not by key: the page's index
                // picks the image at the same index in SideButtonImageList.
                int index = this.TabPages.IndexOf(this.TabPages[tabName]);                
                
                // Pages beyond the list get no icon; with 3 images, indexes 0 to 2 draw one and
                // index 3 does not.
                if (buttonImageList != null && buttonImageList.Images.Count - 1 >= index)
                {
                    sideImage = buttonImageList.Images[index];
                    e.Graphics.DrawImage(sideImage, 0, 0);
                }

                // A 3-pixel bar in the highlight colour marks the selected page's button;
                // Button_Click invalidates all tab buttons so the bar moves.
                TabPage page = this.TabPages[this.SelectedIndex];
                if (("sideButton" + page.Name).Equals(button.Name))
                {
                    using (Brush highlightBrush = new SolidBrush(style.GetControlHighlightColor()))
                    {
                        e.Graphics.FillRectangle(highlightBrush, new Rectangle(0, 0, 3, button.Height));
                    }
                }
            }
        }

        private Control GetSideBarButton(string controlKey)
        {
            // Reuses an existing button with this name if there is one; otherwise it returns a new
            // plain Control that the caller sets up and adds.
            if (mainPanel.Controls.ContainsKey(controlKey))
            {
                return mainPanel.Controls[controlKey];
            }
            return new Control();
        }

        private void Button_Click(object sender, EventArgs e)
        {
            if (((Control)sender).Name.Contains("sideButton"))
            {
                string tabName = ((Control)sender).Name.Replace("sideButton", "");
                SelectTab(tabName);
                InvalidateSideButtons();
                // The tab is selected before the event is raised, so handlers see the new
                // selection.
                RaiseItemClickEvent(tabName, e);
            }
            else if (((Control)sender).Name.Contains("sideBottomButton"))
            {
                string tabName = ((Control)sender).Name.Replace("sideBottomButton", "");
                // Bottom buttons select nothing; they only report their image key.
                RaiseItemClickEvent(tabName, e);
            }
        }

        private void RaiseItemClickEvent(string tabName, EventArgs e)
        {
            // Handlers receive the tab name or image key as a string sender, not the clicked
            // control, so they must cast sender to string to tell items apart.
            EventHandler handler = (EventHandler)itemClickEventDelegates[itemClickEventKey];
            if (handler != null)
            {
                handler(tabName, e);
            }
        }

        private void CreateMenuButton()
        {
            int point_x = 0;
            int point_y = 50;

            // Size comes from the resource image, so the button matches its picture.
            menuButton.Size = TALBEVANResources.FormButtonMenu.Size;
            menuButton.BackgroundImage = TALBEVANResources.FormButtonMenu;
            menuButton.BackgroundImageLayout = ImageLayout.None;
            menuButton.Location = new Point(point_x, point_y);
            menuButton.Click += new EventHandler(MenuButton_Click);
            menuButton.MouseLeave += new EventHandler(MenuButton_MouseLeave);
            menuButton.MouseMove += new MouseEventHandler(MenuButton_MouseMove);

            mainPanel.Controls.Add(menuButton);
        }

        private void MenuButton_Click(object sender, EventArgs e)
        {
            // Toggling alone changes nothing visible. UpdateLocAndSize moves the control and
            // reshapes the region, and Invalidate redraws the panel so the subtitle appears or
            // disappears.
            SideBarCollapsed = !SideBarCollapsed;
            UpdateLocAndSize();
            mainPanel.Invalidate();
        }

        private void MenuButton_MouseMove(object sender, MouseEventArgs e)
        {
            menuButton.BackColor = style.GetSideBarMouseOver();
        }

        private void MenuButton_MouseLeave(object sender, EventArgs e)
        {
            menuButton.BackColor = style.GetControlForeColor();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Setting Size or Location inside UpdateLocAndSize re-enters here; that second pass
            // finds the values equal and stops.
            UpdateLocAndSize();
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            UpdateLocAndSize();
        }

        private void MainPanel_LocationChanged(object sender, EventArgs e)
        {
            UpdateLocAndSize();
        }

        private void MainPanel_Resize(object sender, EventArgs e)
        {
            UpdateLocAndSize();
        }

        private void UpdateLocAndSize()
        {
            // The control's bounds are derived from the panel, not the other way round: the panel
            // fills the parent and the control is fitted beside the side bar.
            Size size = GetTabControlRectangle().Size;
            Point loc = GetTabControlRectangle().Location;
            if (size != this.Size)
            {
                this.Size = size;
            }

            if (loc != this.Location)
            {
                this.Location = loc;
            }

            // The old region is disposed only after the new one is assigned, so the panel never
            // holds a disposed region.
            Region oldRegion = mainPanel.Region;
            using (GraphicsPath path = GetMainPanelRegion())
                mainPanel.Region = new Region(path);
            if (oldRegion != null)
                oldRegion.Dispose();
            UpdateBottomButtonsLocation();
        }

        private Rectangle GetTabControlRectangle()
        {
            int bottomOffset = 0;

            if (DesignMode)
            {
                bottomOffset = 0;
            }

            //add bottom offset
            bottomOffset += this.bottomOffset;

            int leftSideOffset = UnCollapsedSideBarWidth;
            if (SideBarCollapsed)
            {
                leftSideOffset = CollapsedSideBarWidth;
            }

            // For an 800×600 panel with BottomOffset 0, an open side bar gives (260, 0, 540×600)
            // and a collapsed one gives (48, 0, 752×600).
            return new Rectangle(new Point(leftSideOffset, 0), new Size(mainPanel.Width - leftSideOffset, mainPanel.Height - bottomOffset));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Layout also runs on every paint; since UpdateLocAndSize only assigns changed bounds,
            // a settled layout only rebuilds the region.
            UpdateLocAndSize();
        }

        private void MainPanel_Paint(object sender, PaintEventArgs e)
        {
            // The clear wipes the panel to the style colour first; title, subtitle and side bar
            // text are then painted over it.
            e.Graphics.Clear(style.GetControlForeColor());
            DrawTitle(e, Title);
            DrawSubTitle(e, SubTitle);
            DrawSideBarButtons(e);
            
        }

        protected override void OnSelected(TabControlEventArgs e)
        {
            base.OnSelected(e);
        }

        private void DrawTitle(PaintEventArgs e, String text)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

            SizeF textSize = e.Graphics.MeasureString(text, titleFont);

            // The title sits right of the menu icon, at (56, 64).
            int textX = IconSize.Width + 10;
            int textY = 64;

            TextRenderer.DrawText(e.Graphics, text, titleFont, new Point(textX, textY), style.GetButtonTextNormalColor(), style.GetControlForeColor());
        }

        private void DrawSubTitle(PaintEventArgs e, String text)
        {
            // Only the open side bar shows the subtitle.
            if (SideBarCollapsed)
            {
                return;
            }

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

            SizeF textSize = e.Graphics.MeasureString(text, titleFont);

            int textX = 10;
            int textY = 110;

            TextRenderer.DrawText(e.Graphics, text, titleFont, new Point(textX, textY), style.GetButtonTextNormalColor(), style.GetControlForeColor());
        }

        private void DrawSideBarButtons(PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

            int index = 0;
            foreach (TabPage tabPage in TabPages)
            {
                DrawSideBarButton(e, index, tabPage.Text);
                index++;
            }

            if (SideBottomButtons != null)
            {
                index = 0;
                foreach (string key in SideBottomButtons.Images.Keys)
                {
                    DrawSideBarBottomButton(e, index, key);
                    index++;
                }
            }
        }

        private void DrawSideBarBottomButton(PaintEventArgs e, int index, string text)
        {
            SizeF textSize = e.Graphics.MeasureString(text, sideBarFont);

            int textX = IconSize.Width + 5;
            // Measured from the panel bottom without the extra 12 pixels used for button
            // placement: with a 600-pixel panel, index 0 text is at y 568.
            int textY = mainPanel.Height - BottomButtonOffset - (IconSize.Height * index);

            TextRenderer.DrawText(e.Graphics, text, sideBarFont, new Point(textX, textY), style.GetButtonTextNormalColor(), style.GetControlForeColor());
        }

        private void DrawSideBarButton(PaintEventArgs e, int index, string text)
        {
            SizeF textSize = e.Graphics.MeasureString(text, sideBarFont);

            int textX = IconSize.Width + 5;
            // With 15-pixel text, index 0 lands at 122 + 7 + 20 = 149, and each further row adds
            // 40.
            int textY = 122 + ((int)textSize.Height / 2) + ((IconSize.Height / 2)) + (IconSize.Height * index);

            TextRenderer.DrawText(e.Graphics, text, sideBarFont, new Point(textX, textY), style.GetButtonTextNormalColor(), style.GetControlForeColor());
        }

        protected override void WndProc(ref Message m)
        {
            // Only outside design time is the rectangle widened.
            if (m.Msg == TCM_ADJUSTRECT && !IsDesignMode())
            {
                // The rectangle grows 7 pixels left and 8 up and is then sized from the control
                // itself. For a 540×600 control with Left 4 and Top 4, it becomes Left −3, Right
                // 551, Top −4, Bottom 612.
                RECT rect = (RECT)m.GetLParam(typeof(RECT));
                rect.Left -= 7;
                rect.Right = this.Width + rect.Left + 14;
                rect.Top -= 8;
                rect.Bottom = this.Height + rect.Top + 16;
                // Writes the changed rectangle back into the message buffer before base.WndProc
                // passes the message on.
                Marshal.StructureToPtr(rect, m.LParam, true);
            }
            base.WndProc(ref m);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            Color backColor = style.GetControlForeColor();
            // An opaque style colour with no background image is cleared directly; otherwise base
            // painting handles transparency and the image.
            if (backColor.A == 255 && this.BackgroundImage == null)
            {
                pevent.Graphics.Clear(backColor);
            }
            else
            {
                base.OnPaintBackground(pevent);
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (!IsDesignMode())
            {
                // Flat buttons with a fixed 0×1 item size reduce the native tab row to almost
                // nothing, leaving navigation to the side buttons.
                this.Appearance = TabAppearance.FlatButtons;
                this.ItemSize = new Size(0, 1);
                this.SizeMode = TabSizeMode.Fixed;                
            }
        }

        private bool IsDesignMode()
        {
            // Treats either signal as design time.
            if (DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return true;
            }
            return false;
        }
    }
}
