namespace QualaRix.Common.ADB
{
    public enum InstallMessage
    {
        Success, 
        /// <summary>
        /// Shares its name with the ApkInstallFailure member but not its value: 1 here, 4 there.
        /// </summary>
        INSTALL_FAILED_INSUFFICIENT_STORAGE,  //存储空间不足
        Fail,
        // The callers' names for the outcomes above.
        InstallSuccess = Success,
        InternalMemoryIsFull = INSTALL_FAILED_INSUFFICIENT_STORAGE,
        NoMemory = INSTALL_FAILED_INSUFFICIENT_STORAGE,
        InstallFailure = Fail
    }
}
