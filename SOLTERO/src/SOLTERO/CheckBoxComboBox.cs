using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SOLTERO
{
    /// <summary>
    /// One entry of a CheckBoxComboBox; it raises the box's CheckBoxCheckedChanged with itself as
    /// the sender when its check changes.
    /// </summary>
    public class CheckBoxComboBoxItem
    {
        private CheckBoxComboBox owner;
        private bool isChecked;

        internal CheckBoxComboBoxItem(CheckBoxComboBox owner, string text)
        {
            this.owner = owner;
            this.Text = text;
        }

        public string Text { get; private set; }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                owner.OnCheckBoxCheckedChanged(this);
            }
        }
    }

    /// <summary>
    /// A drop-down list whose entries are checked on and off by picking them. Items[0] is a
    /// hidden entry that shows the checked entries as "a, b", so the entries the caller adds start
    /// at index 1 in both Items and CheckBoxItems; Text is that checked list.
    /// </summary>
    public class CheckBoxComboBox : ComboBox
    {
        private class HiddenItem
        {
            public override string ToString() { return ""; }
        }

        private HiddenItem hiddenItem = new HiddenItem();
        private List<CheckBoxComboBoxItem> checkBoxItems = new List<CheckBoxComboBoxItem>();
        private bool syncing;

        public event EventHandler CheckBoxCheckedChanged;

        public CheckBoxComboBox()
        {
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DrawMode = DrawMode.OwnerDrawVariable;
        }

        /// <summary>
        /// The entries in the order of Items, with index 0 the hidden one.
        /// </summary>
        public List<CheckBoxComboBoxItem> CheckBoxItems
        {
            get
            {
                Sync();
                return checkBoxItems;
            }
        }

        public override string Text
        {
            get
            {
                List<string> texts = new List<string>();
                foreach (CheckBoxComboBoxItem item in CheckBoxItems)
                {
                    if (item.Checked)
                        texts.Add(item.Text);
                }
                return string.Join(", ", texts.ToArray());
            }
            set
            {
                // The text follows the checked entries; setting it only shows them again.
                Invalidate();
            }
        }

        public void ClearSelection()
        {
            foreach (CheckBoxComboBoxItem item in CheckBoxItems)
            {
                item.Checked = false;
            }
        }

        internal void OnCheckBoxCheckedChanged(CheckBoxComboBoxItem item)
        {
            if (CheckBoxCheckedChanged != null)
                CheckBoxCheckedChanged(item, EventArgs.Empty);
            Invalidate();
        }

        /// <summary>
        /// Puts the hidden entry back at index 0 after Items was cleared or filled, and matches the
        /// entries to Items, keeping the checks of those still there.
        /// </summary>
        private void Sync()
        {
            // The base constructor reads Text before Items exists.
            if (syncing || Items == null)
                return;
            syncing = true;
            if (Items.Count == 0 || Items[0] != hiddenItem)
            {
                Items.Insert(0, hiddenItem);
            }
            List<CheckBoxComboBoxItem> old = checkBoxItems;
            checkBoxItems = new List<CheckBoxComboBoxItem>();
            for (int i = 0; i < Items.Count; i++)
            {
                string text = i == 0 ? "" : Items[i].ToString();
                CheckBoxComboBoxItem item = old.Find(delegate(CheckBoxComboBoxItem o) { return o.Text == text; });
                if (item == null)
                    item = new CheckBoxComboBoxItem(this, text);
                old.Remove(item);
                checkBoxItems.Add(item);
            }
            if (SelectedIndex != 0)
                SelectedIndex = 0;
            syncing = false;
        }

        protected override void OnDropDown(EventArgs e)
        {
            Sync();
            base.OnDropDown(e);
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            int index = SelectedIndex;
            Sync();
            if (index > 0)
            {
                checkBoxItems[index].Checked = !checkBoxItems[index].Checked;
            }
            base.OnSelectionChangeCommitted(e);
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            // The hidden entry takes no room in the list.
            e.ItemHeight = e.Index == 0 ? 0 : ItemHeight;
            base.OnMeasureItem(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0)
                return;
            if ((e.State & DrawItemState.ComboBoxEdit) != 0 || e.Index == 0)
            {
                TextRenderer.DrawText(e.Graphics, Text, Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                return;
            }
            Sync();
            Rectangle box = new Rectangle(e.Bounds.X + 1, e.Bounds.Y + (e.Bounds.Height - 13) / 2, 13, 13);
            ControlPaint.DrawCheckBox(e.Graphics, box, checkBoxItems[e.Index].Checked ? ButtonState.Checked : ButtonState.Normal);
            Rectangle textBounds = new Rectangle(box.Right + 3, e.Bounds.Y, e.Bounds.Width - box.Width - 4, e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, checkBoxItems[e.Index].Text, Font, textBounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
