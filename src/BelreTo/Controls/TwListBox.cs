/*
 * Draws a scrollable list of strings by hand, with an optional bold header, per-row checkboxes or
 * a shared icon, and a footer strip of menu buttons. Items, check states (keyed by row index) and
 * the selected index live in this control; each paint rebuilds the row hit rectangles that mouse
 * clicks are later tested against. Every invalidation recomputes both scroll bars, whose values
 * give the first visible row and the horizontal pixel shift used while drawing. Selection changes
 * and menu button clicks are raised through handler lists keyed by static objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using BelreTo.Properties;
using BelreTo.Styles;
using BelreTo.Utils;

namespace BelreTo.Controls
{
  public class TwListBox : UserControl
  {
    /// <summary>
    /// Pixels per horizontal scroll unit; the bar's value times this gives how far rows are shifted
    /// left.
    /// </summary>
    private const int HSCROLL_STEP = 20;
    #region variables

    private Pen foreColorPen;
    private Font HeaderFont;
    private Font ItemFont;
    private SolidBrush itemSelectBrush;
    private Brush controlBrush;
    private bool checkboxEnabled;
    private bool headerVisible;
    private Bitmap defaultItemIcon;

    private Dictionary<string, Bitmap> menuButtons = new Dictionary<string, Bitmap>();
    /// <summary>
    /// Height of the footer strip reserved for menu buttons; it is subtracted from the row area
    /// only when at least one button exists.
    /// </summary>
    private readonly int BOTTOM_MENU_OFFSET = TwUtil.GetDPIScaledValue(30);
    /// <summary>
    /// Row height in pixels, used for layout, hit rectangles and the visible-row count.
    /// </summary>
    private readonly int ITEM_HEIGHT = 28;

    /// <summary>
    /// Row index to clickable rectangle for the rows drawn in the last paint; cleared and refilled
    /// by DrawItems.
    /// </summary>
    private Dictionary<int, Rectangle> itemRectangles = new Dictionary<int, Rectangle>();
    private VScrollBar vScroll = new VScrollBar();
    private HScrollBar hScroll = new HScrollBar();
    private List<string> itemList = new List<string>();
    /// <summary>
    /// Check state per row index; an index with no entry counts as unchecked.
    /// </summary>
    private Dictionary<int, bool> itemCheckDict = new Dictionary<int, bool>();
    private ITwStyle style = new TwDefaultStyle();
    /// <summary>
    /// Set between BeginUpdate and EndUpdate; only AddItem(string) and ClearAll consult it to skip
    /// their own repaint work.
    /// </summary>
    private bool _isUpdating = false;
    private Rectangle headerRectangle;
    private string headerName = "";
    private int _selectedIndex = -1;
    #endregion

    #region Public Properties

    public int SelectedIndex
    {
      get { return _selectedIndex; }
      // No range check or event here; out-of-range values simply select nothing, and keyboard or
      // mouse code raises SelectedIndexChanged itself.
      set
      {
        _selectedIndex = value;
        EnsureSelectedItemVisible();
        this.Invalidate();
      }
    }

    private void EnsureSelectedItemVisible()
    {
      if(_selectedIndex < 0 || _selectedIndex >= itemList.Count)
        return;

      // Example: 5 visible rows, vScroll at 0, selection 7: 7 >= 0 + 5, so the value becomes
      // max(0, 7 - 5 + 1) = 3 and rows 3 to 7 are shown.
      int visibleItemCount = GetVisibleItemCount();

      // off-screen up
      if (_selectedIndex < vScroll.Value)
      {
        vScroll.Value = _selectedIndex;
      }
      // off-screen down
      else if (_selectedIndex >= vScroll.Value + visibleItemCount)
      {
        vScroll.Value = Math.Max(0, _selectedIndex - visibleItemCount + 1);
      }

      // Keeps the value within the range set by UpdateVerticalScrollBar.
      vScroll.Value = Math.Min(vScroll.Value, vScroll.Maximum);
    }

    public bool HeaderVisible
    {
      get { return headerVisible; }
      set
      {
        headerVisible = value;
        // The header starts 30 pixels in; a zero height makes DrawItems start rows at the top
        // edge.
        if (headerVisible)
          headerRectangle = new Rectangle(30, 0, this.Width, 35);
        else
          headerRectangle = new Rectangle(30, 0, this.Width, 0);
      }
    }

    public void BeginUpdate()
    {
      _isUpdating = true;
      SuspendLayout();
    }

    public void EndUpdate()
    {
      _isUpdating = false;
      ResumeLayout();
      Invalidate();
    }

    public bool CheckboxEnabled
    {
      get { return checkboxEnabled; }
      set { checkboxEnabled = value; }
    }

    public string HeaderName
    {
      get { return headerName; }
      set { headerName = value; }
    }

    public Bitmap DefaultItemIcon
    {
      get { return defaultItemIcon; }
      set { defaultItemIcon = value; }
    }

    public string[] Items
    {
      get { return itemList.ToArray(); }
      // Check states are keyed by position, so they are dropped when the whole list is replaced.
      set
      {
        itemCheckDict.Clear();
        itemList = new List<string>(value);
        UpdateScrollBar();
      }
    }

    public string SelectedItem
    {
      get
      {
        if (SelectedIndex >= 0 && itemList.Count > SelectedIndex)
        {
          return itemList[SelectedIndex];
        }
        else
        {
          return null;
        }
      }
      // The setter discards the value; the selection is changed through SelectedIndex.
      private set { }
    }

    #endregion

    #region EventHandlers

    public event EventHandler<TwListEventArgs> SelectedIndexChanged
    {
      // Handlers are stored in an EventHandlerList under a static key and fetched as one combined
      // delegate when raised.
      add { selectedIndexChangedEventDelegates.AddHandler(selectedIndexEventKey, value); }
      remove { selectedIndexChangedEventDelegates.RemoveHandler(selectedIndexEventKey, value); }
    }


    public event EventHandler<TwListEventArgs> OnMenuButtonClick
    {
      add { buttonClickEventDelegates.AddHandler(buttonClickEventKey, value); }
      remove { buttonClickEventDelegates.RemoveHandler(buttonClickEventKey, value); }
    }

    private static readonly object selectedIndexEventKey = new object();
    private static readonly object buttonClickEventKey = new object();
    protected EventHandlerList selectedIndexChangedEventDelegates = new EventHandlerList();
    protected EventHandlerList buttonClickEventDelegates = new EventHandlerList();

    #endregion Delegates

    /// <summary>
    /// Pens, brushes and fonts are built once from the default style and released in Dispose.
    /// </summary>
    public TwListBox(): base()
    {
      itemSelectBrush = new SolidBrush(style.GetListItemSelectionColor());
      controlBrush = new SolidBrush(style.GetControlForeColor());
      foreColorPen = new Pen(style.GetControlForeColor(), 1);
      HeaderFont = new Font(style.GetFontFamily(), 9, FontStyle.Bold);
      ItemFont = new Font(style.GetFontFamily(), 9, FontStyle.Regular);
      ResizeRedraw = true;
      // UserMouse lets this control handle its own mouse input; double buffering avoids flicker
      // from the full repaint on each invalidate.
      SetStyle(ControlStyles.UserMouse|ControlStyles.DoubleBuffer,true);
      vScroll.Visible = false;
      vScroll.Scroll += VScroll_Scroll;
      hScroll.Visible = true;
      hScroll.Scroll += HScroll_Scroll;
      Controls.Add(vScroll);
      Controls.Add(hScroll);
      DoubleBuffered = true;
      UpdateStyles();
    }

    /// <summary>
    /// Adds entries for indexes not yet tracked; repeated indexes just overwrite the value.
    /// </summary>
    public void SetItemsChecked(int[] items, bool itemChecked)
    {
      foreach (var item in items)
      {
        if (itemCheckDict.ContainsKey(item))
        {
          itemCheckDict[item] = itemChecked;
        }
        else
        {
          itemCheckDict.Add(item, itemChecked);
        }
      }
      Invalidate();
    }

    private bool IsItemVisible(int index)
    {
      int visibleItems = GetVisibleItemCount();
      // A row is visible when it lies in the window starting at the vertical scroll value and
      // spanning GetVisibleItemCount rows.
      if (index >= vScroll.Value && index < vScroll.Value + visibleItems)
      {
        return true;
      }
      return false;
    }

    public void ClearAll()
    {
      itemList.Clear();
      itemCheckDict.Clear();
      _selectedIndex = -1;
      // Both scroll positions return to the start so the next items are drawn from row 0.
      vScroll.Value = 0;
      hScroll.Value = 0;
      if(!_isUpdating)
        Invalidate();
    }

    /// <summary>
    /// Reads Items, which copies the list on each access; the result is an array returned as an
    /// enumerable.
    /// </summary>
    public IEnumerable<string> CheckedItems()
    {
      List<string> checkedItems = new List<string>();
      for (int i = 0; i < Items.Length; i++)
      {
        if (itemCheckDict.ContainsKey(i) && itemCheckDict[i])
        {
          checkedItems.Add(Items[i]);
        }
      }
      return checkedItems.ToArray();
    }

    public bool ContainsItem(string findString)
    {
      foreach (var item in Items)
      {
        if (item.Equals(findString))
          return true;
      }
      return false;
    }

    public void SetItemCheckState(int itemIndex, CheckState checkedValue)
    {
      // Unchecked and Indeterminate both store false; no repaint is requested here.
      if (checkedValue == CheckState.Checked)
      {
        itemCheckDict[itemIndex] = true;
      }
      else
      {
        itemCheckDict[itemIndex] = false;
      }
    }

    public int ItemIndexOf(string findString)
    {
      for (int i = 0; i < Items.Length; i++)
      {
        if (Items[i].Equals(findString))
        {
          return i;
        }
      }
      return -1;
    }

    #region EventHandler
    
    private void VScroll_Scroll(object sender, ScrollEventArgs e)
    {
      Invalidate();
    }

    private void HScroll_Scroll(object sender, ScrollEventArgs e)
    {
      Invalidate();
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (foreColorPen != null)
          foreColorPen.Dispose();
        if (controlBrush != null)
          controlBrush.Dispose();
        if (itemSelectBrush != null)
          itemSelectBrush.Dispose();
        if (HeaderFont != null)
          HeaderFont.Dispose();
        if (ItemFont != null)
          ItemFont.Dispose();
      }
      base.Dispose(disposing);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      UpdateScrollBar();
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      int nextItem;
      // Up and Down move the selection one row, scroll it into view through the SelectedIndex
      // setter, and return true so the key is not processed further.
      if (keyData == Keys.Up)
      {
        nextItem = SelectedIndex - 1;
        if (nextItem >= 0 && itemList.Count > 0 && nextItem < itemList.Count)
        {
          SelectedIndex = nextItem; // automatic  -> Invalidate();
          RaiseSelectedIndexChanged();
        }
        return true; // prevent default handling
      }
      else if (keyData == Keys.Down)
      {
        nextItem = SelectedIndex + 1;
        if (nextItem >= 0 && itemList.Count > 0 && nextItem < itemList.Count)
        {
          SelectedIndex = nextItem; // automatic  -> Invalidate();
          RaiseSelectedIndexChanged();
        }
        return true; // prevent default handling
      }
      else if (keyData == Keys.Tab)
      {
        // Tab selects the first row if nothing is selected, without raising SelectedIndexChanged,
        // then falls through so normal focus handling still runs.
        if (SelectedIndex == -1 && itemList.Count>0)
        {
          SelectedIndex = 0;
        }
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    private StringFormat GetStringFormat()
    {
      // Single-line, left-aligned, vertically centred text, shared by the header and rows.
      StringFormat sF = new StringFormat();
      sF.FormatFlags = StringFormatFlags.NoWrap;
      sF.Trimming = StringTrimming.None;
      sF.Alignment = StringAlignment.Near;
      sF.LineAlignment = StringAlignment.Center;
      return sF;
    }

    public void AddMenuButton(string name, Bitmap icon)
    {
      // Dictionary.Add throws on a repeated name; all buttons are then laid out again.
      menuButtons.Add(name, icon);
      CreateButtons();
    }

    private void CreateButtons()
    {
      // The position in the dictionary's key order decides each button's horizontal slot.
      int i = 0;
      foreach (var button in menuButtons.Keys)
      {
        CreateButton(button, menuButtons[button], i);
        i++;
      }
    }

    private PictureBox GetMenuButton(string controlKey)
    {
      // Reuses an existing button by control name so layout on every resize does not add
      // duplicates.
      if(Controls.ContainsKey(controlKey))
        return (PictureBox)Controls[controlKey];

      var btn = new PictureBox();
      btn.MouseEnter += Button_MouseEnter;
      btn.MouseLeave += Button_MouseLeave;
      btn.MouseClick += Button_MouseClick;
      btn.Paint += Button_Paint;

      return btn;
    }

    private void CreateButton(string key, Image image, int index)
    {
      var btnName = "menuButton_" + key;
      
      var btn = GetMenuButton(btnName) ;
      // Buttons sit 15 scaled pixels from the left, one every 35 scaled pixels, and 21 scaled
      // pixels above the bottom edge inside the footer.
      var posX = TwUtil.GetDPIScaledValue(15) + TwUtil.GetDPIScaledValue(35) * index;
      var posY = this.Height - TwUtil.GetDPIScaledValue(21);
      btn.Name = btnName;
      btn.Size = new Size(TwUtil.GetDPIScaledValue(16), TwUtil.GetDPIScaledValue(16));
      btn.Location = new Point(posX, posY);
      btn.BackgroundImage = image;
      btn.BackgroundImageLayout = ImageLayout.Center;
      btn.BackColor = Color.Transparent;
      // The click handler reads the key back from Name, not from Text.
      btn.Text = key;

      if (!Controls.Contains(btn))
      {
        Controls.Add(btn);
      }
    }

    public void AddItem(List<string> items)
    {
      // Existing check states and the selection are left as they were.
      itemList.AddRange(items);
      UpdateScrollBar();
      Invalidate();
    }

    public void AddItem(string itemText)
    {
      itemList.Add(itemText);
      UpdateScrollBar();

      if (!_isUpdating)
      {
        _selectedIndex = -1;
        Update();  // calls only the OnPaint (not the entire Control hierarchy!) 
        if (IsItemVisible(itemList.Count - 1))
        {
          Invalidate(); // makes the above Update necessary, otherwise its recursive
        }
      }
    }

    public void RemoveItem(int selectedIndex)
    {
      if(selectedIndex < 0 || selectedIndex >= itemList.Count)
        return;

      itemList.RemoveAt(selectedIndex);
      // The row's check entry is dropped so the check state does not stay with this index.
      RemoveCheckedItem(selectedIndex);
      _selectedIndex = -1;
      UpdateScrollBar();
      Invalidate();
    }

    private void Button_MouseClick(object sender, MouseEventArgs e)
    {
      EventHandler<TwListEventArgs> handler = (EventHandler<TwListEventArgs>)buttonClickEventDelegates[buttonClickEventKey];
      if (handler != null)
      {
        // Strips the prefix added in CreateButton to hand the original key to handlers.
        var buttonText = ((Control)sender).Name.Replace("menuButton_", "");
        handler(this, new TwListEventArgs(buttonText));
      }
    }

    private void Button_MouseEnter(object sender, EventArgs e)
    {
      var btn = (PictureBox)sender;
      btn.BackColor = Color.FromArgb(210, 230, 255);
    }

    private void Button_MouseLeave(object sender, EventArgs e)
    {
      var btn = (PictureBox)sender;
      btn.BackColor = Color.Transparent;
    }

    private void Button_Paint(object sender, PaintEventArgs e)
    {
      var btn = (PictureBox)sender;
      // Hover is signalled by a non-transparent background, which MouseEnter sets and MouseLeave
      // clears.
      if (btn.BackColor != Color.Transparent)
      {
        using (var borderPen = new Pen(style.GetControlHighlightColor(), 1f))
        {
          e.Graphics.DrawRectangle(borderPen, 0, 0, btn.Width - 1, btn.Height - 1);
        }
      }
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);

      if (e.Button == MouseButtons.Left)
      {
        // Hit-testing uses the rectangles from the last paint, so only drawn rows can be clicked.
        foreach (var itemKey in itemRectangles.Keys)
        {
          if (itemRectangles[itemKey].Contains(e.Location))
          {
            _selectedIndex = itemKey;
            // Every click on a row toggles its check state, whether or not checkboxes are drawn.
            ToggleItemChecked(_selectedIndex);
            RaiseSelectedIndexChanged();
            Invalidate();
            return;
          }
        }
        // remove if only topmost item is shown as selected
        _selectedIndex = -1;
        Invalidate();
        RaiseSelectedIndexChanged();
      }
    }

    private void RaiseSelectedIndexChanged()
    {
      EventHandler<TwListEventArgs> handler = (EventHandler<TwListEventArgs>)selectedIndexChangedEventDelegates[selectedIndexEventKey];
      if (handler != null)
      {
        // Handlers get an empty string; they read SelectedIndex or SelectedItem from the control.
        handler(this, new TwListEventArgs(""));
      }
    }

    private void ToggleItemChecked(int selectedIndex)
    {
      if (itemCheckDict.ContainsKey(selectedIndex))
      {
        itemCheckDict[selectedIndex] = !itemCheckDict[selectedIndex];
      }
      else
      {
        itemCheckDict.Add(selectedIndex, true);
      }
    }

    private void RemoveCheckedItem(int index)
    {
      if (itemCheckDict.ContainsKey(index))
      {
        itemCheckDict.Remove(index);
      }
      // Passes the removed index to ShiftKeysDown on the check dictionary after deleting that
      // entry.
      itemCheckDict.ShiftKeysDown(index);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);

      if (!vScroll.Enabled) return;

      // Each event with a delta of 120 or more in either direction scrolls exactly one row;
      // smaller deltas do nothing.
      if (e.Delta <= -120 && vScroll.Value + 1 <= vScroll.Maximum)
      {
        //move next line
        vScroll.Value += 1;
      }
      else if (e.Delta >= 120 && vScroll.Value - 1 >= vScroll.Minimum)
      {
        //move previous line
        vScroll.Value -= 1;
      }
      Invalidate();
    }

    private void UpdateScrollBar()
    {
      UpdateVerticalScrollBar();
      UpdateHorizontalScrollBar();
    }

    private int GetMaxHorizontalOverflow()
    {
      // Rows have the width of the control minus the icon or checkbox margin, so overflow is
      // measured against that.
      var textRectWidth = Width - GetLeftOffset();
      int maxOverflow = 0;
      foreach (var item in Items)
      {
        var textOverflow = GetTextOverflow(item, textRectWidth);
        if (textOverflow > maxOverflow)
          maxOverflow = textOverflow;
      }
      return maxOverflow;
    }

    private bool ShowHorizontalScrollbar()
    {
      return GetMaxHorizontalOverflow() > 0;
    }

    private bool ShowVerticalScrollbar()
    {
      // A vertical bar is needed only when there are more rows than fit.
      if (itemList.Count > GetVisibleItemCount())
      {
        return true;
      }
      return false;
    }

    private void UpdateHorizontalScrollBar()
    {
      hScroll.Height = 17;
      hScroll.Width = this.Width;
      var maxOverflow = GetMaxHorizontalOverflow();
      if (maxOverflow > 0)
      {
        hScroll.Width = this.Width;
        if (ShowVerticalScrollbar())
        {
          // Leaves room for the vertical bar at the right edge.
          hScroll.Width = hScroll.Width - vScroll.Width;
        }
        hScroll.Location = new Point(0, this.Height - hScroll.Height);
        if (menuButtons.Count > 0)
        {
          // Raised above the footer so the buttons stay uncovered.
          hScroll.Location = new Point(0, this.Height - hScroll.Height - BOTTOM_MENU_OFFSET);
        }
        // Rounds up to whole steps: an overflow of 45 pixels gives (45 + 19) / 20 = 3, so the last
        // step shifts rows 60 pixels.
        hScroll.Maximum = (maxOverflow + HSCROLL_STEP - 1) / HSCROLL_STEP;
        hScroll.Minimum = 0;
        hScroll.LargeChange = 1;
        hScroll.Visible = true;
        hScroll.Enabled = true;
      }
      else
      {
        hScroll.Visible = false;
        hScroll.Enabled = false;
        hScroll.Value = 0;
      }
    }

    private void UpdateVerticalScrollBar()
    {
      int headerHeight = 0;
      // The vertical bar starts 25 pixels down when the header is shown.
      if (headerVisible)
        headerHeight += 25;
      if (ShowVerticalScrollbar())
      {
        vScroll.Width = 17;
        vScroll.Height = this.Height - headerHeight;
        if (menuButtons.Count > 0)
        {
          vScroll.Height = this.Height - headerHeight - BOTTOM_MENU_OFFSET;
        }
        if (ShowHorizontalScrollbar())
        {
          vScroll.Height = vScroll.Height - hScroll.Height;
        }

        vScroll.Location = new Point(this.Width - vScroll.Width, headerHeight);
        // One scroll unit per row: 12 rows with 5 visible give a maximum of 7, the first row of
        // the last full page.
        vScroll.Maximum = itemList.Count - GetVisibleItemCount();
        vScroll.Minimum = 0;
        vScroll.LargeChange = 1;
        vScroll.Visible = true;
        vScroll.Enabled = true;
      }
      else
      {
        vScroll.Visible = false;
        vScroll.Enabled = false;
        // Resetting to 0 makes DrawItems start at the first row again once everything fits.
        vScroll.Value = 0;
      }
    }

    private int GetVisibleItemCount()
    {
      int itemHeight = ITEM_HEIGHT;
      // Example: height 200 with a visible 35-pixel header and no buttons or horizontal bar leaves
      // 199 - 35 = 164, and 164 / 28 = 5 rows.
      int availableSpace = this.Height - 1;
      if (headerVisible)
        availableSpace = availableSpace - headerRectangle.Height;
      if (menuButtons.Count > 0)
        availableSpace = availableSpace - BOTTOM_MENU_OFFSET;
      // Deciding this measures every item's text, so the count depends on the widest item.
      if (ShowHorizontalScrollbar())
        availableSpace = availableSpace - hScroll.Height;

      return availableSpace / itemHeight;
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      if (headerVisible)
        headerRectangle = new Rectangle(30, 0, this.Width, 35);
      else
        headerRectangle = new Rectangle(30, 0, this.Width, 0);

      // Buttons are anchored to the bottom edge, so they are repositioned whenever the height
      // changes.
      CreateButtons();
    }

    protected override void NotifyInvalidate(Rectangle invalidatedArea)
    {
      base.NotifyInvalidate(invalidatedArea);
      // Any invalidation, including those from scrolling and selection, resizes and re-ranges both
      // scroll bars before the repaint.
      UpdateScrollBar();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // Drawn in order border, header, footer, then rows; rows stop at the visible count, so they
      // do not overlap the footer.
      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      DrawBorder(e.Graphics);
      DrawHeader(e.Graphics);
      DrawFooter(e.Graphics);
      DrawItems(e.Graphics);
      base.OnPaint(e);
    }

    private int GetLeftOffset()
    {
      // 15 pixels of text margin, or 35 when a checkbox or icon needs space; 3 more are always
      // added, giving 18 or 38.
      int leftOffset = 15;
      if (CheckboxEnabled || DefaultItemIcon != null)
      {
        leftOffset = 35;
      }
      return leftOffset + 3;
    }

    private void DrawItems(Graphics g)
    {
      Rectangle rect = headerRectangle;
      rect.Y += rect.Height;
      var visibleItems = GetVisibleItemCount();

      int counter = 0;
      itemRectangles.Clear();

      using (SolidBrush itemBrush = new SolidBrush(Color.Black))
      {
        using (StringFormat itemSf = GetStringFormat())
        {
          // Drawing starts at the row given by the vertical scroll value and stops after the
          // visible count.
          for (int itemIndex = vScroll.Value; itemIndex < itemList.Count; itemIndex++)
          {
            if (counter >= visibleItems)
            {
              return;
            }
            rect.Height = ITEM_HEIGHT;
            // The horizontal scroll shifts every row's content left by whole steps.
            rect.X = -(hScroll.Value * HSCROLL_STEP);
            // Hit and selection rectangles span the full width regardless of horizontal scroll.
            Rectangle itemRect = new Rectangle(0, rect.Y, this.Width, ITEM_HEIGHT);
            itemRectangles.Add(itemIndex, itemRect);
            if (itemIndex == _selectedIndex)
            {
              g.FillRectangle(itemSelectBrush,itemRect);
            }

            // add space for the icon/checkbox
            Rectangle strRect = rect;
            strRect.X += GetLeftOffset();
            strRect.Width = strRect.Width -GetLeftOffset();
            // Widened so NoWrap text that runs past the control is still drawn and can be scrolled
            // into view.
            strRect.Width += 1024; // add space for the scrollbox
            strRect.Y += 1;
            g.DrawString(itemList[itemIndex], ItemFont, itemBrush, strRect, itemSf);            

            // An item icon replaces the checkbox; both are never drawn together.
            if (DefaultItemIcon != null)
            {
              DrawItemIcon(g, rect);
            }
            else
            {
              PaintCheckbox(g, itemIndex, rect);
            }
            rect.Y += ITEM_HEIGHT;
            counter ++;
          }
        }
      }
    }

    private int GetTextOverflow(string text, int width)
    {
      if(string.IsNullOrEmpty(text) || width <=0)
      {
        return 0;
      }

      // TextRenderer measurement with the item font; the result is how many pixels the text needs
      // beyond the given width.
      var textWidth = TextRenderer.MeasureText(text, ItemFont).Width;
      if(textWidth <= width)
      {
        return 0;
      }
      return textWidth - width;
    }

    private string TruncateText(Graphics graphics, string text, Rectangle textRectangle)
    {
      if (text == null || text.Length <= 0)
      {
        return text;
      }

      // Tries ever longer prefixes with an ellipsis and returns the first whose measured width
      // reaches the rectangle width minus its X; if none does, the full text is returned.
      for (int i = 0; i < text.Length; i++)
      {
        string tryText = text.Substring(0, i) + "...";
        if (graphics.MeasureString(tryText, ItemFont).Width >= textRectangle.Width - textRectangle.X)
        {
          return tryText;
        }
      }
      return text;
    }

    private void DrawItemIcon(Graphics graphics, Rectangle itemRect)
    {
      // The icon is drawn at its own size 10 pixels right and 3 pixels below the row's shifted
      // origin.
      graphics.DrawImage(DefaultItemIcon, itemRect.X + 10, itemRect.Y + 3);
    }

    private void DrawBorder(Graphics graphics)
    {
      graphics.DrawRectangle(foreColorPen, 0, 0, this.Width - 1, this.Height - 1);
    }

    private void DrawFooter(Graphics graphics)
    {
      if (menuButtons.Count <= 0) return;
      // Fills the strip just inside the border along the bottom edge.
      graphics.FillRectangle(controlBrush, 1, this.Height - BOTTOM_MENU_OFFSET - 1, this.Width - 2, BOTTOM_MENU_OFFSET);
    }

    private void DrawHeader(Graphics graphics)
    {
      if (!headerVisible)
        return;
      using (SolidBrush titleBrush = new SolidBrush(Color.Black))
      {
        using (StringFormat titleSf = GetStringFormat())
        {
          graphics.DrawString(headerName, HeaderFont, titleBrush, headerRectangle, titleSf);
        }
      }
    }

    private void PaintCheckbox(Graphics g, int index, Rectangle itemRect)
    {
      if (!CheckboxEnabled)
        return;
      
      // Rows with no entry in the check dictionary are drawn unchecked.
      if (IsItemChecked(index))
      {
        PaintCheckboxChecked(g, itemRect);
      }
      else
      {
        PaintCheckboxUnChecked(g, itemRect);
      }
    }

    private bool IsItemChecked(int index)
    {
      return itemCheckDict.ContainsKey(index) && itemCheckDict[index];
    }

    private void PaintCheckboxUnChecked(Graphics g, Rectangle itemRect)
    {
      using (Pen foreColorPen = new Pen(GetCheckBoxColor(), 2f))
      {
        // With 28-pixel rows the box is 18 by 18 pixels, placed 8 pixels in and 5 pixels down,
        // shifted along with the horizontal scroll.
        g.DrawRectangle(foreColorPen, itemRect.X + 8, 5 + itemRect.Y, itemRect.Height - 10, itemRect.Height - 10); // 28 = height of the rectangle
      }
    }

    private void PaintCheckboxChecked(Graphics g, Rectangle itemRect)
    {
      // Uses the same 18-pixel box as the unchecked outline, filled by a resource image.
      g.DrawImage(GetCheckedImage()
        , itemRect.X + 8
        , 5 + itemRect.Y
        , itemRect.Height - 10
        , itemRect.Height - 10); // 28 = height of the rectangle
    }

    private Color GetCheckBoxColor()
    {
      // Black with an alpha of 204.
      return Color.FromArgb(204, 0, 0, 0);
    }

    private Image GetCheckedImage()
    {
      return TALBEVANResources.CheckBoxChecked;
    }
  }
}
