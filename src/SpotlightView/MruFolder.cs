/*
 * Keeps an ordered list of recently used folders, newest first and capped at MRUCount, and turns
 * it into menu items. Update(string) moves or inserts a folder at the top and trims the tail while
 * keeping special entries. Update(ItemCollection) builds one item per entry, with a delete button
 * and an access-key label, and raises ClickEvent with the folder path as sender. Folders that are
 * missing get a not-found tip, which shows as a red label and as a popup on hover. The last popup
 * opened is kept in a shared field so that mouse leave can close it.
 */
using ControlLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using SpotlightView.Properties;

namespace SpotlightView {
    /// <summary>
    /// Two entries are equal when their folder paths match ignoring case, and the hash uses the
    /// same comparer so the two agree in hash-based collections.
    /// </summary>
    public class MRUFolder {
        public string folder { get; set; }
        public bool special { get; set; }
        /// <summary>
        /// Null when there is nothing to show; Create and Update(ItemCollection) set it to the
        /// not-found message string.
        /// </summary>
        public object tip { get; set; }
        public override bool Equals(object obj) {
            var mru = obj as MRUFolder;
            return (mru != null && folder.Equals(mru.folder, StringComparison.OrdinalIgnoreCase));
        }
        public override int GetHashCode() {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.folder);
        }
    }
    public class MruFolder {
        public int MRUCount { get; private set; }
        public int MaxSpecial { get; private set; }
        /// <summary>
        /// Counts how many entries Create has flagged special so far; nothing in this class
        /// decreases it.
        /// </summary>
        public int Special { get; private set; }
        public int Count { get { return _list.Count; } }
        /// <summary>
        /// Returns a copy as an array, so callers cannot reorder or change the internal list
        /// through it.
        /// </summary>
        public MRUFolder[] List { get { return (_list.ToArray()); } }

        /// <summary>
        /// Raised with the clicked folder path, a string, as the sender.
        /// </summary>
        public event RoutedEventHandler ClickEvent;

        private List<MRUFolder> _list = new List<MRUFolder>();
        private ItemCollection _items;
        private Popup _popup;

        public MruFolder(int count = 20, int special = 1) {
            MRUCount = count;
            MaxSpecial = special;
        }
        /// <summary>
        /// True for the Spotlight entry, the name that Create marks special.
        /// </summary>
        public static bool isSpotlight(string name) {
            return Resources.M_Spotlight == name;
        }
        public void SetMenu(ItemCollection list) {
            _items = list;
        }
        /// <summary>
        /// Appends to the end without removing duplicates or trimming, so loading a saved list
        /// keeps its order.
        /// </summary>
        public void Add(string name) {
            _list.Add(Create(name));
        }
        /// <summary>
        /// A name equal to the Spotlight resource is flagged special only while Special &lt;
        /// MaxSpecial. With the default of 1, a second such name is treated as an ordinary folder
        /// and checked on disk.
        /// </summary>
        public MRUFolder Create(string name) {
            var mru = new MRUFolder() { folder = name, special = false, tip = null };
            if (Resources.M_Spotlight == name && Special < MaxSpecial) {
                mru.special = true;
                Special++;
                return mru;
            }
            if (!Directory.Exists(mru.folder)) {
                mru.tip = Resources.E_NotFound;
                return mru;
            }
            return mru;
        }
        /// <summary>
        /// An existing entry, matched ignoring case, is reused so its special flag and tip are
        /// kept. All of its duplicates are removed before it goes in at index 0. A null or empty
        /// name skips straight to trimming.
        /// </summary>
        public void Update(string name) {
            if (!string.IsNullOrEmpty(name)) {
                var mru = _list.Find(s => s.folder.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (mru == null) {
                    mru = Create(name);
                }
                else {
                    _list.RemoveAll(s => s.folder.Equals(name, StringComparison.OrdinalIgnoreCase));
                }
                _list.Insert(0, mru);
            }
            var max = MRUCount;
            var cnt = _list.Count;
            // Each pass looks at the first entry past the cap. If that entry is special, the entry
            // just before it is removed so the special one moves into the last kept slot. Example
            // with cap 3 and [A,B,C,S,D]: the first pass removes C, giving [A,B,S,D]; the second
            // removes D, giving [A,B,S].
            if (max < cnt) {
                for (int i = 0; i < cnt - max; ++i) {
                    if (_list[max].special) {
                        _list.RemoveAt(max - 1);
                    }
                    else {
                        _list.RemoveAt(max);
                    }
                }
            }
        }
        /// <summary>
        /// Appends to the given collection without clearing it first.
        /// </summary>
        public void Update(ItemCollection items) {
            int i = 0;
            foreach (var mru in _list) {
                var del = new CrossButton() { Width = 14, Height = 14, Margin = new Thickness(0, 0, 4, 0), ToolTip = ControlLibrary.Properties.Resources.MR_M_Del, };
                var img = new Image();
                img.Margin = new Thickness(0, 0, 4, 0);
                if (mru.special) {
                    // Special entries get the Spotlight icon, and their delete button is hidden so
                    // they cannot be removed from the menu. Hidden still keeps the button's space,
                    // so the rows stay aligned.
                    img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Spotlight.ico"));
                    del.Visibility = Visibility.Hidden;
                }
                else {
                    img.Source = Application.Current.FindResource("Folder") as BitmapImage;
                }
                img.Width = 16;
                var label = new Label();
                // Indexes 0 to 9 get access keys _0 to _9. Indexes 10 to 35 get _A to _Z, for
                // example i=10 gives 0x41 'A' and i=35 gives 'Z'. At 36 the loop stops, so at most
                // 36 folders are shown.
                if (i < 10) {
                    label.Content = string.Format("_{0}: {1}", i, mru.folder);
                }
                else if (i >= 36) { break; }
                else {
                    label.Content = "_" + char.ConvertFromUtf32(i - 10 + 0x41) + ": " + mru.folder;
                }
                var panel = new StackPanel() {
                    Orientation = Orientation.Horizontal,
                    Children = { del, img, label },
                    Margin = new Thickness(-26, 0, 0, 0),
                };
                var mi = new HighlightableMenuItem();
                // The handler uses mi, which is declared just above, together with this entry's
                // folder.
                del.Click += ((s, e) => {
                    DeleteMRU(mi, mru.folder);
                });
                mi.Tag = mru;
                mi.Header = panel;
                mi.Click += ((s, e) => {
                    ClickEvent?.Invoke(mru.folder, new RoutedEventArgs());
                });
                if (mru.special == false) {
                    // Existence is checked again on every rebuild, so a folder removed after
                    // Create is still caught here, and one that is back loses its tip.
                    if(!Directory.Exists(mru.folder)) {
                        mru.tip = Resources.E_NotFound;
                    } else {
                        mru.tip = null;
                    }
                    if (mru.tip is string) {
                        label.Foreground = Brushes.Red;
                    }
                    // TipLikePopup builds a popup only for string tips.
                    if (mru.tip != null) {
                        mi.MouseEnter += MruItem_MouseEnter;
                        mi.MouseLeave += MruItem_MouseLeave;
                    }
                }
                items.Add(mi);
                ++i;
            }
        }
        /// <summary>
        /// Matches folders with case-sensitive ==, unlike MRUFolder.Equals. Items are removed from
        /// the parent ContextMenu when there is one; otherwise they are removed from the collection
        /// passed to SetMenu.
        /// </summary>
        private void DeleteMRU(MenuItem mi, string folder) {
            _list.RemoveAll(n => n.folder == folder);
            var menu = mi.Parent as ContextMenu;
            var items = (menu == null) ? _items : menu.Items;
            if (items == null) {
                return;
            }
            foreach (var it in items) {
                var item = it as MenuItem;
                if (item != null) {
                    if ((item.Tag as MRUFolder)?.folder == folder) {
                        // Returning straight after Remove stops the foreach from reading the
                        // collection it has just changed.
                        items.Remove(item);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Opens at the mouse and closes on an outside click. Returns null when the
        /// ToolTipLikeStyle resource is missing or the tip is not a string.
        /// </summary>
        public Popup TipLikePopup(MRUFolder mru) {
            var popup = new Popup() {
                Placement = PlacementMode.Mouse,
                StaysOpen = false,
                AllowsTransparency = true
            };
            var style = Application.Current.FindResource("ToolTipLikeStyle") as Style;
            if(style == null) { return (null); }
            var border = new Border() {
                Style = style
            };
            var panel = new StackPanel() {
                Orientation = Orientation.Horizontal,
            };
            string tip = mru.tip as string;
            if ( tip != null) {
                panel.Children.Add(new Label() {
                    Content = tip
                });
            }
            else {
                return (null);
            }
            border.Child = panel;
            popup.Child = border;
            return popup;
        }
        private void MruItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
            var mi = sender as MenuItem;
            var mru = mi?.Tag as MRUFolder;
            if (mru == null) { return; }
            // Replaces the field on every hover, so MouseLeave closes only the most recently
            // opened popup.
            _popup = TipLikePopup(mru);
            if (_popup != null) {
                _popup.IsOpen = true;
            }
        }
        private void MruItem_MouseLeave(object sender, MouseEventArgs e) {
            if (_popup != null) {
                _popup.IsOpen = false;
            }
        }
    }
}
