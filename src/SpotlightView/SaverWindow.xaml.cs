/*
 * Shows a screen-saver window whose background is the picture set for the monitor the window is
 * on, scaled for that monitor's DPI, and either tiled or centred when it is narrower than the
 * screen. Once a second a timer writes the date and time text into Settings, and the font sizes
 * there scale with screen width. The Loaded handler records the primary-screen DPI in SystemDpi
 * before UpdateScreen. Key presses end the application unless the window is showing a preview that
 * is not wallpaper.
 */
using ControlLibrary;
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;
using SpotlightView.Properties;

namespace SpotlightView {
    public partial class SaverWindow : Window {
        /// <summary>
        /// Stays 1 until the grid has loaded.
        /// </summary>
        public double SystemDpi { get; private set; } = 1d;
        private DispatcherTimer _drawTimer = new DispatcherTimer();
        public SaverWindow() {
            InitializeComponent();
            // The timer starts in the constructor, so it can tick before Loaded has run.
            _drawTimer.Interval = new TimeSpan(0, 0, 1);
            _drawTimer.Tick += drawTimer_Tick;
            _drawTimer.Start();
        }
        private System.IntPtr Handle {
            get {
                // Zero until the window's native handle has been created.
                return new WindowInteropHelper(this).Handle;
            }
        }
        public string ScreenName { get; private set; }

        private void OnMainGridLoaded(object sender, RoutedEventArgs e) {
            var scale = Libs.GetPrimaryScreenScale();
            SystemDpi = scale.DpiScaleX;
            ScreenName = Libs.GetScreenName(Handle);
            UpdateScreen();
        }
        private void drawTimer_Tick(object sender, EventArgs e) {
            lblTime.Visibility = Visibility.Hidden;
            var now = DateTime.Now;
            Settings.Default.DateText = App.DisplayDate(now, Settings.Default.LangInfo, Settings.Default.YearDisp);
            // Uses a 24-hour clock without a leading zero, for example 9:05.
            Settings.Default.TimeText = now.ToString("H:mm");
            lblTime.Visibility = Visibility.Visible;
        }
        public void UpdateScreen() {
            // In preview mode the sizes and the picture follow the parent window's monitor.
            var h = App.isPreview ? App.PreviewWnd.ParentWindow : Handle;
            var brush = GetBackground(h);
            if(brush == null) {
                myGrid.Background = Brushes.Black;
            }
            else {
                myGrid.Background = brush;
            }
            var rect = Libs.GetScreen(h);
            var width = (App.isPreview) ? Width : rect.Width;
            // Sizes are proportional to a 1920-wide screen and truncated. A 3840 width gives 60
            // for the date and 240 for the time; a 1280 width gives 20 and 80.
            Settings.Default.DateSize = (int)(width / 1920 * 30);
            Settings.Default.TimeSize = (int)(width / 1920 * 120);
        }
        private ImageBrush GetBackground(System.IntPtr hwnd) {
            var screen = Libs.GetScreenName(hwnd);
            // Each entry is the screen name followed by a file path. If no entry matches, file
            // stays null, File.Exists fails and the caller paints the grid black.
            var file = Settings.Default.Screen.Find(s => s.StartsWith(screen));
            if (file != null) {
                file = file.Substring(screen.Length);
            }
            try {
                if (!File.Exists(file)) {
                    throw new ApplicationException("file not found!!");
                }
                using var stm = File.OpenRead(file);
                var bmp = new BitmapImage();

                bmp.BeginInit();
                // OnLoad reads the whole picture during EndInit, so the stream can be closed
                // straight afterwards.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.StreamSource = stm;
                bmp.EndInit();
                stm.Close();

                var scale = Libs.GetDpi(hwnd);

                var rect = Libs.GetScreen(hwnd);
                var orgW = this.Width / rect.Width;
                var orgH = this.Height / rect.Height;
                // The preview uses the ratio of the preview window to the monitor; full screen
                // uses 1. Either value is then divided by the DPI scale, so full screen at 1.5
                // gives about 0.667.
                if (App.isPreview) {
                    orgW = App.PreviewWnd.Width / rect.Width;
                    orgH = App.PreviewWnd.Height / rect.Height;
                }
                else {
                    orgW = 1d;
                    orgH = 1d;
                }
                orgW /= scale.DpiScaleX;
                orgH /= scale.DpiScaleY;
                var transform = new TransformedBitmap();
                transform.BeginInit();
                transform.Source = bmp;
                transform.Transform = new ScaleTransform(orgW, orgH);
                transform.EndInit();
                ImageBrush brush = new ImageBrush(transform);
                brush.Viewbox = new Rect(0, 0, orgW, orgH);
                if (bmp.Width < rect.Width) {
                    if (Settings.Default.TileDisp) {
                        //instead of extending, tile the background if it is smaller                        
                        orgW = (bmp.Width / rect.Width);
                        orgH = (bmp.Height / rect.Height);
                        brush.TileMode = TileMode.Tile;
                        brush.Viewport = new Rect(0, 0, orgW, orgH);
                    }
                    else {
                        // The whole picture is fitted uniformly and centred, keeping its aspect
                        // ratio.
                        brush.Viewbox = new Rect(0, 0, 1, 1);
                        brush.AlignmentX = AlignmentX.Center;
                        brush.AlignmentY = AlignmentY.Center;
                        brush.Stretch = Stretch.Uniform;
                        return brush;
                    }
                }
                // A picture at least as wide as the screen is drawn at the top-left, unstretched.
                brush.AlignmentX = AlignmentX.Left;
                brush.AlignmentY = AlignmentY.Top;
                brush.Stretch = Stretch.None;
                return brush;
            }
            catch { }
            return null;
        }

        protected override void OnClosing(CancelEventArgs e) {
            _drawTimer.Stop();
            base.OnClosing(e);
        }
        protected override void OnKeyDown(KeyEventArgs e) {
            if (App.isPreview && !App.isWallpaper) {
                base.OnKeyDown(e);
                return;
            }
            // Saver mode quits on any key; other modes quit only on E or Escape.
            if (App.isSaver || Key.E == e.Key || Key.Escape == e.Key) {
                System.Windows.Application.Current?.Shutdown();
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
