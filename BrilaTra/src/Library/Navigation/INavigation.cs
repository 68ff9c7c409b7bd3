using BrilaTra.Support;

namespace BrilaTra.Library.Navigation
{
    /// <summary>
    /// What a page asks of navigation: show another page, or tell that its sub-view changed.
    /// </summary>
    public interface INavigation
    {
        void ChangePage(BasePage newPage, PageArgs args = null, BasePage fromPage = null, bool fromBack = false);

        void ChangeView(BasePage newPage);
    }
}
