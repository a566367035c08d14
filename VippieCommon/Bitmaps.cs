namespace VippieCommon
{
	/// <summary>Image resource ids for DataLibEx.LoadLibraryBitmap.</summary>
	public enum Bitmaps
	{
		IDB_VIDEO_PAUSE = 19001,
		IDB_VIDEO_SHOW = 19002,
		IDB_VIDEO_HIDE = 19003,
	}
}
