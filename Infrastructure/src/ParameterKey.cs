namespace QualaRix.Infrastructure
{
    /// <summary>
    /// Keys of the parameters a NavigationUri carries to the view navigated to.
    /// </summary>
    public static class ParameterKey
    {
        public const string APPLIST = "APPLIST";
        public const string APPSTORE = "APPSTORE";
        public const string CONTACTSLIST = "CONTACTSLIST";
        public const string CONTACT_INFO = "CONTACT_INFO";
        public const string CURRENT_PICTURE = "CURRENT_PICTURE";
        public const string CURRENT_URL = "CURRENT_URL";
        public const string PARA_KEY_LIST_FILE = "PARA_KEY_LIST_FILE";
        public const string PICTURE_LIST = "PICTURE_LIST";
        public const string SMSLIST = "SMSLIST";
    }
}
