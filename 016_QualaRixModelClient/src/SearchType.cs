namespace QualaRix.Model.Client
{
    /// <summary>
    /// Numbering differs from the order of the lists in ResultSearch.
    /// </summary>
    public enum SearchType
    {
        AppStore = 0,
        MobileApp = 1,
        Contacts = 2,
        SMS = 3,
        // The search box's names for the kinds above.
        APP = AppStore,
        APPLICATION = MobileApp,
        CONTACT = Contacts
    }
}
