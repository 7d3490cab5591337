namespace QualaRix.Common
{
    /// <summary>
    /// Which sound a song is set as. The media service's names stand as aliases.
    /// </summary>
    public enum RingType
    {
        RingTone,
        NotificationSound,
        AlarmSound,
        Ring = RingTone,
        SMSRing = NotificationSound,
        TimeAlert = AlarmSound
    }
}
