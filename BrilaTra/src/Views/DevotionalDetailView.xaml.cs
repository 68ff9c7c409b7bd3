/*
 * Shows one devotional. The constructor builds a view model from the given model, which may be
 * null, and loads the XAML. It then gives two XAML-named lists their row templates in code.
 * Blog-post rows are a single dash-prefixed title label. Comment rows are a grid holding a
 * circular avatar, the user name, the body text and a divider line. Colors and sizes come from
 * resource dictionaries, so every key used must exist or the lookup throws.
 */
using FFImageLoading.Forms;
using BrilaTra.Models;
using BrilaTra.ViewModels.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaTra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevotionalDetailView : ContentView
    {
        public DevotionalDetailView(DevotionModel devotional = null)
        {
            // The binding context is set before the XAML loads, so XAML bindings have a view model
            // to resolve against as soon as they are created.
            BindingContext = new DevotionalDetailViewModel(devotional);

            InitializeComponent();
            // The templates are assigned after InitializeComponent because that call fills the
            // commentsList and blogPostsList fields; before it they are null.
            commentsList.ItemTemplate = LoadDataTemplate();
            blogPostsList.ItemTemplate = CreateTitleItemTemplate();
        }

        private DataTemplate CreateTitleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label();
                // stringFormat turns a Title of "Grace" into "- Grace".
                label.SetBinding(Label.TextProperty, new Binding("Title", stringFormat: "- {0}"));
                label.TextColor = (Color)GetStaticResource("ColorGray");
                label.FontSize = (double)GetStaticResource("Medium");
                return new ViewCell { View = label };
            });
        }

        /// <summary>
        /// Looks in this view's own resources first, then falls back to the application's; the
        /// fallback indexer throws if the key is in neither.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

		DataTemplate LoadDataTemplate()
		{
			return new DataTemplate(() =>
			{
				// The default profile image is shown both while the bound Image loads and if
				// loading fails.
				var profileImage = new CachedImage
				{
					BackgroundColor = (Color)Application.Current.Resources["ColorGray"],
					ErrorPlaceholder = "default_profile_image",
					LoadingPlaceholder = "default_profile_image",
					HeightRequest = 40,
					WidthRequest = 40,
					Aspect = Aspect.AspectFill
				};
				profileImage.SetBinding(CachedImage.SourceProperty, "Image");

				var userNameLabel = new Label
				{
					FontSize = (double)Application.Current.Resources["xSmall"],
					TextColor = (Color)Application.Current.Resources["ColorBlack"],
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				userNameLabel.SetBinding(Label.TextProperty, "UserName");

				var bodyLabel = new Label
				{
					FontSize = (double)Application.Current.Resources["xSmall"],
					TextColor = (Color)Application.Current.Resources["ColorGray"],
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				bodyLabel.SetBinding(Label.TextProperty, "Body");

				// Grid children are placed as left, right, top, bottom. The avatar fills column 0,
				// rows 0–1 (40 units). The name sits in row 0, the body spans row 1 and the Auto
				// row, and the divider spans both columns in the last row.
				var mainGrid = new Grid
				{
					MinimumHeightRequest = 60,
					RowSpacing = 0,
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					Margin = new Thickness(0, 10, 0, 0),
					ColumnDefinitions =
					{
						new ColumnDefinition {Width = new GridLength(40, GridUnitType.Absolute) },
						new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) }
					},
					RowDefinitions =
					{
						new RowDefinition {Height = new GridLength(20, GridUnitType.Absolute)},
						new RowDefinition {Height = new GridLength(20, GridUnitType.Absolute)},
						new RowDefinition {Height = GridLength.Auto},
						new RowDefinition {Height = new GridLength(10, GridUnitType.Absolute)}
					},
					Children =
					{
						{
							new Frame
							{
								// Zero padding, a corner radius of half the 40-unit size and
								// clipping crop the avatar to a circle.
								Padding = new Thickness(0),
								CornerRadius = 20,
								BackgroundColor = Color.Transparent,
								HeightRequest = 40,
								WidthRequest = 40,
								HorizontalOptions = LayoutOptions.Center,
								VerticalOptions = LayoutOptions.Start,
								HasShadow = false,
								IsClippedToBounds = true,
								Content = profileImage
							},
							0, 1, 0, 2
						},
						{ userNameLabel, 1, 2, 0, 1 },
						{ bodyLabel, 1, 2, 1, 3 },
						{
							new BoxView
							{
								// The negative margins stretch the one-unit divider 25 units past
								// each side of the grid.
								HeightRequest = 1,
								BackgroundColor = (Color)Application.Current.Resources["HorizontalLineColor"],
								Margin = new Thickness(-25, 0, -25, 0),
								HorizontalOptions = LayoutOptions.FillAndExpand,
								VerticalOptions = LayoutOptions.End
							},
							0, 2, 3, 4
						}
					}
				};
				return new ViewCell
				{
					View = mainGrid
				};
			});
		}
    }
}
