/*
 * Page whose view is a new DevotionalCarouselView created per instance.
 */
using BrilaTra.Views;
namespace BrilaTra.Library.Navigation.Pages
{
    public class CarouselPage : BasePage
    {
        public CarouselPage()
        {
            this.CurrentView = new DevotionalCarouselView();
        }
    }
}
