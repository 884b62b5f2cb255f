using SQLite;

namespace com.dallato.app.Po
{
    /// <summary>
    /// 系统字典
    /// </summary>
    public class SysDict : IEntity
    {
        #region IEntity 成员

        /// <summary>
        /// A row of a lookup list. category_id and parent_id group the rows into a tree.
        /// </summary>
        public string GetPoName()
        {
            return "SysDict";
        }

        #endregion

        /// <summary>
        /// 主键
        /// </summary>
        [PrimaryKey]
        public int id { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        public string category {get;set;}


        /// <summary>
        /// 分类ID
        /// </summary>
        public int category_id { get; set; }


        /// <summary>
        /// 父级ID
        /// </summary>
        public int parent_id { get; set; }

        /// <summary>
        /// 编码ID
        /// </summary>
        public int code_id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string code_name { get; set; }


        /// <summary>
        /// 自定义ID
        /// </summary>
        public int custom_id { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
    }
}
