using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SOLTERO
{
    /// <summary>
    /// A details ListView that holds controls in its cells. Each control is kept with the item of
    /// the row it was added to, so it follows that item when rows are inserted or sorted; the
    /// controls are laid out whenever the rows are drawn.
    /// </summary>
    public class ListViewEx : ListView
    {
        private class EmbeddedControl
        {
            public Control Control;
            public int Column;
            public ListViewItem Item;
        }

        private List<EmbeddedControl> embeddedControls = new List<EmbeddedControl>();

        public ListViewEx()
        {
            this.OwnerDraw = true;
            // Rows tall enough for a button with its text.
            this.SmallImageList = new ImageList { ImageSize = new Size(1, 20) };
        }

        public void AddEmbeddedControl(Control c, int col, int row)
        {
            EmbeddedControl ec = new EmbeddedControl();
            ec.Control = c;
            ec.Column = col;
            ec.Item = this.Items[row];
            embeddedControls.Add(ec);

            // Clicking the control selects its row before the caller's own Click handler runs.
            c.Click += new EventHandler(EmbeddedControl_Click);
            this.Controls.Add(c);
            // Mono keeps the list's own drawing area among the children: a control placed behind
            // it in the child order shows above it (a no-op where the list draws itself).
            c.SendToBack();
            LayoutEmbeddedControls();
        }

        public void RemoveEmbeddedControl(Control c)
        {
            for (int i = 0; i < embeddedControls.Count; i++)
            {
                if (embeddedControls[i].Control == c)
                {
                    c.Click -= new EventHandler(EmbeddedControl_Click);
                    this.Controls.Remove(c);
                    embeddedControls.RemoveAt(i);
                    return;
                }
            }
        }

        public Control GetEmbeddedControl(int col, int row)
        {
            ListViewItem item = this.Items[row];
            foreach (EmbeddedControl ec in embeddedControls)
            {
                if (ec.Item == item && ec.Column == col)
                {
                    return ec.Control;
                }
            }
            return null;
        }

        private void EmbeddedControl_Click(object sender, EventArgs e)
        {
            foreach (EmbeddedControl ec in embeddedControls)
            {
                if (ec.Control == sender && ec.Item.ListView == this)
                {
                    this.SelectedItems.Clear();
                    ec.Item.Selected = true;
                    ec.Item.Focused = true;
                }
            }
        }

        private void LayoutEmbeddedControls()
        {
            ListViewItem top = this.TopItem;
            int topY = top == null ? 0 : top.Bounds.Top;
            foreach (EmbeddedControl ec in embeddedControls)
            {
                if (ec.Item.ListView != this)
                {
                    ec.Control.Visible = false;
                    continue;
                }
                Rectangle r = ec.Item.SubItems[ec.Column].Bounds;
                if (r.Top < topY || r.Top >= this.ClientSize.Height)
                {
                    ec.Control.Visible = false;
                    continue;
                }
                r.Inflate(-1, -1);
                if (ec.Control.Bounds != r)
                {
                    ec.Control.Bounds = r;
                }
                ec.Control.Visible = true;
            }
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawItem(e);
            LayoutEmbeddedControls();
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawSubItem(e);
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            LayoutEmbeddedControls();
        }
    }

    public static class ListViewExtensions
    {
        /// <summary>
        /// Marks the sorted column with an arrow after its header text and clears the others.
        /// </summary>
        public static void SetSortIcon(this ListView listView, int columnIndex, SortOrder order)
        {
            foreach (ColumnHeader column in listView.Columns)
            {
                string text = column.Text.TrimEnd('\u25B2', '\u25BC', ' ');
                if (column.Index == columnIndex && order != SortOrder.None)
                {
                    text += order == SortOrder.Ascending ? " \u25B2" : " \u25BC";
                }
                column.Text = text;
            }
        }
    }
}
