/*
 * Lets derived view models raise PropertyChanged from setters that report only real changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ControlLibrary
{
	/// <summary>
	/// INotifyPropertyChanged の基本クラス。
	/// </summary>
	public class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// 値が変わったときだけ格納して name の変更を通知し、true を返す。
		/// </summary>
		protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string name = null)
		{
			// Uses the default equality for T, so for reference types that do not override Equals,
			// only the same instance counts as equal.
			if( EqualityComparer<T>.Default.Equals( field, value ) )	return false;
			field = value;
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( name ) );
			return true;
		}
	}
}
