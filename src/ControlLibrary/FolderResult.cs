namespace ControlLibrary
{
	/// <summary>FolderOpenDialog.ShowDialog の結果。</summary>
	public enum FolderResult
	{
		/// <summary>フォルダーが選ばれた。</summary>
		OK,
		/// <summary>キャンセルされた。</summary>
		Cancel,
	}
}
