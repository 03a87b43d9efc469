/*
 * Holds an immutable pair of a WPF colour and the name it is shown under.
 */
using System.Windows.Media;

namespace ControlLibrary
{
	/// <summary>
	/// 色の選択肢: 色と名前。
	/// </summary>
	public class ColorData
	{
		public Color	Code	{get;private set;}
		public string	Name	{get;private set;}
		public ColorData( Color code, string name )
		{
			Code = code;
			Name = name;
		}
	}
}
