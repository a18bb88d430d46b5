/*
 * Shows publishers that a background task, started by the constructor, fetches from the server.
 * ReadPublishers stops with an alert when there is no internet, which leaves the page blank.
 * Otherwise it sends the encrypted country and language. Then, on the main thread, it either lists
 * the returned rows or shows a message. Selecting a row passes its ID, NAME, WEBSITE and
 * LOGOFILENAME to AppGlobal's main page and then pops this page.
 */
using LorraRo;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace HotNewsUpdates
{
    /// <summary>
    /// The Publishers tab: the news publishers of the country and language in use. Choosing one
    /// fills the main page's picker with that publisher's feeds.
    /// </summary>
    public class PublisherList : LorraRoPage
    {
        private readonly CollectionView publishers;
        private readonly Label message;

        public PublisherList()
        {
            Title = "Publishers";
            message = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = 10, FontSize = 18, IsVisible = false };
            publishers = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                ItemTemplate = new DataTemplate(() =>
                {
                    Label name = new Label { FontSize = 20, FontAttributes = FontAttributes.Bold };
                    // Binds through the DataRow indexer, so the server's table must have NAME and
                    // WEBSITE columns.
                    name.SetBinding(Label.TextProperty, "[NAME]");
                    Label website = new Label { FontSize = 14 };
                    website.SetBinding(Label.TextProperty, "[WEBSITE]");
                    return new StackLayout { Padding = 10, Children = { name, website } };
                })
            };
            publishers.SelectionChanged += async (s, e) =>
            {
                // The cast needs AppGlobal.AppMainPage to be an AppMainPage. readcategories runs
                // before the pop, so the main page already holds the publisher's feeds when it
                // shows again.
                if (publishers.SelectedItem is DataRow row)
                {
                    ((AppMainPage)AppGlobal.AppMainPage).readcategories(row["ID"].ToString(), row["NAME"].ToString(), row["WEBSITE"].ToString(), row["LOGOFILENAME"].ToString());
                    await Navigation.PopAsync();
                }
            };
            SetPageContent(new StackLayout { Children = { message, publishers } });
            _ = Task.Run(ReadPublishers);
        }

        private async Task ReadPublishers()
        {
            if (!AppGlobal.IsInternetAvailable)
            {
                AppGlobal.DisplayAlert("No Internet", "Please connect to the internet and try again.", "Ok", "", AppPathType.AppFile);
                return;
            }
            ShowProcessing();
            // The country falls back to the device's country, and a missing language becomes
            // ENGLISH. The message below names both values as they were sent.
            string country = !string.IsNullOrEmpty(AppGlobal.UserSelectedCountryName) ? AppGlobal.UserSelectedCountryName.ToUpper() : AppGlobal.GetUserCountryName.ToUpper();
            string language = string.IsNullOrEmpty(AppGlobal.UserSelectedLanguage) ? "ENGLISH" : AppGlobal.UserSelectedLanguage;
            DataTable table = await new ClientLorraRo().GetActiveNewsPublishers(new List<string> { TextEncryption.Encrypt(country, AppGlobal.GetPassword), TextEncryption.Encrypt(language, AppGlobal.GetPassword) });
            // StopProcessing runs whether or not a table came back.
            StopProcessing();
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // A null table and an empty one both show the message, for example "There is no
                // news publisher for INDIA in ENGLISH.".
                if (table != null && table.Rows.Count > 0)
                    publishers.ItemsSource = table.Rows.Cast<DataRow>().ToList();
                else
                {
                    message.Text = "There is no news publisher for " + country + " in " + language + ".";
                    message.IsVisible = true;
                }
            });
        }
    }
}
