namespace QualaRix.IService
{
    /// <summary>
    /// 手机信息（WinForms 程序）：读入缓存
    /// </summary>
    public interface IAboutPhoneService
    {
        void GetPhoneAboutInfo();

        void GetPhoneMemoryInfo();
    }
}
