namespace QualaRix.Model
{
    /// <summary>
    /// xml类型的数据对象
    /// </summary>
    public interface IXmlDbObject
    {
        /// <summary>
        /// 序列号
        /// </summary>
        long SequenceNumber { get; set; }
    }
}
