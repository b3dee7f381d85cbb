/*
 * Builds a form with a collapsible left sidebar whose buttons mirror the pages of FlatTabControl,
 * plus a header, optional bottom-bar buttons and an optional bottom panel. Sidebar buttons are
 * PictureBoxes inside mainPanel, found by name: "sideButton" plus a tab page name, or
 * "sideBottomButton" plus an image-list key. UpdateLocAndSize is the central layout routine, run
 * on load, resize, move and collapse; it sizes the sidebar column and the tab area and re-stacks
 * every button. Clicks select the matching tab and raise OnSideButtonClick, with the tab name or
 * key passed as sender.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using BelreTo.Styles;
using BelreTo.Controls;
using BelreTo.Properties;
using BelreTo.Utils;

namespace BelreTo.Forms
{
    /// <summary>
    /// Represents a tabbed window form.
    /// </summary>
    public class TwTabForm : TwForm
    {
        /// <summary>
        /// The two objects serve as private keys into the EventHandlerList fields that back
        /// OnSideButtonClick and OnCollapsed.
        /// </summary>
        private static readonly object itemClickEventKey = new object();
        private static readonly object collapsedEventKey = new object();
        private const int FormCaptionHeight = 0;
        private const int BottomButtonOffset = 32;  //Defines how far the bottom buttons will be placed starting from bottom.
        /// <summary>
        /// Both sidebar widths are given in unscaled pixels and pass through
        /// TwUtil.GetDPIScaledValue wherever they are applied.
        /// </summary>
        internal const int CollapsedSideBarWidth = 48;
        internal const int UnCollapsedSideBarWidth = 240;

        private Font sideBarFont = null;
        private Font titleFont = null;

        private PictureBox menuButton = new PictureBox();
        /// <summary>
        /// The width is the space reserved for a button icon before its text. The height is the
        /// height of each sidebar button and is used without DPI scaling.
        /// </summary>
        protected readonly Size IconSize = new Size(46, 40);
        /// <summary>
        /// Base vertical offset: the menu button sits at 120 - 100 = 20, and UpdateSideButtons
        /// starts its buttons at 120 - 12 = 108, both before scaling.
        /// </summary>
        private readonly int SideBarTopOffset = 120;
        internal bool SideBarCollapsed = false;
        private ImageList buttonImageList;
        private string title;
        private string subTitle;
        private ImageList sideBottomButtons;
        /// <summary>
        /// Holds the value after DPI scaling, as stored by the BottomPanelHeight setter.
        /// </summary>
        private int bottomPanelHeight = 0;
        private bool useBottomBar = false;
        private ITwStyle style;
        protected EventHandlerList itemClickEventDelegates = new EventHandlerList();
        protected EventHandlerList collapsedEventDelegates = new EventHandlerList();
        private System.ComponentModel.IContainer components = null;
        public TableLayoutPanel flatTabTableLayout;
        public TwFlatTabControl FlatTabControl;
        public TwPanel mainPanel;
        protected TwPanel BottomPanel;

        /// <summary>
        /// InitializeComponent must run first because it creates mainPanel, BottomPanel and
        /// FlatTabControl, which the handler subscriptions and button creation below dereference.
        /// The menu button is added before the side buttons so it is first in mainPanel.Controls.
        /// </summary>
        public TwTabForm()
        {

            InitializeComponent();          
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer, true);
            Margin = new Padding(0);
            // Both fonts are owned by the form and released in Dispose.
            titleFont = new Font(Style.GetFontFamily(), 9.0f, FontStyle.Bold);
            sideBarFont = new Font(Style.GetFontFamily(), 9.0f, FontStyle.Regular);
            mainPanel.Paint += new PaintEventHandler(MainPanel_Paint);
            mainPanel.Resize += new EventHandler(MainPanel_Resize);
            mainPanel.LocationChanged += new EventHandler(MainPanel_LocationChanged);
            BottomPanel.BackColor = Style.GetControlForeColor();
            FlatTabControl.ControlRemoved += new ControlEventHandler(FlatTabControl_ControlRemoved);
            CreateMenuButton();
            CreateSideButtons();
            CreateSideBottomButtons();
        }

        /// <summary>
        /// Returns value indicating if sidebar is fully collapsed.
        /// </summary>
        public bool IsSideBarCollapsed
        {
            get { return SideBarCollapsed; }
            private set { }
        }

        [Description("Style settings")]
        [Category("Style")]
        /// <summary>
        /// Gets or sets value indicating if form will use bottom bar.
        /// </summary>
        public bool UseBottomBar
        {
            get { return useBottomBar; }
            set { useBottomBar = value; }
        }

        [Description("Style settings")]
        [Category("Style")]
        /// <summary>
        /// Gets or sets value indicating which style form will use.
        /// </summary>
        public ITwStyle Style
        {
            // Falls back lazily to a TwDefaultStyle, so the getter never returns null even after
            // null is assigned.
            get
            {
                if (style == null)
                {
                    style = new TwDefaultStyle();
                }
                return style;
            }
            set
            {
                style = value;
            }
        }

        [Description("Style settings")]
        [Category("Style")]
        /// <summary>
        /// Gets or sets image list used by Side bar buttons.
        /// </summary>
        public ImageList SideButtonImageList
        {
            get
            {
                return buttonImageList;
            }
            // Rebuilding the buttons here picks up tab pages added after the constructor ran;
            // GetSideBarButton reuses existing buttons by name, so a rerun does not duplicate
            // them.
            set
            {
                buttonImageList = value;
                CreateSideButtons();
                UpdateLocAndSize();
            }
        }

        [Description("Style settings")]
        [Category("Style")]
        /// <summary>
        /// Gets or sets image list used by Side Bottom buttons.
        /// </summary>
        public ImageList SideBottomButtons
        {
            get
            {
                return sideBottomButtons;
            }
            // Unlike SideButtonImageList, this setter does not relayout; the new buttons stay at
            // (1, 1) until the next UpdateLocAndSize call.
            set
            {
                sideBottomButtons = value;
                CreateSideBottomButtons();
            }
        }

        [Description("Style settings")]
        [Category("Style")]
        /// <summary>
        /// Gets or sets form's title message.
        /// </summary>
        public string Title
        {
            get
            {
                // A null title lazily becomes the literal "Title", so painting never receives
                // null.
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
        /// <summary>
        /// Gets of sets form's subTitle message.
        /// </summary>
        public string SubTitle
        {
            get
            {
                // Like Title, a null value is replaced by "Title" on first read.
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

        [Browsable(true)]
        [Description("Style settings")]
        [Category("Style")]
        /// <summary>
        /// Gets or sets the height of bottom bar.
        /// </summary>
        public int BottomPanelHeight
        {
            get { return bottomPanelHeight; }
            // The stored value is DPI-scaled, and the getter returns that scaled value, so
            // assigning the getter's result back scales it a second time.
            set
            {
                bottomPanelHeight = TwUtil.GetDPIScaledValue(value);
                UpdateLocAndSize();
            }
        }

        /// <summary>
        /// Subscribers receive the tab name or bottom-button key as the sender argument; see
        /// RaiseItemClickEvent.
        /// </summary>
        public event EventHandler OnSideButtonClick
        {
            add { itemClickEventDelegates.AddHandler(itemClickEventKey, value); }
            remove { itemClickEventDelegates.RemoveHandler(itemClickEventKey, value);}
        }
        public event EventHandler OnCollapsed
        {
            add { collapsedEventDelegates.AddHandler(collapsedEventKey, value); }
            remove { collapsedEventDelegates.RemoveHandler(collapsedEventKey, value); }
        }


        /// <summary>
        /// Each block is guarded against null so the method can run from resize or move events
        /// while these controls are not yet assigned. Unscaled, collapsing sets sidebar column 0 to
        /// 48 px and expanding sets it to 240 px. With the bottom bar on, a 418 px mainPanel and
        /// bottomPanelHeight 100, the tab control gets 318 px; with the bar off, it gets 418 - 10 =
        /// 408 px.
        /// </summary>
        private void UpdateLocAndSize()
        {
            // Side bar collapsed status
            if (flatTabTableLayout != null)
            {
                if (SideBarCollapsed == true)
                {
                    flatTabTableLayout.ColumnStyles[0].Width = TwUtil.GetDPIScaledValue(CollapsedSideBarWidth);
                    flatTabTableLayout.Size = new System.Drawing.Size(TwUtil.GetDPIScaledValue(CollapsedSideBarWidth), flatTabTableLayout.Size.Height);
                }
                else
                {
                    flatTabTableLayout.ColumnStyles[0].Width = TwUtil.GetDPIScaledValue(UnCollapsedSideBarWidth);
                    flatTabTableLayout.Size = new System.Drawing.Size(TwUtil.GetDPIScaledValue(UnCollapsedSideBarWidth), flatTabTableLayout.Size.Height);
                }
            }

            // Bottom bar & main panel visibility and locations
            if (BottomPanel != null)
            {
                if (FlatTabControl != null)
                {
                    if (useBottomBar == true)
                    {
                        BottomPanel.Size = new System.Drawing.Size(BottomPanel.Width, BottomPanelHeight);
                        BottomPanel.Visible = true;
                        FlatTabControl.Size = new System.Drawing.Size(FlatTabControl.Width, mainPanel.Height - bottomPanelHeight);
                    }
                    else
                    {
                        BottomPanel.Visible = false;
                        FlatTabControl.Size = new System.Drawing.Size(FlatTabControl.Width, mainPanel.Height - 10);
                    }
                }
            }
            UpdateBottomButtonsLocation();
            if (FlatTabControl != null)
            {
                FlatTabControl.Invalidate();
            }
        }

        /// <summary>
        /// The layout runs before base.OnLoad so that Load handlers already see the final sizes.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            UpdateLocAndSize();
            base.OnLoad(e);
        }

        /// <summary>
        /// Removing a tab page removes the sidebar button named after it.
        /// </summary>
        void FlatTabControl_ControlRemoved(object sender, ControlEventArgs e)
        {
            RemoveSideButton(e.Control.Name);
        }

        /// <summary>
        /// The button is disposed after it is detached from mainPanel, and the remaining top
        /// buttons are then re-stacked to close the gap.
        /// </summary>
        private void RemoveSideButton(string name)
        {
            string controlName = "sideButton" + name;
            Control c = GetSideBarButton(controlName);
            mainPanel.Controls.Remove(c);
            c.Dispose();
            UpdateSideButtons();
        }

        /// <summary>
        /// Stacks buttons whose names contain "sideButton" from a scaled 108 downward, 40 px apart
        /// (108, 148, …), in mainPanel.Controls order. "sideBottomButton" does not contain that
        /// substring, so bottom buttons are not moved. The next UpdateLocAndSize repositions these
        /// buttons again with the formula in UpdateBottomButtonsLocation.
        /// </summary>
        private void UpdateSideButtons()
        {
            int i = 0;
            foreach (Control c in mainPanel.Controls)
            {
                if (c.Name.Contains("sideButton"))
                {
                    int newX = 1;
                    int newY = TwUtil.GetDPIScaledValue(SideBarTopOffset - 12) + (IconSize.Height) * i;
                    c.Location = new Point(newX, newY);
                    i++;
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            UpdateLocAndSize();
            base.OnResize(e);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            UpdateLocAndSize();
            base.OnLocationChanged(e);
        }

        /// <summary>
        /// Places the menu button at x 0 and a scaled y of 20, sized to its resource image; the
        /// title text is vertically centered against this button.
        /// </summary>
        private void CreateMenuButton()
        {
            int x = 0;
            int y = SideBarTopOffset - 100;
            y = TwUtil.GetDPIScaledValue(y);
            menuButton.Size = TALBEVANResources.FormButtonMenu.Size;
            menuButton.BackgroundImage = TALBEVANResources.FormButtonMenu;
            menuButton.BackgroundImageLayout = ImageLayout.Zoom;
            menuButton.Location = new Point(x, y);
            menuButton.Click += new EventHandler(MenuButton_Click);
            menuButton.MouseLeave += new EventHandler(MenuButton_MouseLeave);
            menuButton.MouseMove += new MouseEventHandler(MenuButton_MouseMove);
            mainPanel.Controls.Add(menuButton);
        }

        private void MenuButton_Click(object sender, EventArgs e)
        {
            if (SideBarCollapsed)
            {
                CollapseSideBar(false);
            }
            else
            {
                CollapseSideBar(true);
            }
        }

        /// <summary>
        /// The event is raised on every call, including when the value does not change. mainPanel
        /// is invalidated because DrawSubTitle draws nothing while the sidebar is collapsed.
        /// </summary>
        public void CollapseSideBar(bool collapsed)
        {
            // Store new indicator
            SideBarCollapsed = collapsed;

            // Update locations
            UpdateLocAndSize();
            mainPanel.Invalidate();

            // Raise event
            RaiseCollapsedEvent(new EventArgs());
        }

        /// <summary>
        /// Hovering paints the mouse-over colour; MouseLeave restores the control fore colour,
        /// which is also the colour mainPanel clears to.
        /// </summary>
        private void MenuButton_MouseMove(object sender, MouseEventArgs e)
        {
            menuButton.BackColor = Style.GetSideBarMouseOver();
        }

        private void MenuButton_MouseLeave(object sender, EventArgs e)
        {
            menuButton.BackColor = Style.GetControlForeColor();
        }

        void MainPanel_LocationChanged(object sender, EventArgs e)
        {
            UpdateLocAndSize();
        }

        void MainPanel_Resize(object sender, EventArgs e)
        {
            UpdateLocAndSize();
        }

        /// <summary>
        /// Buttons get no location here; UpdateBottomButtonsLocation positions them during layout.
        /// </summary>
        private void CreateSideButtons()
        {
            int i = 0;
            foreach (TabPage tabPage in FlatTabControl.TabPages)
            {
                CreateSideButton(i, tabPage);
                i++;
            }
        }

        /// <summary>
        /// The button is sized to the full expanded sidebar width. When the sidebar collapses, the
        /// narrower column clips it, so only the icon area stays visible.
        /// </summary>
        private void CreateSideButton(int index, TabPage tabPage)
        {
            string controlName = "sideButton" + tabPage.Name;
            Control sideButton = GetSideBarButton(controlName);

            sideButton.Name = controlName;
            sideButton.Size = new Size(TwUtil.GetDPIScaledValue(UnCollapsedSideBarWidth), IconSize.Height);
            sideButton.Text = tabPage.Text;
            mainPanel.Controls.Add(sideButton);
        }

        /// <summary>
        /// Iterates the image list by key, making one button per key; the method returns
        /// immediately when no image list is set.
        /// </summary>
        private void CreateSideBottomButtons()
        {
            if (SideBottomButtons == null){return;}
            int i = 0;
            foreach (string key in SideBottomButtons.Images.Keys)
            {
                CreateSideBottomButton(i, key, SideBottomButtons.Images[key]);
                i++;                
            }
            mainPanel.Invalidate();
        }

        /// <summary>
        /// The (1, 1) location is temporary until UpdateBottomButtonsLocation stacks the button
        /// above the bottom edge.
        /// </summary>
        private void CreateSideBottomButton(int index, string key, Image image)
        {
            string controlName = "sideBottomButton" + key;
            Control sideButton = GetSideBarButton(controlName);

            int x = 1;
            int y = 1;

            sideButton.Name = controlName;
            sideButton.Size = new Size(TwUtil.GetDPIScaledValue(UnCollapsedSideBarWidth), IconSize.Height);
            sideButton.Location =new Point(x,  y);
            sideButton.Text = key;
            Console.WriteLine("create button: " + sideButton.Name);
            mainPanel.Controls.Add(sideButton);
        }

        /// <summary>
        /// Repaints only the tab-page buttons so that the selection strip drawn in Button_Paint
        /// moves to the newly selected tab.
        /// </summary>
        private void InvalidateSideButtons()
        {
            foreach (Control c in mainPanel.Controls)
            {
                if (c.Name.Contains("sideButton"))
                {
                    c.Invalidate();
                }
            }
        }

        /// <summary>
        /// Bottom buttons stack upward from the panel bottom: unscaled, with a 418 px panel and 40
        /// px buttons, they land at 418 - 44 = 374, then 334. Tab buttons stack downward from the
        /// menu button: 20 + 95 = 115, then 155. The order within each group follows
        /// mainPanel.Controls. Locations are assigned only when they differ, which avoids needless
        /// move events.
        /// </summary>
        private void UpdateBottomButtonsLocation()
        {
            if (mainPanel == null)
            {
                return;
            }

            int sideButtonsCount = 0;
            int topButtonsCount = 0;
            foreach (Control c in mainPanel.Controls)
            {
                if (c.Name.Contains("sideBottomButton"))
                {
                    int newX = 1;
                    int newY = mainPanel.Height - TwUtil.GetDPIScaledValue(BottomButtonOffset + 12) - ((c.Height) * sideButtonsCount);
                    sideButtonsCount++;
                    Point newLocation = new Point(newX, newY);
                    if (c.Location != newLocation)
                    {
                        c.Location = newLocation;
                    }
                }
                else if (c.Name.Contains("sideButton"))
                {
                    int newX = 1;
                    int newY = (menuButton.Location.Y) + TwUtil.GetDPIScaledValue(95) + (c.Height) * topButtonsCount;
                    topButtonsCount++;
                    Point newLocation = new Point(newX, newY);
                    if (c.Location != newLocation)
                    {
                        c.Location = newLocation;
                    }
                }

               
            }
        }

        /// <summary>
        /// The tab name is recovered by stripping the "sideButton" prefix, and SelectTab(string)
        /// finds the page by that name. Bottom buttons only raise the click event with their key.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            if (((Control)sender).Name.Contains("sideButton"))
            {
                string tabName = ((Control)sender).Name.Replace("sideButton", "");
                FlatTabControl.SelectTab(tabName);
                InvalidateSideButtons();
                RaiseItemClickEvent(tabName, e);
            }
            else if (((Control)sender).Name.Contains("sideBottomButton"))
            {
                string buttonText = ((Control)sender).Name.Replace("sideBottomButton", "");
                RaiseItemClickEvent(buttonText, e);
            }
        }

        private void Button_MouseLeave(object sender, EventArgs e)
        {
            ((Control)sender).BackColor = Style.GetControlForeColor();
        }

        private void Button_MouseMove(object sender, MouseEventArgs e)
        {
            ((Control)sender).BackColor = Style.GetSideBarMouseOver();
        }

        /// <summary>
        /// Text starts after the icon area (46 + 6 = 52 px unscaled) and is vertically centered.
        /// For example, a 16 px text height in a 40 px button gives y = 20 - 8 = 12. Clearing with
        /// BackColor first makes the hover colour fill the whole button. The tab button for the
        /// selected page also gets a 3 px strip in the highlight colour at its left edge.
        /// </summary>
        private void Button_Paint(object sender, PaintEventArgs e)
        {
            Control c = ((Control)sender);
            SizeF txtSize = e.Graphics.MeasureString(c.Text, sideBarFont);
            int x = TwUtil.GetDPIScaledValue(IconSize.Width) + TwUtil.GetDPIScaledValue(6);
            int y = (c.Height / 2) - (int)(txtSize.Height / 2);
            e.Graphics.Clear(c.BackColor);

            TextRenderer.DrawText(e.Graphics, c.Text, sideBarFont, new Point(x, y), Style.GetButtonTextNormalColor(), c.BackColor);

            if (c.Name.Contains("sideBottomButton"))
            {
                string buttonKey = c.Name.Replace("sideBottomButton", "");
                Image image = SideBottomButtons.Images[buttonKey];
                e.Graphics.DrawImage(image, 0, 0, TwUtil.GetDPIScaledValue(image.Width), TwUtil.GetDPIScaledValue(image.Height));
            }
            else if (c.Name.Contains("sideButton"))
            {
                string tabName = c.Name.Replace("sideButton", "");
                Image image = GetButtonImage(tabName);
                if (image != null)
                {
                    e.Graphics.DrawImage(image, 0, 0, TwUtil.GetDPIScaledValue(image.Width), TwUtil.GetDPIScaledValue(image.Height));
                }
                TabPage selectedTabPage = FlatTabControl.TabPages[FlatTabControl.SelectedIndex];
                if (("sideButton" + selectedTabPage.Name).Equals(c.Name))
                {
                    using (Brush b = new SolidBrush(Style.GetControlHighlightColor()))
                    {
                        e.Graphics.FillRectangle(b, new Rectangle(0, 0, TwUtil.GetDPIScaledValue(3), c.Height));
                    }
                }
            }
        }

        /// <summary>
        /// A null result means no image is drawn for that tab.
        /// </summary>
        private Image GetButtonImage(string key)
        {
            if (buttonImageList != null && buttonImageList.Images.ContainsKey(key))
            {
                return buttonImageList.Images[key];
            }
            return null; // no image: nothing is drawn
        }

        /// <summary>
        /// Clears with the control fore colour, then draws the header text on top.
        /// </summary>
        private void MainPanel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Style.GetControlForeColor());
            DrawTitle(e, Title);
            DrawSubTitle(e, SubTitle);
        }

        /// <summary>
        /// Text starts at 46 + 14 = 60 px unscaled and is centered vertically on the menu button's
        /// row.
        /// </summary>
        private void DrawTitle(PaintEventArgs e, string text)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            SizeF txtSize = e.Graphics.MeasureString(text, titleFont);
            int x = TwUtil.GetDPIScaledValue(IconSize.Width) + TwUtil.GetDPIScaledValue(14);
            int y = menuButton.Location.Y + ((menuButton.Size.Height / 2) - (int)(txtSize.Height / 2));

            TextRenderer.DrawText(e.Graphics, text, titleFont, new Point(x, y), Style.GetButtonTextNormalColor(), Style.GetControlForeColor());
        }

        /// <summary>
        /// Drawn 14 px from the left and 50 scaled pixels below the title row, and only while the
        /// sidebar is expanded.
        /// </summary>
        private void DrawSubTitle(PaintEventArgs e, string text)
        {
            if (SideBarCollapsed) { return; }
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint =System.Drawing.Text.TextRenderingHint.AntiAlias;
            SizeF txtSize = e.Graphics.MeasureString(text, titleFont);
            int x = TwUtil.GetDPIScaledValue(14);
            int y = menuButton.Location.Y + ((menuButton.Size.Height / 2) - (TwUtil.GetDPIScaledValue((int)txtSize.Height) / 2)) + TwUtil.GetDPIScaledValue(50);

            TextRenderer.DrawText(e.Graphics, text, titleFont, new Point(x, y), Style.GetButtonTextNormalColor(), Style.GetControlForeColor());
        }

        /// <summary>
        /// The tab name or key is passed as the sender argument, so handlers read it from that
        /// parameter.
        /// </summary>
        private void RaiseItemClickEvent(string tabName, EventArgs e)
        {
            EventHandler handler = (EventHandler)itemClickEventDelegates[itemClickEventKey];
            if (handler != null) handler(tabName, e);
        }

        /// <summary>
        /// The sender argument is always null; handlers read the new state through
        /// IsSideBarCollapsed.
        /// </summary>
        private void RaiseCollapsedEvent(EventArgs e)
        {
            EventHandler handler = (EventHandler)collapsedEventDelegates[collapsedEventKey];
            if (handler != null) handler(null, e);
        }

        /// <summary>
        /// Looks up an existing button by its Name key, or creates a new one with handlers
        /// attached. A new button is neither named nor added to mainPanel here; callers do both.
        /// Reused buttons keep their handlers and are not subscribed again.
        /// </summary>
        private PictureBox GetSideBarButton(string controlKey)
        {
            if (mainPanel.Controls.ContainsKey(controlKey))
            {
                return (PictureBox)mainPanel.Controls[controlKey];
            }
            PictureBox button = new PictureBox();
            button.BackgroundImageLayout = ImageLayout.Zoom;
            button.Click += new EventHandler(Button_Click);
            button.Paint += new PaintEventHandler(Button_Paint);
            button.MouseMove += new MouseEventHandler(Button_MouseMove);
            button.MouseLeave += new EventHandler(Button_MouseLeave);
            return button;
        }

        /// <summary>
        /// The fonts are disposed only on explicit disposal, because finalization must not touch
        /// other managed objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                titleFont.Dispose();
                sideBarFont.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The table layout docked left holds mainPanel as the sidebar, the tab control is docked
        /// at the top and BottomPanel is docked at the bottom, all inside ContainterForm. The 800
        /// px width of column 0 is overwritten by UpdateLocAndSize with the sidebar width.
        /// </summary>
        private void InitializeComponent()
        {
            this.flatTabTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.mainPanel = new BelreTo.Controls.TwPanel();
            this.FlatTabControl = new BelreTo.Controls.TwFlatTabControl();
            this.BottomPanel = new BelreTo.Controls.TwPanel();
            this.flatTabTableLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContainterForm
            // 
            this.ContainterForm.Controls.Add(this.BottomPanel);
            this.ContainterForm.Controls.Add(this.FlatTabControl);
            this.ContainterForm.Controls.Add(this.flatTabTableLayout);
            // 
            // flatTabTableLayout
            // 
            this.flatTabTableLayout.ColumnCount = 1;
            this.flatTabTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 800F));
            this.flatTabTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.flatTabTableLayout.Controls.Add(this.mainPanel, 0, 0);
            this.flatTabTableLayout.Dock = System.Windows.Forms.DockStyle.Left;
            this.flatTabTableLayout.Location = new System.Drawing.Point(0, 0);
            this.flatTabTableLayout.Margin = new System.Windows.Forms.Padding(0);
            this.flatTabTableLayout.Name = "tableLayoutPanel1";
            this.flatTabTableLayout.RowCount = 1;
            this.flatTabTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.flatTabTableLayout.Size = new System.Drawing.Size(260, 418);
            this.flatTabTableLayout.TabIndex = 0;
            // 
            // mainPanel
            // 
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Margin = new System.Windows.Forms.Padding(0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(800, 418);
            this.mainPanel.TabIndex = 1;
            // 
            // FlatTabControl
            // 
            this.FlatTabControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.FlatTabControl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.FlatTabControl.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.FlatTabControl.ItemSize = new System.Drawing.Size(130, 40);
            this.FlatTabControl.Location = new System.Drawing.Point(260, 0);
            this.FlatTabControl.Margin = new System.Windows.Forms.Padding(0);
            this.FlatTabControl.Name = "FlatTabControl";
            this.FlatTabControl.Padding = new System.Drawing.Point(0, 0);
            this.FlatTabControl.SelectedIndex = 0;
            this.FlatTabControl.ShowTabItems = true;
            this.FlatTabControl.Size = new System.Drawing.Size(540, 288);
            this.FlatTabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.FlatTabControl.TabIndex = 0;
            // 
            // BottomPanel
            // 
            this.BottomPanel.BackColor = System.Drawing.Color.Gray;
            this.BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomPanel.Location = new System.Drawing.Point(260, 291);
            this.BottomPanel.Margin = new System.Windows.Forms.Padding(0);
            this.BottomPanel.Name = "BottomPanel";
            this.BottomPanel.Size = new System.Drawing.Size(540, 127);
            this.BottomPanel.TabIndex = 1;
            // 
            // TALBEVANNewTabForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "TALBEVANNewTabForm";
            this.Text = "TALBEVANNewTabForm";
            this.flatTabTableLayout.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
