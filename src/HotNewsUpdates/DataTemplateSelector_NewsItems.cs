/*
 * Builds the views for the news list. OnSelectTemplate casts each item to AppMainPage.NewsItemC,
 * so an item of any other type throws. A news item gets a Clicked command before its template is
 * returned. The card's tap recognizer binds to that command, so tapping the card opens the item's
 * link. Ad items get no command and only show their AdDATA lines.
 */
using Microsoft.Maui.ApplicationModel.DataTransfer;
using System.Collections.Generic;

namespace HotNewsUpdates
{
    /// <summary>
    /// How the news list shows an item: a sponsored slot (IsAd) gets the ad template, every other
    /// item the news template.
    /// </summary>
    public class DataTemplateSelector_NewsItems : DataTemplateSelector
    {
        /// <summary>
        /// Each template is created once per selector, and every item of its kind shares it.
        /// </summary>
        private readonly DataTemplate newsTemplate = new DataTemplate(CreateNewsView);
        private readonly DataTemplate adTemplate = new DataTemplate(CreateAdView);

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            AppMainPage.NewsItemC news = (AppMainPage.NewsItemC)item;
            if (news.IsAd)
                return adTemplate;
            // A tap on a news item opens its link in the browser.
            if (news.Clicked == null)
                news.Clicked = new Command(async () => await Browser.OpenAsync(news.Link));
            return newsTemplate;
        }

        private static View CreateNewsView()
        {
            Image image = new Image { HeightRequest = 200, Aspect = Aspect.AspectFill };
            image.SetBinding(Image.SourceProperty, "ImageUrl");
            Label title = new Label { FontAttributes = FontAttributes.Bold, FontSize = 18 };
            title.SetBinding(Label.TextProperty, "Title");
            Image logo = new Image { HeightRequest = 20, WidthRequest = 20 };
            logo.SetBinding(Image.SourceProperty, "LOGOFILENAME");
            Label provider = new Label { FontSize = 12, VerticalOptions = LayoutOptions.Center };
            provider.SetBinding(Label.TextProperty, "PROVIDERNAME");
            Label date = new Label { FontSize = 12, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.EndAndExpand };
            // The date is formatted with the current culture's month names.
            date.SetBinding(Label.TextProperty, new Binding("PublishDate", stringFormat: "{0:dd MMM yyyy HH:mm}"));
            Button share = new Button { Text = "Share" };
            share.Clicked += async (s, e) =>
            {
                // The button inherits the card's BindingContext, so this is the item the card is
                // showing.
                AppMainPage.NewsItemC news = (AppMainPage.NewsItemC)share.BindingContext;
                await Share.RequestAsync(new ShareTextRequest { Title = news.Title, Text = news.Title, Uri = news.Link });
            };
            StackLayout layout = new StackLayout
            {
                Padding = 5,
                Children =
                {
                    image,
                    title,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5, Children = { logo, provider, date, share } }
                }
            };
            TapGestureRecognizer tap = new TapGestureRecognizer();
            // Bound by name to Clicked, so an item whose Clicked is still null gets a card whose
            // tap does nothing.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "Clicked");
            layout.GestureRecognizers.Add(tap);
            return layout;
        }

        // AdDATA is a field, so its lines are read when the slot gets its item.
        private static View CreateAdView()
        {
            Label lines = new Label { FontSize = 12, Padding = 5 };
            // A context that isn't a NewsItemC, or has a null AdDATA, gives empty text.
            lines.BindingContextChanged += (s, e) =>
                lines.Text = string.Join("\n", (lines.BindingContext as AppMainPage.NewsItemC)?.AdDATA ?? new List<string>());
            return lines;
        }
    }
}
