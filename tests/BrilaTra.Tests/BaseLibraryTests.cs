using System.Collections.ObjectModel;
using BrilaTra.Library.Behaviors;
using BrilaTra.Resources;
using BrilaTra.ViewModels.Views;
using SilentiumApps.Xamarin.Base.Base;
using Xamarin.Forms;
using Xunit;

namespace BrilaTra.Tests
{
    public class BaseLibraryTests
    {
        [Fact]
        public void IndexerRunsTheCommandViewModelMethodOfThatName()
        {
            TestPhone.Init();
            var viewModel = new DevotionalsViewModel(null) { IsFilterVisible = true, Filter = "grace" };

            viewModel["OnCloseSearchBox"].Execute(null);

            Assert.False(viewModel.IsFilterVisible);
            Assert.Equal("", viewModel.Filter);
            Assert.Null(viewModel["NoSuchCommand"]);
        }

        [Fact]
        public void KeysAreReadThroughLocalizedResourcesAndTranslateExtension()
        {
            TestPhone.Init();
            BaseSingleton<LocalizedResources>.Instance.Init("en-US");

            Assert.Equal("More from", BaseSingleton<LocalizedResources>.Instance["author_more_from"]);
            Assert.Equal("More from", new TranslateExtension { Text = "author_more_from" }.ProvideValue(null));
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

            list.SendCellAppearing(new TextCell { BindingContext = "second" });
            Assert.Equal(0, runs);

            list.SendCellAppearing(new TextCell { BindingContext = "last" });
            Assert.Equal(1, runs);
        }
    }
}
