namespace com.dallato.app
{
	/// <summary>
	/// What a comment is about (comment.outer_type).
	/// </summary>
	public enum CommentType
	{
		Message = 1
	}

	/// <summary>
	/// Days an uploaded file of each kind is kept.
	/// </summary>
	public static class FileType
	{
		public const int Icon = 7;
	}
}
