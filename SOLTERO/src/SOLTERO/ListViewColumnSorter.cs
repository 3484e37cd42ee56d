using System;
using System.Windows.Forms;

namespace SOLTERO
{
    /// <summary>
    /// This class is an implementation of the 'IComparer' interface.
    /// </summary>
    internal class ListViewColumnSorter : System.Collections.IComparer
    {
        /// <summary>
        /// Specifies the column to be sorted
        /// </summary>
        private Int32 ColumnToSort;
        /// <summary>
        /// Specifies the order in which to sort (i.e. 'Ascending').
        /// </summary>
        private SortOrder OrderOfSort;
        /// <summary>
        /// Case insensitive comparer object
        /// </summary>
        private System.Collections.CaseInsensitiveComparer ObjectCompare = new System.Collections.CaseInsensitiveComparer();

        /// <summary>
        /// Class constructor.  Initializes various elements
        /// </summary>
        public ListViewColumnSorter()
        {
        }

        /// <summary>
        /// This method is inherited from the IComparer interface.  It compares the two objects passed using a case insensitive comparison.
        /// </summary>
        /// <param name="x">First object to be compared</param>
        /// <param name="y">Second object to be compared</param>
        /// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
        public Int32 Compare(Object x, Object y)
        {

            // Orders ListViewItems by the sub-item in one column.
            Int32 compareResult;
            ListViewItem listviewX, listviewY;

            // Both arguments must be ListViewItems, or the casts throw.
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            // Throws if an item has fewer sub-items than SortColumn.
            ListViewItem.ListViewSubItem xSubItem = listviewX.SubItems[ColumnToSort];
            ListViewItem.ListViewSubItem ySubItem = listviewY.SubItems[ColumnToSort];

            // Tags are compared only when both sub-items have one. This lets a column sort by a
            // raw value in Tag while showing formatted text. If either Tag is null, both texts are
            // compared instead.
            if (xSubItem.Tag != null && ySubItem.Tag != null)
            {
                compareResult = ObjectCompare.Compare(xSubItem.Tag, ySubItem.Tag);
            }
            else
            {
                compareResult = ObjectCompare.Compare(xSubItem.Text, ySubItem.Text);
            }

            // Calculate correct return value based on object comparison
            if (OrderOfSort == SortOrder.Ascending)
            {
                return compareResult;
            }
            else if (OrderOfSort == SortOrder.Descending)
            {
                return (-compareResult);
            }
            else
            {
                // With SortOrder.None every pair compares equal.
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '0').
        /// </summary>
        public Int32 SortColumn
        {
            // Defaults to 0, the first column.
            set
            {
                ColumnToSort = value;
            }
            get
            {
                return ColumnToSort;
            }
        }
        /// <summary>
        /// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
        /// </summary>
        public SortOrder Order
        {
            // Defaults to SortOrder.None until set, so a new sorter leaves the order unchanged.
            set
            {
                OrderOfSort = value;
            }
            get
            {
                return OrderOfSort;
            }
        }
    }
}
