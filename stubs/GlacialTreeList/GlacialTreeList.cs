// Stand-in for the GlacialTreeList control (GlacialComponents), which no package registry serves:
// only the members MainForm uses. A row a node, with a check box where the column has CheckBoxes;
// a click on a row toggles the node's Checked, and every change of Checked raises its ChangedEvent.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace GlacialComponents.Controls.GlacialTreeList
{
  public enum GTLShadedColumnModes
  {
    None
  }

  public class GTLColumn
  {
    public bool CheckBoxes { get; set; }
    public int ImageIndex { get; set; }
    public string Name { get; set; }
    public string Text { get; set; }
    public int Width { get; set; }
  }

  public class GTLColumnCollection : List<GTLColumn>
  {
  }

  public class GTLTreeNode
  {
    private bool isChecked;

    public event EventHandler ChangedEvent;

    public string Text { get; set; }

    public bool Checked
    {
      get { return isChecked; }
      set
      {
        if (isChecked != value)
        {
          isChecked = value;
          ChangedEvent?.Invoke(this, EventArgs.Empty);
        }
      }
    }
  }

  public class GTLTreeNodeCollection : Collection<GTLTreeNode>
  {
    private readonly Control owner;

    public GTLTreeNodeCollection(Control owner)
    {
      this.owner = owner;
    }

    protected override void InsertItem(int index, GTLTreeNode item)
    {
      base.InsertItem(index, item);
      owner.Invalidate();
    }

    protected override void ClearItems()
    {
      base.ClearItems();
      owner.Invalidate();
    }
  }

  public class GlacialTreeList : Control
  {
    public GlacialTreeList()
    {
      Nodes = new GTLTreeNodeCollection(this);
      DoubleBuffered = true;
      BackColor = SystemColors.Window;
    }

    public GTLColumnCollection Columns { get; } = new GTLColumnCollection();
    public GTLTreeNodeCollection Nodes { get; }
    public int HeaderHeight { get; set; }
    /// <summary>
    /// These appearance properties are only stored: the stub never draws a header or selection
    /// colours, whereas the real GlacialTreeList paints a column header when HeaderVisible is set.
    /// </summary>
    public bool HeaderVisible { get; set; }
    public Color HotTrackingColor { get; set; }
    public Color SelectedTextColor { get; set; }
    public Color SelectionColor { get; set; }
    public GTLShadedColumnModes ShadedColumnMode { get; set; }
    public bool ShowRootLines { get; set; }
    public bool SnapLastColumn { get; set; }
    public Color UnfocusedSelectionColor { get; set; }
    public Color UnfocusedSelectionTextColor { get; set; }

    private int RowHeight
    {
      get { return Font.Height + 6; }
    }

    private bool CheckBoxes
    {
      get { return Columns.Any(column => column.CheckBoxes); }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      for (int i = 0; i < Nodes.Count; ++i)
      {
        int top = i * RowHeight;
        int left = 4;
        if (CheckBoxes)
        {
          CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(left, top + (RowHeight - 13) / 2),
                                        Nodes[i].Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
          left += 18;
        }

        TextRenderer.DrawText(e.Graphics, Nodes[i].Text, Font, new Point(left, top + 3), ForeColor);
      }

      ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Sunken);
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      int row = e.Y / RowHeight;
      if (row < Nodes.Count)
      {
        Nodes[row].Checked = !Nodes[row].Checked;
        Invalidate();
      }
    }
  }
}
