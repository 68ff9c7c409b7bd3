/*
 * Keeps this behaviour's binding context matched to its ListView's, so a LoadMoreCommand bound to
 * the list's view model resolves, and fires that command when the row that appears is the final
 * entry of the list's ItemsSource.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace BrilaTra.Library.Behaviors
{
    /// <summary>
    /// Runs LoadMoreCommand when the list's last item appears. The behaviour takes the list's
    /// binding context, so the command binds to the list's view model.
    /// </summary>
    public class InfiniteScroll : Behavior<ListView>
    {
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteScroll));

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        protected override void OnAttachedTo(ListView list)
        {
            base.OnAttachedTo(list);
            // Behaviours do not inherit the binding context of the element they attach to, so it
            // is copied here; without it the LoadMoreCommand binding would have no source.
            BindingContext = list.BindingContext;
            // Later context changes on the list reach the behaviour through this handler.
            list.BindingContextChanged += OnListBindingContextChanged;
            list.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView list)
        {
            // Both handlers are removed so the list keeps no reference to this behaviour after
            // detaching.
            list.BindingContextChanged -= OnListBindingContextChanged;
            list.ItemAppearing -= OnItemAppearing;
            base.OnDetachingFrom(list);
        }

        private void OnListBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = ((ListView)sender).BindingContext;
        }

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // ItemsSource must implement IList; any other source leaves items null and nothing
            // loads.
            var items = ((ListView)sender).ItemsSource as IList;
            // This is a reference comparison against the last entry. With 20 items, only the
            // appearance of items[19] fires; it fires again whenever that row reappears until the
            // list grows. A null command is skipped.
            if (items != null && items.Count > 0 && e.Item == items[items.Count - 1])
                LoadMoreCommand?.Execute(null);
        }
    }
}
