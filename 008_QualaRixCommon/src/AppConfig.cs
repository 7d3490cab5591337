namespace QualaRix.Common
{
    /// <summary>
    /// Addresses and folders of the new-generation parts; the hosts and folders are those of
    /// QualaRix.Model.AppConfig.
    /// </summary>
    public class AppConfig
    {
        public static string PopDeviceInfoListUrl => "http://appstore.example/popDeviceInfoList.php";

        public static string BaseDirectory = System.AppDomain.CurrentDomain.BaseDirectory ?? "";

        public static string BaseProgramDataDirectory = @"C:\Users\Public\Documents\QualaRix\";

        public static string DESKey = "CHANGEME";
    }
}
