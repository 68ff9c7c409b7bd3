namespace BrilaTra.Library.Interfaces
{
    /// <summary>
    /// iOS only: the status bar's style.
    /// </summary>
    public interface IPageService
    {
        void SetStatusBarStyleToBlack();
    }
}
