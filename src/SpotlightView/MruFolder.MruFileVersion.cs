/*
 * Keeps a most-recently-used list of folder paths and turns it into WPF menu items. Update(string)
 * moves or inserts a path at the front and trims the list to the limit given to the constructor.
 * Update(ItemCollection) appends one menu item per entry, and each item's delete button calls
 * DeleteMRU, which removes the entry from the list and its item from the owning menu. Entries
 * whose names start with either spotlight label are stored as the label for the current resource
 * culture, show an icon instead of a folder check, and have their delete button hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using ControlLibrary;

namespace SpotlightView
{
    public class MruFolder
    {
        private const string Spotlight_JP = "スポットライトフォルダ";
        private const string Spotlight_EN = "Spotlight folder.";
        public event RoutedEventHandler ClickEvent;
        /// <summary>
        /// The constructor always replaces this value with its argument, whose default is 20.
        /// </summary>
        private int MRUCount = 10;
        private List<MRUFile> _list = new List<MRUFile>();
        private ItemCollection _items;
        public int Count { get { return _list.Count; } }
        /// <summary>
        /// Builds a new array on each call, so reordering it leaves the list alone, though the
        /// MRUFile objects are shared.
        /// </summary>
        public MRUFile[] List { get { return _list.ToArray(); } }
        public MruFolder(int count = 20)
        {
            MRUCount = count;
        }
        public void SetMenu(ItemCollection list)
        {
            // DeleteMRU searches this collection when the clicked item has no ContextMenu parent.
            _items = list;
        }
        public static bool isSpotlight(string name)
        {
            // The match is a case-sensitive prefix test, so any name that begins with either label
            // counts as the spotlight entry.
            return name.StartsWith(Spotlight_JP) || name.StartsWith(Spotlight_EN);
        }
        public void Add(string name)
        {
            _list.Add(Create(name));
        }
        public MRUFile Create(string name)
        {
            var mru = new MRUFile() { file = name };
            if (isSpotlight(name))
            {
                // A name with a spotlight prefix is stored as exactly one label, Japanese when the
                // resource culture's LCID is 1041 and English otherwise, and it gets no tooltip.
                mru.file = (1041 == Properties.Resources.Culture.LCID) ? Spotlight_JP : Spotlight_EN;
                return mru;
            }
            string tip_str = Properties.Resources.E_NotFound;
            // A missing folder still gets an entry, marked with a not-found tooltip.
            if (!System.IO.Directory.Exists(mru.file))
            {
                mru.tip = new ToolTip() { Content = tip_str };
                return mru;
            }
            return mru;
        }
        public void Update(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // The lookup ignores case, so C:\Pics and c:\pics count as one entry. An existing
                // entry object is kept, and all of its case-insensitive duplicates are removed
                // before it is reinserted at the front.
                var mru = _list.Find(s => s.file.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (mru == null)
                    mru = Create(name);
                else
                    _list.RemoveAll(s => s.file.Equals(name, StringComparison.OrdinalIgnoreCase));

                _list.Insert(0, mru);
            }
            // Trimming also runs for a null or empty name. With a limit of 10 and 12 entries there
            // are two removals at index 10; if the entry there is the spotlight one, index 9 is
            // removed instead, which pulls the spotlight entry back inside the limit.
            int max = MRUCount;
            int cnt = _list.Count;
            if(max < cnt)
            {
                for (int i = 0; i < (cnt - max); i++)
                {
                    if(isSpotlight(_list[max].file))
                        _list.RemoveAt(max - 1);
                    else
                        _list.RemoveAt(max);
                }
            }
        }
        /// <summary>
        /// Appends items in list order to the given collection without clearing it first.
        /// </summary>
        public void Update(ItemCollection items)
        {
            int cnt = 0;
            foreach (var mru in _list)
            {
                var btn = new CrossButton()
                {
                    Width = 14,
                    Height = 14,
                    ToolTip = Properties.Resources.M_MRUDel,
                    Margin = new Thickness(0, 0, +4, 0)
                };
                var img = new Image();
                img.Margin = new Thickness(0, 0, +4, 0);
                bool spot = isSpotlight(mru.file);
                if (spot)
                {
                    img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/Spotlight.ico"));
                    btn.Visibility = Visibility.Hidden;
                }
                else
                {
                    img.Source = (Application.Current.FindResource("Folder") as System.Windows.Media.Imaging.BitmapImage);
                }
                img.Width = 16;
                var val = new Label();
                // The leading underscore gives each label an access key: entries 0–9 use digits
                // and entries 10–35 use A–Z (cnt 12 gives 65+2, 'C'). Building stops at the 37th
                // entry.
                if (cnt < 10)
                {
                    val.Content = string.Format("_{0}: {1}", cnt, mru.file);
                }
                else if (cnt < (10 + 26))
                {
                    val.Content = "_" + char.ConvertFromUtf32((cnt - 10) + 65) + ": " + mru.file;
                }
                else
                {
                    break;
                }
                var panel = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Children = { btn, img, val }, Margin = new Thickness(-26, 0, 0, 0) };
                var item = new HighlightableMenuItem();
                // The lambdas capture this iteration's item and mru, so each button deletes its
                // own entry.
                btn.Click += (s, e) =>
                {
                    DeleteMRU(item, mru.file);
                };
                // DeleteMRU uses the Tag to find this menu item by its folder.
                item.Tag = mru;
                item.Header = panel;
                item.Click += (s, e) =>
                {
                    ClickEvent?.Invoke(mru.file, new RoutedEventArgs());
                };
                if (!spot)
                {
                    // Checked again at build time, since a folder may vanish after the entry was
                    // created or come back since.
                    if (!System.IO.Directory.Exists(mru.file))
                        mru.tip = new ToolTip() { Content = Properties.Resources.E_NotFound };
                    else
                        mru.tip = null;
                    item.ToolTip = mru.tip;
                    // Only a missing folder has a string tooltip, and that turns the label red.
                    if (mru.tip?.Content is string)
                        val.Foreground = Brushes.Red;
                }
                items.Add(item);
                cnt++;
            }
        }
        private void DeleteMRU(System.Windows.Controls.MenuItem mi, string folder)
        {
            // This comparison is case-sensitive, unlike the lookup in Update(string).
            _list.RemoveAll(n => n.file == folder);
            var menu = mi.Parent as ContextMenu;
            // Items that sit in a ContextMenu are removed from it; otherwise the collection from
            // SetMenu is used. Nothing happens when neither is available.
            var items = (menu == null) ? _items : menu.Items;
            if (items == null)
                return;
            foreach (var item in items)
            {
                var mi2 = item as MenuItem;
                if (mi2 == null)
                    continue;
                var mru = mi2.Tag as MRUFile;
                if (mru?.file == folder)
                {
                    // Breaking right after Remove stops enumeration of the changed collection, so
                    // only the first matching item is removed.
                    items.Remove(mi2);
                    break;
                }
            }
        }
    }
}
