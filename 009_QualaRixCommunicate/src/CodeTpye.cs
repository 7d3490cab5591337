namespace QualaRix.Communicate
{
    /// <summary>
    /// 返回处理机制
    /// </summary>
    public enum CodeTpye
    {
        /// <summary>
        /// 整型数据处理类型。
        /// </summary>
        TYPE_SIMPLE_INT = 100,
        
        /// <summary>
        /// 文本数据返回类型。
        /// </summary>
        TYPE_SIMPLE_TEXT = 101,
        
        /// <summary>
        /// 字节型数据返回类型。
        /// </summary>
        TYPE_BYTE_ARRAY = 201,
        
        /// <summary>
        /// 字节组型数据返回类型。
        /// </summary>
        TYPE_SIMPLE_ARRAY = 102,
        
        /// <summary>
        /// json数据返回类型。
        /// </summary>
        TYPE_SIMPLE_JSON = 103,
        
        /// <summary>
        /// 空字符数据处理类型。（针对为此类型的字符，服务端传回Type#Code#）
        /// </summary>
        TYPE_SIMPLE_EMPTY = 104,
        
        /// <summary>
        /// 文件流数据返回类型
        /// </summary>
        TYPE_STREAM = 301,
        
        /// <summary>
        /// 字节链表数据返回类型。
        /// </summary>
        TYPE_BYTE_LINKED_LIST = 302,
    }
}
