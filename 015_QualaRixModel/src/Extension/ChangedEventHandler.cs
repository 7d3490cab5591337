namespace QualaRix.Model.Extension
{
    /// <summary>
    /// 注册到 RegisterService 的界面回调
    /// </summary>
    public delegate void ChangedEventHandler(EventArgsInfo eventArgsInfo);
}
