namespace com.dallato.app
{
    /// <summary>
    /// Values select the top-level page: the project list or the personal page.
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// 项目列表
        /// </summary>
        Project,
        /// <summary>
        /// 我
        /// </summary>
        My
    }
}
