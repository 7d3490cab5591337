namespace QualaRix
{
    /// <summary>
    /// 主窗口：SystemRegion 放首页（窗口框架及其余各区域）
    /// </summary>
    public partial class Shell
    {
        public Shell()
        {
            InitializeComponent();
        }
    }
}
