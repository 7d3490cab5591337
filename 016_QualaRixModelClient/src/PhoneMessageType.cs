namespace QualaRix.Model.Client
{
    /// <summary>
    /// What a PhoneCommunicateEvent carries.
    /// </summary>
    public enum PhoneMessageType
    {
        PhoneAboutInfo,
        PhoneMemory,
        SMSList,
        GetPhoneAppDetail,
        PhoneMemoryInfo = PhoneMemory
    }
}
