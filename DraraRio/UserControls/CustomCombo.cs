/*
 * Holds combo box entries that pair a value with an image, and keeps a second list of them in step
 * with a WinForms ComboBox. ComboCollection writes each change to the ComboBox's ObjectCollection
 * and to the inner list of CollectionBase in the same order, then raises UpdateItems so the owner
 * can react. Reads through the indexer, IndexOf and Contains go to the ComboBox collection alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Collections;

namespace DraraRio.UserControls
{
    [Serializable]
    public class ComboBoxItem
    {
        private object _value;
        private Image _image;

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        /// <summary>
        /// The constructors that take no image give a 1x1 bitmap, so Image starts non-null; the
        /// default Value is an empty string.
        /// </summary>
        public ComboBoxItem()
        {
            _value = string.Empty;
            _image = new Bitmap(1, 1);
        }

        public ComboBoxItem(object value)
        {
            _value = value;
            _image = new Bitmap(1, 1);
        }

        public ComboBoxItem(object value, Image image)
        {
            _value = value;
            _image = image;
        }

        /// <summary>
        /// A null Value makes this throw NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            return _value.ToString();
        }
    }
    /// <summary>
    /// Items live in ItemsBase, which must be set before any member is used. The inner list holds
    /// the same items, so the inherited Count, enumerator, Clear and RemoveAt see them too.
    /// </summary>
    public class ComboCollection<TComboBoxItem> : CollectionBase
    {
        public System.Windows.Forms.ComboBox.ObjectCollection ItemsBase { get; set; }
        /// <summary>
        /// UpdateItems must be assigned before Add, Insert, Remove, Clear or RemoveAt. It receives
        /// null event args.
        /// </summary>
        public EventHandler UpdateItems;
        public ComboBoxItem this[int index]
        {
            get
            {
                return (ComboBoxItem)ItemsBase[index];
            }
            set { ItemsBase[index] = value; InnerList[index] = value; }
        }

        public int Add(ComboBoxItem value)
        {
            // For a sorted ComboBox, Add returns the sorted position rather than the end, so the
            // inner list inserts at that same index to keep both lists in one order.
            var Index = ItemsBase.Add(value);
            InnerList.Insert(Index, value);
            UpdateItems(this, null);
            return Index;
        }

        public int IndexOf(ComboBoxItem value)
        {
            return ItemsBase.IndexOf(value);
        }

        public void Insert(int index, ComboBoxItem value)
        {
            ItemsBase.Insert(index, value);
            InnerList.Insert(index, value);
            UpdateItems(this, null);
        }

        public void Remove(ComboBoxItem value)
        {
            ItemsBase.Remove(value);
            // InnerList skips the CollectionBase hooks, so OnRemoveComplete does not run here and
            // ItemsBase is not removed from twice.
            InnerList.Remove(value);
            UpdateItems(this, null);
        }

        public bool Contains(ComboBoxItem value)
        {
            return ItemsBase.Contains(value);
        }

        protected override void OnClearComplete()
        {
            ItemsBase.Clear();
            UpdateItems(this, null);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            // Runs after the inherited RemoveAt has taken the item out of the inner list; the same
            // index is right for ItemsBase only because both lists share one order.
            ItemsBase.RemoveAt(index);
            UpdateItems(this, null);
        }
    }
}
