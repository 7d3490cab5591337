namespace QualaRix.Common.USBWatcher
{
    //USB端口的名称和可移动磁盘的标识
    //Antecedent 表示USB端口的名称
    //Dependent 表示 可移动磁盘的标识，处于这个USB
    public struct USBControllerDevice
    {
        /// <summary>
        /// Being a struct, a default instance holds null in both fields.
        /// </summary>
        public string Antecedent;
        public string Dependent;
    }
}
