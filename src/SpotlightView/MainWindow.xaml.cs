/*
 * Runs the main window of an image browser that loads pictures from a chosen folder or the Windows
 * Spotlight asset folder and lets the user copy, open, drag, set as wallpaper or pass to the
 * screen-saver settings. LoadFolder scans files on a worker task, builds ImageInfo entries on the
 * dispatcher thread into _vList, and fills the size combo box. Picking an entry there runs
 * cmbSize_SelectionChanged, which filters _vList into ThumbList, the collection the list view
 * shows. The isSearching flag blocks most menu and key actions while a scan runs. Temporary copies
 * share the SpotlightTemp prefix and are deleted on close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ControlLibrary;
using SpotlightView.Properties;

namespace SpotlightView
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Upper bound for the three-digit number in SpotlightNNN copy names; FileCopy_Click stops
        /// copying once the next number would pass it.
        /// </summary>
        const int MAX_SAVENUMBER = 999;
        /// <summary>
        /// Windows system-command message and its standard command codes, sent to this window from
        /// the custom system menu.
        /// </summary>
        const uint WM_SYSCOMMAND = 0x0112;
        const int SC_SIZE = 0xF000;
        const int SC_MOVE = 0xF010;
        const int SC_MINIMIZE = 0xF020;
        const int SC_MAXIMIZE = 0xF030;
        const int SC_RESTORE = 0xF120;

        public bool DarkMode => _Theme.DarkMode;
        ColorTheme _Theme = new ColorTheme();
        /// <summary>
        /// Tracks the theme for the F6 toggle, which only applies when auto mode is off; it starts
        /// from the theme chosen at load.
        /// </summary>
        bool _isDark = true;
        /// <summary>
        /// Set while a screen-saver preview or install process is open so Saver_Click cannot start
        /// a second one.
        /// </summary>
        bool _preview = false;
        const string SpotlightPath = @"Packages\Microsoft.Windows.ContentDeliveryManager_cw5n1h2txyewy\LocalState\Assets";
        const string TempName = "SpotlightTemp";
        /// <summary>
        /// Full Spotlight asset path, built in the constructor under the local application data
        /// folder.
        /// </summary>
        string SpotPath = string.Empty;
        /// <summary>
        /// True while LoadFolder runs; menu handlers and most shortcut keys return early while it
        /// is set.
        /// </summary>
        bool isSearching = false;
        /// <summary>
        /// Every image found by the last scan; the size filter always selects from this list, never
        /// from ThumbList.
        /// </summary>
        List<ImageInfo> _vList = new List<ImageInfo>();
        /// <summary>
        /// Filtered images bound to the list view; it is replaced as a whole by Display.
        /// </summary>
        ObservableCollection<ImageInfo> ThumbList = new ObservableCollection<ImageInfo>();
        /// <summary>
        /// Wallpaper in use before this program last changed it, so Ctrl plus the wallpaper button
        /// can put it back.
        /// </summary>
        string WallpaperFile = string.Empty;
        /// <summary>
        /// A new WindowInteropHelper is created on each read; the handle exists only after the
        /// source is initialized.
        /// </summary>
        nint Handle => new WindowInteropHelper(this).Handle;
        ContextMenu SystemMenu => this.Resources["systemMenu"] as ContextMenu;
        ContextMenu PopupMenu => this.Resources["popupMenu"] as ContextMenu;
        /// <summary>
        /// Last size entry shown, used to skip redisplaying when the same entry is selected again.
        /// </summary>
        string BeforeSize = string.Empty;
        /// <summary>
        /// Destination folder for copies and the folder last searched; both are written back to
        /// settings on close.
        /// </summary>
        string BeforeFolder = Settings.Default.BeforeFolder;
        string SearchFolder = Settings.Default.SearchFolder;
        DragManager DManager;

        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
            this.Title = Properties.Resources.T_APPNAME;

            // The Spotlight path is relative, so it is joined to the local application data folder
            // here.
            string LP = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            SpotPath = Path.Combine(LP, SpotlightPath);

            // The list view shows ThumbList, and the count label shares the list's popup menu.
            this.listView.DataContext = ThumbList;
            this.listView.ContextMenu = PopupMenu;
            this.lblCount.ContextMenu = PopupMenu;
            Settings.Default.MruFolder.ClickEvent += Folder_Click;
            // Item 7 of the system menu is the submenu that holds the recent-folder entries;
            // ShowContextMenu refreshes it each time.
            Settings.Default.MruFolder.SetMenu((SystemMenu.Items[7] as MenuItem).Items);
            DManager = new DragManager(this);

            //  最後に使われた壁紙ファイル名
            WallpaperFile = PreviewSaver.GetWallpaper();
        }
        /// <summary>
        /// Applies the theme and installs the message hook once the window exists, then loads the
        /// folder saved in settings.
        /// </summary>
        async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _Theme.Setup(this, App.DarkMode, App.AutoMode);
            // The hook can only be added after loading, when the window has a native handle.
            HwndSource.FromHwnd(Handle).AddHook(WndProc);

            _isDark = _Theme.DarkMode;

            await LoadFolder(SearchFolder);
        }
        /// <summary>
        /// Restores the saved window position; if that fails, centres the window in the work area,
        /// e.g. a 1920-wide area and 800-wide window gives Left = 560.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            if(!Win32API.SetWindowPosition(Settings.Default.MainWindow, this))
            {
                var rc = SystemParameters.WorkArea;
                Left = (int)((rc.Width - this.Width) / 2);
                Top = (int)((rc.Height - this.Height) / 2);
            }
            base.OnSourceInitialized(e);
        }
        /// <summary>
        /// In window mode, deletes every temp file with the SpotlightTemp prefix and saves position
        /// and folders before closing.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if(App.isWinMode)
            {
                // Remove SnapShot
                DirectoryInfo dir = new DirectoryInfo(Path.GetTempPath());
                foreach(FileInfo f in dir.EnumerateFiles(TempName + "*.*"))
                {
                    // A file that cannot be deleted, for example one still open elsewhere, is
                    // skipped so closing goes on.
                    try { File.Delete(f.FullName); }
                    catch { }
                }

                Settings.Default.MainWindow = Win32API.GetWindowPosition(this);
                Settings.Default.BeforeFolder = BeforeFolder;
                Settings.Default.SearchFolder = SearchFolder;
                Settings.Default.SaveSetting();
            }

            base.OnClosing(e);
        }
        //
        //  SystemMenu
        //
        private void Restores_Click(object sender, RoutedEventArgs e)
        {
            // Each system-menu item sends the matching system command to this window, so Windows
            // performs the restore, move, size, minimize or maximize itself.
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, new IntPtr(SC_RESTORE), IntPtr.Zero);
        }
        private void Move_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, new IntPtr(SC_MOVE), IntPtr.Zero);
        }
        private void Size_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, new IntPtr(SC_SIZE), IntPtr.Zero);
        }
        private void Minimum_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, new IntPtr(SC_MINIMIZE), IntPtr.Zero);
        }
        private void Maximum_Click(object sender, RoutedEventArgs e)
        {
            Win32API.SendMessage(Handle, WM_SYSCOMMAND, new IntPtr(SC_MAXIMIZE), IntPtr.Zero);
        }
        private async void SelFolder_Click(object sender, RoutedEventArgs e)
        {
            // Ignored during a scan, because LoadFolder would otherwise run twice over the same
            // shared lists.
            if(isSearching) { return; }

            var dlg = new FolderOpenDialog();
            dlg.Title = Properties.Resources.M_FOLDER;
            // Starts in the current search folder if it exists, else in the user's Pictures
            // folder; cancelling leaves the current list untouched.
            if(Directory.Exists(SearchFolder))
                dlg.SelectedPath = SearchFolder;
            else
                dlg.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            if(dlg.ShowDialog(this) != FolderResult.OK) { return; }
            await LoadFolder(dlg.SelectedPath);
        }
        private async void Folder_Click(object sender, RoutedEventArgs e)
        {
            if(isSearching) { return; }

            // A recent-folder entry passes its path as the sender; any other sender is ignored.
            if(!(sender is string path)) { return; }
            await LoadFolder(path);
        }
        private void Config_Click(object sender, RoutedEventArgs e)
        {
            if(isSearching) { return; }
            ShowConfiguration();
        }
        /// <summary>
        /// Opens the screen saver either through the system install dialog or in an owned preview
        /// window.
        /// </summary>
        private void Saver_Click(object sender, RoutedEventArgs e)
        {
            if(isSearching) { return; }

            if(_preview) { return; }
            _preview = true;

            // Local handler that clears _preview; it is used as the process exit event and is
            // called directly after the modal preview closes.
            void Exited(object s, EventArgs o) { _preview = false; }
            try
            {
                // Holding Shift, or the App.OutSaver setting, hands the copied saver file to
                // rundll32 with desk.cpl,InstallScreenSaver instead of the in-app preview.
                var fn = App.SaverCopy();
                if(App.OutSaver || ModifierKeys.Shift == Keyboard.Modifiers)
                {
                    var prs = new Process()
                    {
                        StartInfo = { FileName = "rundll32.exe", Arguments = "desk.cpl,InstallScreenSaver " + fn }
                    };
                    prs.Exited += Exited;
                    prs.EnableRaisingEvents = true;
                    prs.Start();
                    // EnableRaisingEvents is set before Start so Exited fires; if Start throws,
                    // the catch clears _preview.
                    return;
                }
                else
                {
                    Window preview = new PreviewSaver(fn, _Theme.DarkMode, App.AutoMode);
                    preview.Owner = this;
                    preview.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // ShowDialog blocks until the preview closes, so _preview can be cleared right
                    // after.
                    preview.ShowDialog();
                    Exited(null, EventArgs.Empty);
                }
            }
            catch { _preview = false; }
        }
        private void Version_Click(object sender, RoutedEventArgs e)
        {
            App.AboutDlg(Handle, _Theme.DarkMode);
        }
        private void Close_Click(object sender, RoutedEventArgs e) 
        { 
            Close();
        }
        /// <summary>
        /// Placement callback that opens the system menu at the window's top-left corner, with the
        /// vertical axis as primary.
        /// </summary>
        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            var place = new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { place };
        }
        /// <summary>
        /// Shows the custom system menu with items enabled for the current window state and the
        /// recent-folder list rebuilt.
        /// </summary>
        private void ShowContextMenu()
        {
            if(SystemMenu == null) { return; }
            SystemMenu.PlacementTarget = this;
            SystemMenu.Placement = PlacementMode.Custom;
            SystemMenu.CustomPopupPlacementCallback = placePopup;
            // Item 0 is enabled only when maximized, and items 1, 2 and 4 only when not maximized;
            // the indexes must match the menu's layout in the resources.
            bool isMax = WindowState.Maximized == this.WindowState;
            var m = SystemMenu.Items[0] as MenuItem;
            m.IsEnabled = isMax;
            m = SystemMenu.Items[1] as MenuItem;
            m.IsEnabled = !isMax;
            m = SystemMenu.Items[2] as MenuItem;
            m.IsEnabled = !isMax;
            m = SystemMenu.Items[4] as MenuItem;
            m.IsEnabled = !isMax;
            m = SystemMenu.Items[6] as MenuItem;
            m.IsEnabled = true;
            m = SystemMenu.Items[7] as MenuItem;
            // The recent-folder submenu is disabled when the list is empty and refilled from
            // settings on each opening.
            m.IsEnabled = 0 < Settings.Default.MruFolder.Count;
            m.Items.Clear();
            Settings.Default.MruFolder.Update(m.Items);
            SystemMenu.IsOpen = true;
        }
        //
        //  Keydown event
        //
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if(Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
            {
                ShowContextMenu();
                e.Handled = true;
            }
            else if(isSearching)
            {
                base.OnKeyDown(e);
            }
            else if(Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.E)
            {
                App.CloseWall();
                e.Handled = true;
            }
            else if(Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.S)
            {
                // Ctrl+S starts the program's own executable again with the /p65552 argument.
                Process p = new Process();
                var asm = Assembly.GetEntryAssembly();
                p.StartInfo.FileName = asm.Location;
                p.StartInfo.Arguments = "/p65552";
                p.Start();
                e.Handled = true;
            }
            else
            {
                // Single-letter keys run the same handlers as the buttons and menu items, passing
                // null event args, which those handlers do not read.
                switch(e.Key)
                {
                    case Key.F6:
                        // F6 switches between dark and light only when the theme does not follow
                        // the system.
                        if(!App.AutoMode)
                        {
                            _isDark = !_isDark;
                            _Theme.Setup(this, _isDark);
                        }
                        e.Handled = true;
                        break;
                    case Key.F7:
                        listView.SelectAll();
                        e.Handled = true;
                        break;
                    case Key.F8:
                        listView.SelectedIndex = -1;
                        e.Handled = true;
                        break;
                    case Key.C:
                        ClipCopy_Click(this, null);
                        e.Handled = true;
                        break;
                    case Key.O:
                        OpenFile_Click(this, null);
                        e.Handled = true;
                        break;
                    case Key.F:
                        FileCopy_Click(this, null);
                        e.Handled = true;
                        break;
                    case Key.W:
                        WallBtn_Click(this, null);
                        e.Handled = true;
                        break;
                    case Key.S:
                        SaverSet_Click(this, null);
                        e.Handled = true;
                        break;
                    case Key.V:
                        Version_Click(this, null);
                        e.Handled = true;
                        break;
                    default:
                        base.OnKeyDown(e);
                        break;
                }
            }
        }
        /// <summary>
        /// Hands each message with ShowContextMenu to Win32API.SystemMenu, which may set handled;
        /// in auto mode, messages that CheckTheme reports as theme changes are marked handled. It
        /// always returns zero.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            Win32API.SystemMenu(ShowContextMenu, msg, wParam, ref handled);
            if(App.AutoMode && _Theme.CheckTheme(this, msg, lParam, true))
            {
                handled = true;
            }
            return IntPtr.Zero;
        }
        //
        //  Search Folder
        //
        async Task LoadFolder(string folder)
        {
            isSearching = true;
            var option = SearchOption.TopDirectoryOnly;
            // Holding Shift when the scan starts offers to include subfolders; the Spotlight
            // folder is always searched at top level only.
            if(ModifierKeys.Shift == Keyboard.Modifiers)
            {
                var msg = Properties.Resources.M_AllFolder;
                if(MessageBoxResult.Yes == MsgBox.Show(this, msg, Properties.Resources.T_APPNAME,
                        MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    option = SearchOption.AllDirectories;
                }
            }
            ImageInfo.Spotlight = MruFolder.isSpotlight(folder);
            if(ImageInfo.Spotlight)
            {
                folder = SpotPath;
                option = SearchOption.TopDirectoryOnly;
            }
            // A missing folder shows a 2000 ms error tip and returns before any list is cleared,
            // so the old results stay.
            if(!Directory.Exists(folder))
            {
                MsgBox.PopupTip(this, $"{Properties.Resources.E_NotFound}\n{folder}",
                    Colors.Beige, Colors.Red, PlacementMode.Center, 2000);
                isSearching = false;
                return;
            }
            this.Title = Properties.Resources.T_APPNAME;
            Loading.IsRunning = true;
            Loading.IsIndeterminate = true;
            Loading.LoadingText = string.Empty;
            var dispatcher = System.Windows.Application.Current.Dispatcher;

            // The countdown starts at 1 so the worker's first Wait blocks until the Signal after
            // the task is started; the stop handler resets it to pause the worker while the
            // question is shown.
            var clt = new CancellationTokenSource();
            var con = new CountdownEvent(1);
            btnClose.Click -= CloseBtn_Click;
            btnClose.Content = Properties.Resources.B_STOP;
            // Stop handler: resetting the countdown makes the worker block at its next Wait, the
            // question runs on the dispatcher, and Signal lets the worker go on; a Yes answer
            // cancels, so the worker returns false at its next check.
            RoutedEventHandler handler = async (s, e) =>
                        {
                            Loading.IsRunning = false;
                            con.Reset();
                            await Task.Delay(10);
                            dispatcher.Invoke(() =>
                            {
                                var result = MsgBox.Show(this, Properties.Resources.M_SearchStop, Properties.Resources.T_APPNAME,
                                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if(MessageBoxResult.Yes == result)
                                    clt.Cancel();
                            });
                            con.Signal();
                            Loading.IsRunning = true;
                        };
            btnClose.Click += handler;
            // Selection handlers are detached while the lists are cleared so clearing does not
            // trigger filtering or button updates.
            cmbSize.SelectionChanged -= cmbSize_SelectionChanged;
            listView.SelectionChanged -= listView_SelectionChanged;
            ThumbList.Clear();
            cmbSize.Items.Clear();
            _vList.Clear();
            BeforeSize = string.Empty;
            cmbSize.IsEnabled = false;
            btnCopy.IsEnabled = false;
            btnWall.IsEnabled = false;
            var c = new string[0];
            var v = new ImageInfo[0];
            var taskFile = Task.Run(async () => 
            {
                try
                {
                    var di = new DirectoryInfo(folder);
                    var fs = di.EnumerateFiles("*", option);
                    // File Search
                    double count = 0;
                    foreach(var file in fs)
                    {
                        // ImageInfo is built on the dispatcher thread; files whose Original comes
                        // back empty are not kept.
                        dispatcher.Invoke(() =>
                        {
                            var info = new ImageInfo(file.FullName);
                            if(!string.IsNullOrEmpty(info.Original))
                                _vList.Add(info);
                        });
                        await Task.Delay(10);
                        count++;
                        // Progress is files done over the file count, e.g. 5 of 20 gives 25%;
                        // Count re-enumerates the folder each pass.
                        double per = count / fs.Count() * 100;
                        dispatcher.Invoke(() => Loading.LoadingText = $"{per:F0}%");
                        con.Wait();
                        if(clt.IsCancellationRequested)
                            return false;
                    }
                    // An empty result returns false, so the size list stays empty and nothing is
                    // displayed.
                    if(_vList.Count == 0) { return false; }
                    // All Size
                    v = (from x in _vList
                         orderby x.Width descending, x.Height descending
                         select x).ToArray();
                    c = (from x in v
                         group x by $"{x.Width}x{x.Height}" into f
                         select f.Key).ToArray();
                    return true;
                }
                catch(Exception e)
                {
                    dispatcher.Invoke(() =>
                    {
                        MsgBox.PopupTip(this, e.Message,
                            Colors.Beige, Colors.Red, PlacementMode.Center, 2000);
                    });
                    return false;
                }
            });
            con.Signal();
            if(await taskFile)
            {
                foreach(var txt in c)
                {
                    cmbSize.Items.Add(txt);
                }
                // The all-images entry goes at index 0 ahead of the size entries.
                cmbSize.Items.Insert(0, Properties.Resources.T_ALLIMAGE);
            }
            // The handler is reattached before SelectedIndex is set, so selecting index 0 runs
            // cmbSize_SelectionChanged and fills ThumbList before the title counts it.
            cmbSize.SelectionChanged += cmbSize_SelectionChanged;
            if(0 < cmbSize.Items.Count)
                cmbSize.SelectedIndex = 0;
            cmbSize.IsEnabled = true;
            listView.SelectionChanged += listView_SelectionChanged;
            // Terminated
            Loading.IsRunning = false;
            this.Title = $"{Properties.Resources.T_APPNAME} ( {ThumbList.Count:#,0} )";
            // The folder and recent list are updated even after a cancel or failure; Spotlight is
            // stored as its label rather than its path.
            SearchFolder = ImageInfo.Spotlight ? Properties.Resources.M_Spotlight : folder; 
            Settings.Default.MruFolder.Update(SearchFolder);
            listView.ToolTip = SearchFolder;
            // After the scan the countdown is reset and the close button gets its normal caption
            // and handler back.
            con.Reset();
            btnClose.Click -= handler;
            btnClose.Content = Properties.Resources.B_CLOSE;
            btnClose.Click += CloseBtn_Click;
            isSearching = false;
        }
        //
        //  Display
        //
        private void Display(ImageInfo[] v)
        {
            ThumbList.Clear();
            btnCopy.IsEnabled = false;
            btnWall.IsEnabled = false;
            foreach(var info in v)
            {
                ThumbList.Add(info);
            }
            this.Title = $"{Properties.Resources.T_APPNAME} ( {ThumbList.Count:#,0} )";
            this.listView.Focus();
        }
        /// <summary>
        /// Filters _vList by the chosen size text, e.g. "1920x1080" splits at index 4 into width
        /// 1920 and height 1080; text without an "x" shows every image in size order.
        /// </summary>
        private void cmbSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(!(cmbSize.SelectedItem is string size)) { return; }
            // BeforeSize is cleared in LoadFolder, so the first selection after a scan always
            // displays.
            if(BeforeSize == size) { return; }
            BeforeSize = size;
            var n = size.IndexOf("x");
            if(n < 0)
            {
                var v = (from x in _vList
                         orderby x.Width descending, x.Height descending
                         select x).ToArray();
                Display(v);
                return;
            }
            int w = int.Parse(size.Substring(0, n));
            int h = int.Parse(size.Substring(n + 1));
            var sz = (from x in _vList
                      where (w == x.Width && h == x.Height)
                      select x).ToArray();
            Display(sz);
        }
        /// <summary>
        /// Suppresses the popup when nothing is selected; clip and saver need exactly one selected
        /// item, copy and open at least one.
        /// </summary>
        private void listView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if(listView.SelectedItems.Count == 0)
            {
                e.Handled = true;
                return;
            }
            var n = listView.SelectedItems.Count;
            foreach(var c in listView.ContextMenu.Items)
            {
                if(c is MenuItem m)
                {
                    switch(m.Name)
                    {
                        case "clip":
                        case "saver":
                            m.IsEnabled = 1 == n;
                            break;
                        case "copy":
                        case "open":
                            m.IsEnabled = 0 < n;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Copy needs at least one selected item, wallpaper exactly one; the selection count text
        /// is stored in settings and is empty when none is selected.
        /// </summary>
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnCopy.IsEnabled = listView.SelectedItems.Count != 0;
            btnWall.IsEnabled = 1 == listView.SelectedItems.Count;
            Settings.Default.SelCount = 0 < listView.SelectedItems.Count ? $"Select: {listView.SelectedItems.Count}" : string.Empty;
        }
        /// <summary>
        /// Clicking the count label scrolls the first selected item into view.
        /// </summary>
        private void lblCount_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(listView.SelectedItems.Count == 0) { return; }
            listView.ScrollIntoView(listView.SelectedItem);
        }

        /// <summary>
        /// Copies the single selected image to the clipboard from a new ImageInfo built on its
        /// original file; errors are ignored.
        /// </summary>
        private void ClipCopy_Click(object sender, RoutedEventArgs e)
        {
            if(1 != listView.SelectedItems.Count) { return; }
            try
            {
                var f = listView.SelectedItem as ImageInfo;
                var info = new ImageInfo(f.Original);
                Clipboard.SetImage((System.Windows.Media.Imaging.BitmapSource)info.Screen);
            }
            catch(Exception) { }
        }
        /// <summary>
        /// Copies selected images into BeforeFolder under the names Spotlight001 to Spotlight999,
        /// keeping each file's extension or using .jpg.
        /// </summary>
        private void FileCopy_Click(object sender, RoutedEventArgs e)
        {
            if(listView.SelectedItems.Count == 0) { return; }

            bool ctrl = ModifierKeys.Control == Keyboard.Modifiers;
            // Shift, or a destination that no longer exists, asks for the folder first; cancelling
            // copies nothing.
            if(!Directory.Exists(BeforeFolder) || ModifierKeys.Shift == Keyboard.Modifiers)
            {
                var dlg = new FolderOpenDialog();
                dlg.Title = Properties.Resources.M_FOLDER;
                if(Directory.Exists(BeforeFolder))
                    dlg.SelectedPath = BeforeFolder;
                else
                    dlg.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                if(dlg.ShowDialog(this) != FolderResult.OK) { return; }
                BeforeFolder = dlg.SelectedPath;
            }

            var folder = BeforeFolder;
            var path = string.Empty;
            var file = string.Empty;
            var icon = MessageBoxImage.Information;
            var msg = string.Format(Properties.Resources.M_COPY, folder);
            try
            {
                var di = new DirectoryInfo(folder);
                // "Spotlight" is nine characters, so characters 9 to 11 hold the number. The next
                // number follows the highest existing one; with Ctrl held and gaps present, it
                // starts at 1 to fill them. E.g. 001, 002 and 005 give 006, or 003 with Ctrl.
                var fs = di.EnumerateFiles("Spotlight???.*");
                int ptr = fs.Count();
                int num = 0;
                if(0 < ptr)
                {
                    if(int.TryParse(fs.OrderBy(x => x.Name).Last().Name.Substring(9, 3), out num))
                        ptr = ctrl && num != ptr ? 1 : num + 1;
                }
                var files = fs.ToList();
                foreach(ImageInfo p in listView.SelectedItems)
                {
                    var ext = Path.GetExtension(p.Original);
                    if(string.IsNullOrEmpty(ext)) { ext = ".jpg"; }
                    while(true)
                    {
                        // 連番
                        if(ptr < num) // 空き番号
                        {
                            int idx = files.FindIndex(q =>
                            {
                                var f = Path.GetFileName(q.Name);
                                return 0 == string.Compare(f.Substring(9), $"{ptr:000}{ext}", true);
                            });
                            if(0 <= idx) { ptr++; continue; }   // 重複あり
                        }
                        else // 次の番号
                        {
                            // When msg holds no line break it is replaced by the limit notice;
                            // otherwise the notice is added after the copied names. The jump skips
                            // the remaining items but still reports the names copied so far.
                            if(MAX_SAVENUMBER < ptr)
                            {
                                if(msg.IndexOf('\n') < 0)
                                    msg = Properties.Resources.E_COPYMAX;
                                else
                                    msg += "\n\n" + Properties.Resources.E_COPYMAX;
                                icon = MessageBoxImage.Exclamation;
                                goto end;
                            }
                        }
                        file = string.Format("Spotlight{0:000}{1}", ptr, ext);
                        path = Path.Combine(folder, file);
                        ptr++;
                        // The File.Exists check also skips names taken with another extension or
                        // created since the listing.
                        if(!File.Exists(path)) { break; }
                    }
                    File.Copy(p.Original, path, true);
                    msg += "\n" + file;
                }
            }
            catch(Exception ex)
            {
                msg = string.Format(Properties.Resources.E_COPY, folder);
                msg += $"\n{file}\n{ex.Message}";
                icon = MessageBoxImage.Exclamation;
            }
        // One message reports every copied name, the limit notice or the error with the file that
        // failed.
        end:
            MsgBox.Show(this, msg, "Copy", MessageBoxButton.OK, icon);

            this.listView.Focus();
        }
        /// <summary>
        /// Copies each selected image to the temp folder as SpotlightTemp plus the time, a
        /// three-digit index and the extension, then starts the copy with Process.Start.
        /// </summary>
        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            if(listView.SelectedItems.Count == 0) { return; }
            try
            {
                var folder = Path.GetTempPath();
                var main = string.Format("{0}{1:HHmmss}", TempName, DateTime.Now);
                int cnt = 0;
                foreach(ImageInfo info in listView.SelectedItems)
                {
                    var ext = Path.GetExtension(info.Original);
                    if(string.IsNullOrEmpty(ext)) { ext = ".jpg"; }
                    var orgfile = string.Format("{0}{1:d3}{2}", main, cnt++, ext);
                    var path = Path.Combine(folder, orgfile);
                    File.Copy(info.Original, path, true);
                    Process.Start(path);
                }
            }
            catch(Exception ex)
            {
                MsgBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Hit-tests the click point so a double click opens files only when it lands on a list
        /// item, not on empty space.
        /// </summary>
        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var pt = e.GetPosition(null);
            var hitTestResult = VisualTreeHelper.HitTest(this, pt);
            if(Libs.FindAncestor<ListViewItem>(hitTestResult?.VisualHit as FrameworkElement) == null) { return; }
            OpenFile_Click(this, new RoutedEventArgs());
        }
        /// <summary>
        /// Prepares a file drop of the selected images and passes it with the item containers to
        /// DManager, which the mouse move and button up handlers also feed.
        /// </summary>
        private async void listView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var pt = e.GetPosition(null);
            var hitTestResult = VisualTreeHelper.HitTest(this, pt);
            if(Libs.FindAncestor<ListViewItem>(hitTestResult?.VisualHit as FrameworkElement) == null) { return; }

            // With fewer than two items selected, a short wait comes before SelectedItems is read.
            if(listView.SelectedItems.Count < 2)
                await Task.Delay(10);
            if(listView.SelectedItem == null) { return; }
            try
            {
                int ptr = 0;
                var strs = new string[listView.SelectedItems.Count];
                var thumbs = new ListViewItem[listView.SelectedItems.Count];
                var org = string.Format("{0}{1:yyMMdd}", TempName, DateTime.Now);
                foreach(var item in listView.SelectedItems)
                {
                    var src = item as ImageInfo;
                    string va = src.Original;
                    // Files without an extension are copied to temp as .jpg under a date-based
                    // name; a copy from the same day and index is overwritten.
                    if(string.IsNullOrEmpty(Path.GetExtension(va)))
                    {
                        va = Path.Combine(Path.GetTempPath(), string.Format("{0}{1:d3}.jpg", org, ptr));
                        File.Copy(src.Original, va, true);
                    }
                    strs[ptr] = va;
                    thumbs[ptr] = listView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
                    ptr++;
                }
                var data = new DataObject(DataFormats.FileDrop, strs);
                DManager.MouseLeftButtonDown(root, thumbs, e.GetPosition(this), data);
            }
            catch(Exception) { }
        }
        private void listView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DManager.MouseLeftButtonUp(sender, e);
        }
        private void listView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            DManager.MouseMove(sender, e);
        }
        /// <summary>
        /// Ctrl restores the wallpaper recorded before; if that file is gone, an empty path is
        /// passed.
        /// </summary>
        private void WallBtn_Click(object sender, RoutedEventArgs e)
        {
            // 元に戻す
            if(ModifierKeys.Control == Keyboard.Modifiers)
            {
                PreviewSaver.SetWallpaper(File.Exists(WallpaperFile) ? WallpaperFile : "");
                return;
            }
            if(1 != listView.SelectedItems.Count) { return; }
            //  壁紙ファイル名を保存
            WallpaperFile = PreviewSaver.GetWallpaper();
            var info = listView.SelectedItems[0] as ImageInfo;
            var folder = string.Empty;
            var path = string.Empty;
            var msg = string.Empty;
            try
            {
                var ext = Path.GetExtension(info.Original);
                if(string.IsNullOrEmpty(ext)) { ext = ".jpg"; }
                folder = Path.GetTempPath();
                // The image is copied to a time-stamped temp file, and that copy becomes the
                // wallpaper.
                path = Path.Combine(folder, string.Format("{0}{1:HHmmss}{2}", TempName, DateTime.Now, ext));
                File.Copy(info.Original, path, true);
                PreviewSaver.SetWallpaper(path);
                MsgBox.Show(this, Properties.Resources.M_WALLPAPER, "Wallpaper", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch(Exception ex)
            {
                msg = string.Format(Properties.Resources.E_COPY, folder);
                msg += $"\n{TempName}\n{ex.Message}";
                MsgBox.Show(this, msg, "Wallpaper", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            this.listView.Focus();
        }
        /// <summary>
        /// Opens the settings dialog with the single selected image's file; Config_Click opens it
        /// with an empty file.
        /// </summary>
        private void SaverSet_Click(object sender, RoutedEventArgs e)
        {
            if(1 != listView.SelectedItems.Count) { return; }
            var info = listView.SelectedItems[0] as ImageInfo;
            ShowConfiguration(info.Original);

        }
        void ShowConfiguration(string file = "")
        {
            var dlg = new SettingDlg(file) { Owner = this };
            dlg.ShowDialog();
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
