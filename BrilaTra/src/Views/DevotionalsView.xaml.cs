/*
 * Hosts the devotional list, letting its view model scroll the list to a given devotion by calling
 * back into the view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevotionalsView : ContentView
    {
        public DevotionalsView()
		{
            // The view model gets this view's scroll handler as a callback, to be raised with a
            // DevotionModel as sender.
            BindingContext = new ViewModels.Views.DevotionalsViewModel(new EventHandler(SetScrollPositonList));
			InitializeComponent();
        }

        public void SetScrollPositonList(object sender,EventArgs args)
        {
            // A sender that is not a DevotionModel makes this cast throw; the item is then centred
            // without animation.
            var devotion = (Models.DevotionModel)sender;
            devotionalList.ScrollTo(devotion, ScrollToPosition.Center, false);
        }
    }
}
