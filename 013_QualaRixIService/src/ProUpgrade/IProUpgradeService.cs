using QualaRix.Model.Server;

namespace QualaRix.IService.ProUpgrade
{
    /// <summary>
    /// 程序升级（WinForms 程序）
    /// </summary>
    public interface IProUpgradeService
    {
        /// <summary>
        /// Checks whether a newer program exists; isStartExcutive defaults to false.
        /// </summary>
        ProUpgradeNavi CheckUpgradePro(bool isStartExcutive = false);

        ProUpgradeStartNavi UpgradeStart();

        void StartUpgradeExe();
    }
}
