/*
 * Shows a clock over a per-screen wallpaper, acting as screen saver, preview or wallpaper
 * depending on App flags. A one-second timer rewrites the date and time text in Settings.Default.
 * UpdateScreen sets the grid background and derives the date and time font sizes from the screen
 * width. Screen name and DPI are read only once the main grid has loaded and a window handle
 * exists, and closing stops the timer.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Interop;
using System.IO;
using ControlLibrary;
using SpotlightView.Properties;

namespace SpotlightView
{
    public partial class SaverWindow : Window
    {
        private IntPtr Handle => new WindowInteropHelper(this).Handle;
        public double SystemDpi { get; private set; } = 1.0;
        public string ScreenName { get; private set; }
        private DispatcherTimer _drawTimer = new DispatcherTimer();
        public SaverWindow()
        {
            this.InitializeComponent();

            // The text has minute resolution, so a one-second tick updates it within a second of
            // each new minute.
            _drawTimer.Interval = new TimeSpan(0, 0, 1);
            _drawTimer.Tick += new EventHandler(drawTimer_Tick);
            _drawTimer.Start();
        }
        private void OnMainGridLoaded(object sender, RoutedEventArgs e)
        {
            var dpi = Libs.GetPrimaryScreenScale();
            SystemDpi = dpi.DpiScaleX;
            ScreenName = Libs.GetScreenName(Handle);
            UpdateScreen();
        }
        /// <summary> 日時更新
        /// </summary>
        private void drawTimer_Tick(object sender, EventArgs e)
        {
            lblTime.Visibility = Visibility.Hidden;
            var now = DateTime.Now;
            Settings.Default.DateText = App.DisplayDate(now, Settings.Default.LangInfo, Settings.Default.YearDisp);
            Settings.Default.TimeText = now.ToString("H:mm");
            lblTime.Visibility = Visibility.Visible;
        }
        public void UpdateScreen()
        {
            // In preview, the wallpaper and width are taken for the preview host's parent window
            // rather than this window.
            var handle = App.isPreview ? App.PreviewWnd.ParentWindow : Handle;
            var bg = GetBackground(handle);
            // Any failure to load the wallpaper leaves a black background.
            if (bg == null)
                myGrid.Background = Brushes.Black;
            else
                myGrid.Background = bg;
            var scr = Libs.GetScreen(handle);
            double w = App.isPreview ? this.Width : scr.Width;
            // Sizes scale linearly from a 1920-wide reference: a width of 2560 gives 40 and 160,
            // and 1280 gives 20 and 80.
            Settings.Default.DateSize = (int)(w / 1920 * 30);
            Settings.Default.TimeSize = (int)(w / 1920 * 120);
        }
        /// <summary> 壁紙の設定処理
        /// </summary>
        /// <param name="hwnd">指定スクリーン</param>
        private ImageBrush GetBackground(IntPtr hwnd)
        {
            string name = Libs.GetScreenName(hwnd);
            // Each Screen entry is the screen name followed directly by an image path, and the
            // first entry that starts with the name wins. With no match bg stays null, File.Exists
            // returns false, and the thrown exception makes the method return null.
            var bg = Settings.Default.Screen.Find(s => s.StartsWith(name));
            if (bg != null)
                bg = bg.Substring(name.Length);
            try
            {
                if (!File.Exists(bg))
                    throw new ApplicationException("file not found!!");
                using var reader = File.OpenRead(bg);
                var bmap = new BitmapImage();
                bmap.BeginInit();
                // OnLoad reads the whole image during EndInit, so the stream can be closed right
                // after.
                bmap.CacheOption = BitmapCacheOption.OnLoad;
                bmap.StreamSource = reader;
                bmap.EndInit();
                reader.Close();
                var dpi = Libs.GetDpi(hwnd);
                var scr = Libs.GetScreen(hwnd);
                double w = this.Width / scr.Width;
                double h = this.Height / scr.Height;
                // The factors computed from this window are replaced. In preview they are the
                // preview window's share of the screen (152 of 1920 is about 0.079); otherwise
                // they are 1.0. Both are then divided by the DPI scale, so at 150% a non-preview
                // factor becomes about 0.667.
                if(App.isPreview)
                {
                    w = App.PreviewWnd.Width / scr.Width;
                    h = App.PreviewWnd.Height / scr.Height;
                }
                else
                {
                    w = 1.0; h = 1.0;
                }
                w = w / dpi.DpiScaleX;
                h = h / dpi.DpiScaleY;
                var scaleTransform = new TransformedBitmap();
                scaleTransform.BeginInit();
                scaleTransform.Source = bmap;
                scaleTransform.Transform = new ScaleTransform(w, h);
                scaleTransform.EndInit();
                var tile = new ImageBrush(scaleTransform);
                tile.Viewbox = new Rect(0, 0, w, h);
                // An image narrower than the screen is either tiled, with each tile covering its
                // share of the brush (960 of 1920 gives 0.5, two tiles across), or shown whole,
                // centered and uniformly scaled, which returns early.
                if (bmap.Width < scr.Width)
                {
                    if (Settings.Default.TileDisp)
                    {
                        w = (bmap.Width / scr.Width);
                        h = (bmap.Height / scr.Height);
                        tile.TileMode = TileMode.Tile;
                        tile.Viewport = new Rect(0, 0, w, h);
                    }
                    else
                    {
                        tile.Viewbox = new Rect(0, 0, 1, 1);
                        tile.AlignmentX = AlignmentX.Center;
                        tile.AlignmentY = AlignmentY.Center;
                        tile.Stretch = Stretch.Uniform;
                        return tile;
                    }
                }
                {
                    // Images at least as wide as the screen, and tiled images, are drawn unscaled
                    // from the top-left corner.
                    tile.AlignmentX = AlignmentX.Left;
                    tile.AlignmentY = AlignmentY.Top;
                    tile.Stretch = Stretch.None;
                }
                return tile;
            }
            catch { }
            return null;
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Stopping the timer here keeps ticks from writing settings after the window closes.
            _drawTimer.Stop();
            base.OnClosing(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // A preview that is not in wallpaper mode passes keys through.
            if (App.isPreview && !App.isWallpaper)
            {
                base.OnKeyDown(e);
                return;
            }
            // In screen-saver mode any key quits; otherwise only E or Escape does.
            if (App.isSaver || (Key.E == e.Key) || (Key.Escape == e.Key))
            {
                Application.Current?.Shutdown();
                e.Handled = true;
            }
            else
                base.OnKeyDown(e);
        }
    }
}
