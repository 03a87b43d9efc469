/*
 * Show passes straight through to the WPF MessageBox with an owner. PopupTip builds a bordered
 * text popup, opens it, and closes it from a DispatcherTimer on the calling thread. Each call
 * makes its own popup, and nothing is returned, so a caller cannot close one early.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace ControlLibrary
{
	/// <summary>
	/// オーナー付きのメッセージボックスと、一定時間で消える通知ポップアップ。
	/// </summary>
	public static class MsgBox
	{
		/// <summary>owner を親にしたメッセージボックスを表示し、押されたボタンを返す。</summary>
		public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon)
		{
			return MessageBox.Show(owner, text, caption, button, icon);
		}

		/// <summary>
		/// owner に対して placement の位置に text を background/foreground の色で表示し、
		/// ms ミリ秒後に自動で閉じる。
		/// </summary>
		public static void PopupTip(Window owner, string text, Color background, Color foreground, PlacementMode placement, int ms)
		{
			var popup = new Popup()	{
				PlacementTarget = owner,
				Placement = placement,
				AllowsTransparency = true,
				StaysOpen = true,
				Child = new Border()	{
					Background = new SolidColorBrush(background),
					BorderBrush = new SolidColorBrush(foreground),
					BorderThickness = new Thickness(1),
					CornerRadius = new CornerRadius(3),
					Padding = new Thickness(10, 6, 10, 6),
					Child = new TextBlock()	{
						Text = text,
						Foreground = new SolidColorBrush(foreground),
						TextWrapping = TextWrapping.Wrap,
						MaxWidth = 600,
					},
				},
			};
			// A negative ms is clamped to zero, so the popup closes on the timer's first tick.
			var timer = new DispatcherTimer()	{
				Interval = TimeSpan.FromMilliseconds(Math.Max(0, ms)),
			};
			timer.Tick += (s, e) =>	{
				// Stopping the timer inside Tick makes it fire only once.
				timer.Stop();
				popup.IsOpen = false;
			};
			popup.IsOpen = true;
			timer.Start();
		}
	}
}
