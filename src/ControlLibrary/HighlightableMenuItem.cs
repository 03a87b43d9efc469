using System.Windows.Controls;

namespace ControlLibrary
{
	/// <summary>
	/// 最近使ったフォルダーの各項目。MruFolder は Tag, Header, Click, MouseEnter/MouseLeave だけを
	/// 使い、マウスが乗ったときの強調表示も MenuItem 自身が行うので、MenuItem に足すものはない。
	/// </summary>
	public class HighlightableMenuItem : MenuItem
	{
	}
}
