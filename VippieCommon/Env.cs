namespace VippieCommon
{
	/// <summary>The user's folders; the host sets them.</summary>
	public static class Env
	{
		public static string FolderAppDataDataUser = ".";
		public static string FolderAppRecordingsUser = ".";
	}
}
