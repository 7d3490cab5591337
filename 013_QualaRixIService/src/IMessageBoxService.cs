namespace QualaRix.IService
{
    /// <summary>
    /// Shared message box service; Show closes on its own unless isAutoClose is false.
    /// </summary>
    public interface IMessageBoxService
    {
        void Show(string message, bool isAutoClose = true);

        void StartLoading();

        void StopLoading();
    }
}
