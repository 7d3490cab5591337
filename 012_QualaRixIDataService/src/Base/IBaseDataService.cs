namespace QualaRix.IDataService.Base
{
    public interface IBaseDataService
    {
        /// <summary>
        /// Returns nothing, so the retrieved phone information has to reach callers some other way.
        /// </summary>
        void GetAllPhoneInfo();
    }
}
