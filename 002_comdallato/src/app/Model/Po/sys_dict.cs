namespace com.dallato.app.Model.Po
{
    /// <summary>
    /// Only job titles exist so far; the value 1 pairs with sys_dict.category.
    /// </summary>
    public enum SysDicCategory
    {
        职位信息=1
    }

    /// <summary>
    /// Generic dictionary row. Fields without a value use -1 rather than 0.
    /// </summary>
    public class sys_dict
    {
        /// <summary>
        /// 系统自增Id
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 数据类型，字典类型
        /// </summary>
        public string category { get; set; }
        /// <summary>
        /// 数据分类Id,编辑某一数据多个数据时采用，否则可以设置为-1
        /// </summary>
        public int category_id { get; set; }
        /// <summary>
        /// 父节点Id，允许无父节点，设置为-1
        /// </summary>
        public int parent_id { get; set; }
        /// <summary>
        /// 编号Id
        /// </summary>
        public int code_id { get; set; }
        /// <summary>
        /// 编号名称
        /// </summary>
        public string code_name { get; set; }
        /// <summary>
        /// 自定义Id,废弃，设置为-1
        /// </summary>
        public int custom_id { get; set; }
        /// <summary>
        /// 备注信息
        /// </summary>
        public string remark { get; set; }
    }
}
