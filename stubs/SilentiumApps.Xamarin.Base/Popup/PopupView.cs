// Stand-in for the maker's base library: content shown over the current page until closed.
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Popup
{
    public class PopupView : ContentView
    {
        private ContentPage host;
        private View shown;

        /// <summary>
        /// Lays the view that holds this pop-up over the content of the page on screen.
        /// </summary>
        public void Show(bool animated)
        {
            Element root = this;
            while (root.Parent is View)
                root = root.Parent;
            shown = (View)root;
            host = CurrentPage(Application.Current.MainPage);

            if (!(host.Content is PopupLayer layer))
            {
                layer = new PopupLayer();
                var content = host.Content;
                host.Content = layer;
                layer.Children.Add(content);
            }
            layer.Children.Add(shown);
        }

        public void Close()
        {
            if (host?.Content is PopupLayer layer)
            {
                layer.Children.Remove(shown);
                if (layer.Children.Count == 1)
                {
                    var content = layer.Children[0];
                    layer.Children.Clear();
                    host.Content = content;
                }
            }
            host = null;
        }

        private static ContentPage CurrentPage(Page page)
        {
            switch (page)
            {
                case MasterDetailPage masterDetail:
                    return CurrentPage(masterDetail.Detail);
                case NavigationPage navigation:
                    return CurrentPage(navigation.CurrentPage);
                default:
                    return (ContentPage)page;
            }
        }
    }

    /// <summary>
    /// The page's own content with the open pop-ups over it, the last on top.
    /// </summary>
    public class PopupLayer : Grid
    {
    }
}
