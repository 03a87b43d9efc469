/*
 * Settings dialog that previews the clock and date appearance before anything is stored. Fonts,
 * colors, language, year display and background image are edited in private working fields and
 * shown on lblDate, lblTime and the Screen panel. OkBtn_Click writes those fields into
 * Properties.Settings.Default, and the Closing handler persists them only when DialogResult is
 * true. Background images are kept per monitor: each entry in Settings.Screen is the monitor name
 * followed directly by a file path. SetBackground resolves and renders such an entry, WndProc
 * reloads it when the window lands on another monitor, and _delScreen marks the current monitor's
 * entries for removal on OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ControlLibrary;

namespace SpotlightView
{
    /// <summary>
    /// SettingDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingDlg : Window
    {
        /// <summary>
        /// Exposed for XAML binding through DataContext = this; the font lookups below search this
        /// list by Source.
        /// </summary>
        public IEnumerable<FontFamily> FontList { get { return App.FontList; } }

        /// <summary>
        /// Read fresh on every use; WindowInteropHelper gives IntPtr.Zero until the native window
        /// exists, so callers run from SourceInitialized onward.
        /// </summary>
        private IntPtr Handle { get { return new WindowInteropHelper(this).Handle; } }

        private ColorTheme _Theme = new ColorTheme();
        /// <summary>
        /// Looked up on each access; ShowContextMenu returns quietly when the resource is missing.
        /// </summary>
        private ContextMenu SystemMenu { get { return this.Resources["systemMenu"] as ContextMenu; } }

        private DispatcherTimer _drawTimer = new DispatcherTimer();
        /// <summary>
        /// Working copies of the language and year-display settings; nothing is written back until
        /// OK.
        /// </summary>
        private CultureInfo _cultureInfo = Properties.Settings.Default.LangInfo;
        private bool _yearDisp = Properties.Settings.Default.YearDisp;

        /// <summary>
        /// Cleared while ColorUpdate repopulates a color combo, so the resulting SelectionChanged
        /// does not overwrite the working colors.
        /// </summary>
        private bool _selectChange = true;
        /// <summary>
        /// True means OK removes the stored images of the current monitor and saves none.
        /// </summary>
        private bool _delScreen;
        /// <summary>
        /// Path of the image currently previewed; SetBackground updates it only after a successful
        /// load.
        /// </summary>
        private string _screenFile = string.Empty;
        /// <summary>
        /// Monitor name at the last check, compared in WndProc to detect a move to another monitor.
        /// </summary>
        private string _beforeName = string.Empty;

        /// <summary>
        /// A new list copied from App.ColorList, so custom entries added by ColorUpdate do not
        /// change the application list.
        /// </summary>
        private List<ColorData> _vColors = new List<ColorData>(App.ColorList);
        /// <summary>
        /// Language choices as (code, label, flag image); the code is matched against
        /// Settings.LangCode and passed to CultureInfo. Loaded appends an extra entry when the
        /// saved code is not listed.
        /// </summary>
        private List<LangData> _vLangList = new List<LangData>()
        {
            new LangData(1041, "JPN", "pack://application:,,,/Resources/JPN.png")
            , new LangData(1033, "USA", "pack://application:,,,/Resources/USA.png")
            , new LangData(2057, "ENG", "pack://application:,,,/Resources/ENG.png")
            , new LangData(1036, "FRN", "pack://application:,,,/Resources/FRN.png")
            , new LangData(1031, "GER", "pack://application:,,,/Resources/GER.png")
            , new LangData(1040, "ITR", "pack://application:,,,/Resources/ITR.png")
            , new LangData(1034, "SPN", "pack://application:,,,/Resources/SPN.png")
            , new LangData(14337, "UAE", "pack://application:,,,/Resources/UAE.png")
            , new LangData(1058, "UKR", "pack://application:,,,/Resources/UKR.png")
            , new LangData(1042, "KOR", "pack://application:,,,/Resources/KOR.png")
            , new LangData(1028, "TWN", "pack://application:,,,/Resources/TWN.png")
            , new LangData(2052, "CHA", "pack://application:,,,/Resources/CHA.png")
        };

        /// <summary>
        /// Working font names and colors, seeded from the current settings and changed by the combo
        /// handlers.
        /// </summary>
        private string timeFontBack = Properties.Settings.Default.TimeFont.Source;
        private string dateFontBack = Properties.Settings.Default.DateFont.Source;
        private Color timeColorBack = (Properties.Settings.Default.TimeBrush as SolidColorBrush).Color;
        private Color dateColorBack = (Properties.Settings.Default.DateBrush as SolidColorBrush).Color;

        /// <summary>
        /// file optionally names an image to preview; when empty, the stored image for the current
        /// monitor is used.
        /// </summary>
        public SettingDlg(string file = "")
        {
            _screenFile = file;

            InitializeComponent();
            this.Loaded += SettingDlg_Loaded;
            Title = Properties.Resources.T_Setting;

            // Lets the borderless dialog be dragged from anywhere in it.
            this.MouseLeftButtonDown += (s, e) => DragMove();
            // Runs once the native handle exists, which the position restore and monitor query
            // need.
            this.SourceInitialized += (s, e) =>
            {
                Win32API.SetWindowPosition(Properties.Settings.Default.SettingDlg, this);
                Rect rect = Libs.GetScreen(Handle);
                // The preview keeps the monitor's aspect ratio at a width of 368: 1920x1080 gives
                // 207, 1920x1200 gives 230.
                double height = Math.Ceiling((rect.Height / rect.Width) * 368);
                Screen.Height = height;

                // The window grows by however much the preview exceeds 207, so 230 gives a height
                // of 396 + 23 = 419.
                double diff = height - 207;
                Height = 396 + diff;
            };

            Closing += (s, e) =>
            {
                // The position is stored on every close, while the full settings are saved only
                // after OK.
                Properties.Settings.Default.SettingDlg = Win32API.GetWindowPosition(this);
                if (this.DialogResult == true)
                {
                    Properties.Settings.Default.SaveSetting();
                }
            };

            // Every second the date and time text in settings is refreshed, using the working
            // language and year choice so the preview follows unsaved edits.
            _drawTimer.Interval = new TimeSpan(0, 0, 1);
            _drawTimer.Tick += drawTimer_Tick;
            _drawTimer.Start();

            Language = XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            // Required for the FontList binding in XAML.
            DataContext = this;
        }

        void drawTimer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            Properties.Settings.Default.DateText = App.DisplayDate(now, _cultureInfo, _yearDisp);
            // H:mm is a 24-hour clock without a leading zero on the hour, e.g. 9:05 or 21:05.
            Properties.Settings.Default.TimeText = (now.ToString("H:mm"));
        }

        void SettingDlg_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow wnd = this.Owner as MainWindow;
            // Follows the owner's dark mode when owned by MainWindow, otherwise the
            // application-wide value.
            bool dark = wnd != null ? wnd.DarkMode : App.DarkMode;
            _Theme.Setup(this, dark, App.AutoMode);
            HwndSource hwndSource = HwndSource.FromHwnd(Handle);
            // Hooked here because the handle exists only after the window is created; WndProc
            // handles the system menu, monitor changes and theme changes.
            hwndSource.AddHook(WndProc);

            _beforeName = Libs.GetScreenName(Handle);
            timeFont.Text = timeFontBack;
            dateFont.Text = dateFontBack;
            chkYear.IsChecked = _yearDisp;

            // If the saved language is not in the list, it is appended with its three-letter
            // Windows name and a generic icon, then selected.
            var lang = _vLangList.Find((n) => n.LangCode == Properties.Settings.Default.LangCode);
            if (lang == null)
            {
                _vLangList.Add(new LangData(Properties.Settings.Default.LangCode, Properties.Settings.Default.LangInfo.ThreeLetterWindowsLanguageName
                    , "pack://application:,,,/Resources/WORLD.png"));
                cmbLang.SelectedItem = _vLangList.Last();
            }
            else
            {
                cmbLang.SelectedItem = lang;
            }
            cmbLang.ItemsSource = _vLangList;

            // First throws if the name is not in FontList; the names come from Settings.DateFont
            // and TimeFont, which give the system's message font for a name not in the list.
            lblDate.FontFamily = (FontList.First(x => dateFontBack == x.Source));
            lblTime.FontFamily = (FontList.First(x => timeFontBack == x.Source));
            lblDate.Foreground = new SolidColorBrush(dateColorBack);
            lblTime.Foreground = new SolidColorBrush(timeColorBack);

            // A null brush means no image could be loaded, so the preview goes black and OK will
            // clear this monitor's stored entries.
            Brush screen = SetBackground(_screenFile);
            if (screen == null)
            {
                Screen.Background = Brushes.Black;
                _delScreen = true;
            }
            else
            {
                Screen.Background = screen;
            }
        }

        /// <summary>
        /// Builds a brush for the preview, either from file or, when file is empty, from this
        /// monitor's entry in Settings.Screen. Any failure, including a missing file, returns null
        /// and leaves _screenFile unchanged.
        /// </summary>
        private Brush SetBackground(string file = "")
        {
            string name = Libs.GetScreenName(Handle);

            try
            {
                if (string.IsNullOrEmpty(file))
                {
                    // The entry is the monitor name followed by the path, so stripping the name's
                    // length leaves the path.
                    file = Properties.Settings.Default.Screen.Find(s => s.StartsWith(name));
                    if (file != null)
                    {
                        file = file.Substring(name.Length);
                    }
                }

                // File.Exists returns false for null, so a monitor with no entry also ends in the
                // catch and returns null.
                if (!File.Exists(file))
                {
                    throw new ApplicationException("file not found!!");
                }

                using FileStream reader = File.OpenRead(file);
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad copies the pixels during EndInit, so the stream can be closed right
                // after.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = reader;
                image.EndInit();
                reader.Close();

                Rect rect = Libs.GetScreen(Handle);
                // Shrinks the image by the preview-to-monitor ratio: on a 1920-wide monitor with a
                // 368-wide preview, a 1920-wide image becomes 368 wide.
                double scaleX = Screen.ActualWidth / rect.Width;
                double scaleY = Screen.ActualHeight / rect.Height;
                TransformedBitmap bmp = new TransformedBitmap();
                bmp.BeginInit();
                bmp.Source = image;
                bmp.Transform = new ScaleTransform(scaleX, scaleY);
                bmp.EndInit();

                ImageBrush brush = new ImageBrush(bmp);
                // An image narrower than the monitor is either tiled or centred and scaled
                // uniformly, depending on TileDisp.
                if (image.Width < rect.Width)
                {
                    if (Properties.Settings.Default.TileDisp)
                    {
                        // The viewport is relative to the preview, so a 960-wide image on a
                        // 1920-wide monitor gives tiles half the preview wide, two across.
                        scaleX = image.Width / rect.Width;
                        scaleY = image.Height / rect.Height;
                        brush.TileMode = TileMode.Tile;
                        brush.Viewport = new Rect(0, 0, scaleX, scaleY);
                    }
                    else
                    {
                        brush.AlignmentX = AlignmentX.Center;
                        brush.AlignmentY = AlignmentY.Center;
                        brush.Stretch = Stretch.Uniform;
                        _screenFile = file;
                        return brush;
                    }
                }
                // An image at least as wide as the monitor is drawn unstretched from the top-left
                // corner.
                brush.AlignmentX = AlignmentX.Left;
                brush.AlignmentY = AlignmentY.Top;
                brush.Stretch = Stretch.None;
                _screenFile = file;
                return brush;
            }
            catch
            {
                // Any exception while finding, reading or decoding the image ends here.
                return null;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Stops the one-second refresh so it no longer writes to settings after the dialog
            // closes.
            _drawTimer?.Stop();
            base.OnClosing(e);
        }

        #region イベント処理

        private void Move_Click(object sender, RoutedEventArgs e)
        {
            // Starts the system keyboard move, as the Move item in the window menu does.
            Win32API.SendMessage(Handle, Win32API.WM_SYSCOMMAND, (IntPtr)Win32API.SC_MOVE, IntPtr.Zero);
        }

        private void Version_Click(object sender, RoutedEventArgs e)
        {
            App.AboutDlg(Handle, _Theme.DarkMode);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region メニュー表示

        /// <summary>
        /// Places the custom menu at offset (0,0) of its target, the window's top-left corner.
        /// </summary>
        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            CustomPopupPlacement placement = new CustomPopupPlacement(new Point(0, 0),
              PopupPrimaryAxis.Vertical);
            return (new CustomPopupPlacement[] { placement });
        }

        //==========================
        // コンテキストメニューを表示
        //==========================
        private void ShowContextMenu()
        {
            if (SystemMenu == null) return;

            SystemMenu.PlacementTarget = this;
            SystemMenu.Placement = PlacementMode.Custom;
            SystemMenu.CustomPopupPlacementCallback = placePopup;
            SystemMenu.IsOpen = true;
        }
        #endregion

        #region OnKeyDown
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With Alt held the key arrives as a system key, so Space must be read from SystemKey.
            if ((Keyboard.Modifiers == ModifierKeys.Alt) && (e.SystemKey == Key.Space))
            {
                ShowContextMenu();
                e.Handled = true;
            }
            else if (Key.T == e.Key)
            {
                // TileDisp is changed in the settings object directly, not through a working copy,
                // then the current image is rendered again in the new mode.
                Properties.Settings.Default.TileDisp = !Properties.Settings.Default.TileDisp;
                Brush screen = SetBackground(_screenFile);
                Screen.Background = (screen == null ? Brushes.Black : screen);
                e.Handled = true;
            }
            else if(Key.Escape == e.Key)
            {
                this.Close();
                e.Handled = true;
            }
            else if (Key.Insert == e.Key)
            {
                ScreenImage();
                e.Handled = true;
            }
            else if (Key.Delete == e.Key)
            {
                // Deletion only asks when an image is shown; confirming just marks it, and the
                // stored files are removed on OK.
                if (!_delScreen)
                {
                    if (MessageBoxResult.Yes == MsgBox.Show(this, Properties.Resources.M_Delete, Title, MessageBoxButton.YesNo, MessageBoxImage.Question))
                    {
                        _delScreen = true;
                        Screen.Background = Brushes.Black;
                    }
                }
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
        #endregion

        /// <summary>
        /// Lets the user pick a JPEG, PNG or BMP; a file that loads replaces the preview and
        /// cancels any pending deletion.
        /// </summary>
        private void ScreenImage()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "JPEG Files(*.jpg;*.jpeg)|*.jpg;*.jpeg|PNG Files(*.png)|*.png|BMP Files(*.bmp)|*.bmp",
                Title = Properties.Resources.M_Select
            };
            if (!Directory.Exists(Properties.Settings.Default.BeforeFolder))
            {
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }
            // ShowDialog returns a nullable bool, and only true continues.
            if (false != dlg.ShowDialog())
            {
                var bg = SetBackground(dlg.FileName);
                if (bg == null)
                {
                    MsgBox.Show(this, Properties.Resources.E_Image, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                _delScreen = false;
                Screen.Background = bg;
            }
        }

        /// <summary>
        /// Case-insensitive exact match of name plus path, used on OK to tell whether the previewed
        /// image is already the stored one.
        /// </summary>
        private bool SearchScreen(string name, string file)
        {
            return Properties.Settings.Default.Screen.Exists((n) => n.Equals(name + file, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Deletes every file referenced by this monitor's entries, then removes the entries; a
        /// file that cannot be deleted is skipped.
        /// </summary>
        private void DeleteScreen(string name)
        {
            var list = Properties.Settings.Default.Screen.FindAll((n) => n.StartsWith(name));
            if (list == null)
            {
                return;
            }
            try
            {
                foreach (var file in list)
                {
                    try { File.Delete(file.Substring(name.Length)); }
                    catch { }
                }
                Properties.Settings.Default.Screen.RemoveAll((n) => n.StartsWith(name));
            }
            catch { }
        }

        /// <summary>
        /// Hook for native messages; it returns zero each time and sets handled only for
        /// system-menu and theme messages.
        /// </summary>
        private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            Win32API.SystemMenu(this.ShowContextMenu, msg, wParam, ref handled);

            // WM_EXITSIZEMOVE
            if (0x0232 == msg)
            {
                string name = Libs.GetScreenName(Handle);
                if (_beforeName != name)
                {
                    _beforeName = name;
                    // An empty path forces a lookup for the new monitor instead of reusing the
                    // previous monitor's image.
                    Brush screen = SetBackground("");
                    Screen.Background = (screen == null ? Brushes.Black : screen);
                    // As on load: with no stored image for this monitor, OK clears its entries
                    // and copies nothing from the previous monitor.
                    _delScreen = (screen == null);
                    if (_delScreen) _screenFile = string.Empty;
                }
            }

            // Theme changes are handled only in automatic mode.
            if (App.AutoMode && _Theme.CheckTheme(this, msg, lParam, true))
            {
                handled = true;
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Shared handler for both font combos: stores the chosen name in the working field and
        /// applies the matching FontList entry to the preview.
        /// </summary>
        private void fontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            if (cmb == null) return;

            FontFamily ff = cmb.SelectedItem as FontFamily;
            if (ff == null) return;

            if ("dateFont" == cmb.Name)
            {
                dateFontBack = ff.Source;
                lblDate.FontFamily = (FontList.First(x => dateFontBack == x.Source));
            }
            if ("timeFont" == cmb.Name)
            {
                timeFontBack = ff.Source;
                lblTime.FontFamily = (FontList.First(x => timeFontBack == x.Source));
            }
        }

        /// <summary>
        /// Selects the entry matching color and adds an unnamed entry when the color is not in the
        /// list. _selectChange stays false throughout, so the working colors are not touched.
        /// </summary>
        private void ColorUpdate(ComboBox cmb, Color color, List<ColorData> vList)
        {
            _selectChange = false;
            cmb.ItemsSource = vList;
            cmb.SelectedItem = vList.Find(s => s.Code == color);
            if (cmb.SelectedItem == null)
            {
                vList.Add(new ColorData(color, ""));
                // List<T> raises no change notifications, so the source is reset to make the combo
                // show the new entry.
                cmb.ItemsSource = null;
                cmb.ItemsSource = vList;
                // FindLast picks the entry just appended at the end.
                cmb.SelectedItem = vList.FindLast(s => s.Code == color);
            }
            _selectChange = true;
        }

        /// <summary>
        /// Both combos share _vColors, so a custom color added for one also appears in the other.
        /// </summary>
        private void ColorBox_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            if (cmb == null) return;

            if ("dateColor" == cmb.Name)
            {
                ColorUpdate(cmb, dateColorBack, _vColors);
            }
            if ("timeColor" == cmb.Name)
            {
                ColorUpdate(cmb, timeColorBack, _vColors);
            }
        }

        private void ColorBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores the selection changes caused by ColorUpdate.
            if (!_selectChange) return;

            ComboBox cmb = sender as ComboBox;
            if (cmb == null) return;

            ColorData c = cmb.SelectedItem as ColorData;
            if (c == null) return;

            if ("dateColor" == cmb.Name)
            {
                dateColorBack = c.Code;
                lblDate.Foreground = new SolidColorBrush(dateColorBack);
            }
            if ("timeColor" == cmb.Name)
            {
                timeColorBack = c.Code;
                lblTime.Foreground = new SolidColorBrush(timeColorBack);
            }
        }

        private void cmbLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LangData lang = cmbLang.SelectedItem as LangData;
            if (lang == null) return;
            // The language code is used as a Windows LCID; the date preview is redrawn at once
            // rather than waiting for the next tick.
            _cultureInfo = new CultureInfo(lang.LangCode);
            lblDate.Content = App.DisplayDate(DateTime.Now, _cultureInfo, _yearDisp);
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chk = sender as CheckBox;
            if (chk == null) return;

            // IsChecked is nullable, and only true turns the year on.
            _yearDisp = chk.IsChecked == true;
            lblDate.Content = App.DisplayDate(DateTime.Now, _cultureInfo, _yearDisp);
        }

        /// <summary>
        /// Copies the working values into settings; each font and color call passes either the date
        /// or the time value, with null or Transparent in the other slot.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.setFontName(dateFontBack, null);
            Properties.Settings.Default.setFontName(null, timeFontBack);
            Properties.Settings.Default.setFontColor(dateColorBack, Colors.Transparent);
            Properties.Settings.Default.setFontColor(Colors.Transparent, timeColorBack);
            Properties.Settings.Default.LangCode = _cultureInfo.LCID;
            Properties.Settings.Default.YearDisp = _yearDisp;
            // Built from Settings.LangInfo and YearDisp after LangCode and YearDisp have been
            // written.
            Properties.Settings.Default.DateText = App.DisplayDate(DateTime.Now, Properties.Settings.Default.LangInfo, Properties.Settings.Default.YearDisp);

            string name = Libs.GetScreenName(Handle);
            // Clearing _screenFile makes the File.Exists check below false, so nothing is copied
            // after a deletion.
            if (_delScreen)
            {
                DeleteScreen(name);
                _screenFile = string.Empty;
            }
            // Copies the image only when it is not already this monitor's entry. Old files and
            // entries go first, and the copy is named by the time, e.g. 14:03:27 with .png gives
            // Screen140327.png in App.WorkPath. Failures are ignored.
            if (File.Exists(_screenFile) && !SearchScreen(name, _screenFile))
            {
                try
                {
                    DeleteScreen(name);
                    string ext = Path.GetExtension(_screenFile);
                    string file = Path.Combine(App.WorkPath, string.Format("Screen{0:HHmmss}{1}", DateTime.Now, ext));
                    File.Copy(_screenFile, file, true);
                    Properties.Settings.Default.Screen.Add(name + file);
                }
                catch
                {
                }
            }
            App.UpdateScreen(name);

            // Closes the dialog, and the Closing handler then saves the settings because the
            // result is true.
            DialogResult = true;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving; the window position is still written to the settings object.
            DialogResult = false;
        }
    }
}
