/*
 * Drag state lives in _root, _thumbs, _data and _start from the button-down call until the first
 * move that passes the threshold. Clear drops that state, so one press starts at most one drag.
 * DoDragDrop blocks until the drop or cancel. Meanwhile the QueryContinueDrag and GiveFeedback
 * handlers keep moving a ThumbAdorner, which shows snapshots of the dragged items, to the cursor
 * position read through GetCursorPos.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ControlLibrary
{
	/// <summary>
	/// リストの選択項目をファイルとしてウィンドウの外へドラッグする。
	/// MouseLeftButtonDown で候補を記録し、左ボタンを押したままシステムのドラッグ距離を超えて
	/// MouseMove したら DoDragDrop (FileDrop, Copy) を始める。MouseLeftButtonUp で候補を捨てる。
	/// どのハンドラーも e.Handled を立てないので、普通のクリックはそのまま選択になる。
	/// </summary>
	public class DragManager
	{
		readonly Window _window;
		UIElement _root;
		ListViewItem[] _thumbs;
		DataObject _data;
		Point _start;
		ThumbAdorner _adorner;

		public DragManager(Window window)
		{
			_window = window;
		}

		/// <summary>ドラッグの候補を記録する。pt は window 座標。</summary>
		public void MouseLeftButtonDown(UIElement root, ListViewItem[] thumbs, Point pt, DataObject data)
		{
			// 呼び出し側は少し待ってから呼ぶので、その間に離されていれば記録しない。
			if( MouseButtonState.Pressed != Mouse.LeftButton )	{
				Clear();
				return;
			}
			_root = root;
			_thumbs = thumbs;
			_start = pt;
			_data = data;
		}

		public void MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Clear();
		}

		public void MouseMove(object sender, MouseEventArgs e)
		{
			// Nothing happens without a recorded candidate, whether none was recorded or it was
			// already cleared.
			if( null == _data )	return;
			if( MouseButtonState.Pressed != e.LeftButton )	{
				Clear();
				return;
			}
			var pt = e.GetPosition(_window);
			// A drag starts as soon as either axis reaches its threshold. For example, with a
			// threshold of 4 on both axes, moving 3 right and 5 down starts it because the Y test
			// fails.
			if( Math.Abs(pt.X - _start.X) < SystemParameters.MinimumHorizontalDragDistance &&
				Math.Abs(pt.Y - _start.Y) < SystemParameters.MinimumVerticalDragDistance )	{
				return;
			}
			// The candidate is copied to locals and cleared before DoDragDrop, so later moves
			// cannot start a second drag from the same press.
			var data = _data;
			var root = _root;
			var thumbs = _thumbs;
			Clear();

			// Events raised by something that is not a DependencyObject fall back to the window as
			// the drag source.
			var source = sender as DependencyObject ?? _window;
			AdornerLayer layer = null;
			// A picture is shown only when there is a root, at least one non-null item and an
			// adorner layer; otherwise the drag runs without one.
			if( null != root && null != thumbs && thumbs.Any(t => null != t) )	{
				layer = AdornerLayer.GetAdornerLayer(root);
				if( null != layer )	{
					_adorner = new ThumbAdorner(root, thumbs);
					layer.Add(_adorner);
					// The adorner starts hidden, so it is positioned, and shown if the pointer is
					// inside, right away.
					UpdateAdorner();
				}
			}
			DragDrop.AddQueryContinueDragHandler(source, OnQueryContinueDrag);
			DragDrop.AddGiveFeedbackHandler(source, OnGiveFeedback);
			// The finally block removes the handlers and the adorner even if DoDragDrop throws.
			try	{
				DragDrop.DoDragDrop(source, data, DragDropEffects.Copy);
			}	finally	{
				DragDrop.RemoveQueryContinueDragHandler(source, OnQueryContinueDrag);
				DragDrop.RemoveGiveFeedbackHandler(source, OnGiveFeedback);
				if( null != _adorner )	{
					layer?.Remove(_adorner);
					_adorner = null;
				}
			}
		}

		void Clear()
		{
			_root = null;
			_thumbs = null;
			_data = null;
		}

		void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			UpdateAdorner();
		}
		void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			UpdateAdorner();
		}

		/// <summary>ポインターの位置へサムネイルを動かす。ウィンドウ (root) の外では隠す。</summary>
		void UpdateAdorner()
		{
			var adorner = _adorner;
			if( null == adorner || ! GetCursorPos(out var cur) )	return;
			// PointFromScreen throws for an element that is not connected to a presentation
			// source, for example after its window has closed, so that case is skipped.
			if( null == PresentationSource.FromVisual(adorner.AdornedElement) )	return;
			var pt = adorner.AdornedElement.PointFromScreen(new Point(cur.X, cur.Y));
			var size = adorner.AdornedElement.RenderSize;
			// The test is in root coordinates. For a root of 800x600, a point at (-5, 100) is
			// outside, so the snapshots are hidden.
			bool inside = 0 <= pt.X && 0 <= pt.Y && pt.X < size.Width && pt.Y < size.Height;
			adorner.MoveTo(pt, inside);
		}

		/// <summary>ドラッグ中のサムネイルを少しずつずらして重ね、ポインターの右下に描く。</summary>
		sealed class ThumbAdorner : Adorner
		{
			/// <summary>重ねて描く枚数の上限 (大量に選んでも描画を軽く保つ)。</summary>
			const int MaxThumbs = 8;
			/// <summary>
			/// Offset in device-independent units between one snapshot and the next.
			/// </summary>
			const double Step = 8;
			/// <summary>
			/// Each entry is a VisualBrush of the live item and the item's size taken when the drag
			/// began.
			/// </summary>
			readonly (VisualBrush brush, Size size)[] _items;
			Point _pos;
			bool _visible;

			public ThumbAdorner(UIElement root, ListViewItem[] thumbs) : base(root)
			{
				IsHitTestVisible = false;
				Opacity = 0.7;
				// Null items and items with no laid-out size are dropped before the cap of
				// MaxThumbs is applied.
				_items = thumbs.Where(t => null != t && 0 < t.ActualWidth && 0 < t.ActualHeight)
					.Take(MaxThumbs)
					.Select(t => (new VisualBrush(t) { Stretch = Stretch.Fill }, new Size(t.ActualWidth, t.ActualHeight)))
					.ToArray();
			}

			public void MoveTo(Point pos, bool visible)
			{
				// The feedback handlers fire often, so a redraw is requested only when the
				// position or visibility actually changes.
				if( _visible == visible && _pos == pos )	return;
				_pos = pos;
				_visible = visible;
				InvalidateVisual();
			}

			protected override void OnRender(DrawingContext dc)
			{
				if( ! _visible )	return;
				// 後ろの項目から描き、先頭の項目を一番手前に置く。
				for( int i = _items.Length - 1; 0 <= i; --i )	{
					// Item 0 is drawn 12 units right of and below the pointer, item 1 at 20 and
					// item 7 at 68.
					var offset = 12 + i * Step;
					var rc = new Rect(new Point(_pos.X + offset, _pos.Y + offset), _items[i].size);
					dc.DrawRectangle(_items[i].brush, null, rc);
				}
			}
		}

		/// <summary>
		/// Matches the Win32 POINT layout of two 32-bit integers for GetCursorPos.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct POINT	{	public int X, Y;	}

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool GetCursorPos(out POINT pt);
	}
}
