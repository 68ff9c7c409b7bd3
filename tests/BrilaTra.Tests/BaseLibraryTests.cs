/*
 * Checks two pieces of the app's library after TestPhone.Init. The translate markup extension
 * returns a key that has no resource unchanged instead of failing. The infinite-scroll behavior on
 * a list view runs its load-more command when the last item's cell appears, and not for earlier
 * ones.
 */
using System.Collections.ObjectModel;
using BrilaTra.Library.Behaviors;
using BrilaTra.Resources;
using SilentiumApps.Xamarin.Base.Base;
using Xamarin.Forms;
using Xunit;

namespace BrilaTra.Tests
{
    public class BaseLibraryTests
    {
        [Fact]
        public void TranslateExtensionShowsAMissingKeyAsItIs()
        {
            TestPhone.Init();
            BaseSingleton<LocalizedResources>.Instance.Init("en-US");

            Assert.Equal("no_such_key", new TranslateExtension { Text = "no_such_key" }.ProvideValue(null));
        }

        [Fact]
        public void InfiniteScrollRunsItsCommandAtTheLastItemOnly()
        {
            TestPhone.Init();
            var runs = 0;
            var items = new ObservableCollection<string> { "first", "second", "last" };
            var list = new ListView { ItemsSource = items, ItemTemplate = new DataTemplate(typeof(TextCell)) };
            list.Behaviors.Add(new InfiniteScroll { LoadMoreCommand = new Command(() => runs++) });

            // A cell bound to a middle item must not load more; only the cell for the final item
            // does.
            list.SendCellAppearing(new TextCell { BindingContext = "second" });
            Assert.Equal(0, runs);

            list.SendCellAppearing(new TextCell { BindingContext = "last" });
            Assert.Equal(1, runs);
        }
    }
}
