namespace QualaRix.IService.Update
{
    /// <summary>
    /// Update service contract whose only member starts an update.
    /// </summary>
    public interface IAppUpdateService
    {
        void UpdateStart();
    }
}
