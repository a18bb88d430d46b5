/*
 * Shows a closing page with a bold title, an HTML message and a Start button, stacked vertically
 * inside a scroll view. In App it is the TargetPage of every setup instructions page. Pressing
 * Start records setup as completed in AppDatabase and then replaces the application's main page
 * with AppShell.
 */
using HotNewsUpdates;
using Microsoft.Maui.ApplicationModel;
using LorraRo;
using System;
using System.Linq;

namespace CashCalCPlus
{
    public class CountrySettings : LorraRoPage
    {
        public CountrySettings()
        {
            var MainLayOut = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var TitleLabel = new Label()
            {
                Text = "Hot News",
                FontAttributes = FontAttributes.Bold,
                FontSize = 50,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = 60,
            };

           
            // TextType.Html makes the label render the b and br tags as formatting instead of
            // showing them as literal text.
            var TextLabel = new Label()
            {
                Text = "<b>Version 3.3</b><br/><br/><br/>" +
                        "App functionalities are upgraded.<br/><br/>" +
                        "Search process is more enhanced for the latest updates worldwide.<br/><br/>" +
                        "You can change country or language from the available options. <br/><br/>" +
                        "Share with us your feedback at feedback@hotnews.example<br/><br/>",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                TextType = TextType.Html,
                Margin = 50,
            };

            MainLayOut.Children.Add(TitleLabel);
            MainLayOut.Children.Add(TextLabel);


            var SubmitButton = new LorraRoButton()
            {
                Text = "Start",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = 10,
                ButtonWidth = 100,
            };
            MainLayOut.Children.Add(SubmitButton);

            // Every click repeats the database update and the page swap.
            SubmitButton.Clicked += (s, e) =>
            {
                // The returned task is discarded, so the click handler returns at once. Assigning
                // MainPage is a UI change, so this runs on the main thread.
                _ = MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // The update is awaited first, so the completed status is written before the
                    // shell replaces this page.
                    await new AppDatabase().Update_UserSetUpCompletedStatus(true);
                    Microsoft.Maui.Controls.Application.Current.MainPage = new AppShell();
                });
            };

            // Scrolling keeps the large title and the long text reachable on short screens.
            var Scroll = new ScrollView
            {
                Content = MainLayOut,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            // The scroll view is handed to the LorraRoPage base as this page's content.
            SetPageContent(Scroll);
        }
    }
}
