/*
 * Builds a shell with one news tab holding an AppMainPage and two flyout menu items, Country and
 * Language, that both go through choose. choose closes the flyout and stops with an alert when
 * there is no internet. Otherwise it pushes a ChoiceList that fetches its options through
 * ClientLorraRo. Tapping an option runs the caller's handler, which stores the choice in
 * AppGlobal. After that handler finishes, the list is popped and the news tab gets a fresh
 * AppMainPage, which reads the stored settings.
 */
using LorraRo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace HotNewsUpdates
{
    /// <summary>
    /// The app's shell: the news page, and a flyout to choose the country and the language. A
    /// choice puts a new AppMainPage in the shell, so that its tabs and categories follow it.
    /// </summary>
    public class AppShell : Shell
    {
        /// <summary>
        /// Kept so that choose can replace the tab's page after each choice.
        /// </summary>
        private readonly ShellContent news;

        public AppShell()
        {
            news = new ShellContent { Content = new AppMainPage(AppGlobal.GraphicsServices, AppGlobal.DeviceServices) };
            Items.Add(news);
            Items.Add(new MenuItem { Text = "Country", Command = new Command(selectcountry) });
            Items.Add(new MenuItem { Text = "Language", Command = new Command(selectlanguage) });
        }

        public void selectcountry()
        {
            choose("Country", cp => cp.GetNewsCountries(), async country =>
            {
                AppGlobal.UserSelectedCountryName = country;
                // The country goes to the server encrypted with the shared password. The stored
                // language is cleared when the languages returned for that country don't include
                // it, compared without case. A null list keeps the language as it is.
                List<string> languages = await new ClientLorraRo().GetNewsLanguages(new List<string> { TextEncryption.Encrypt(country, AppGlobal.GetPassword) });
                if (languages != null && !languages.Contains(AppGlobal.UserSelectedLanguage, StringComparer.OrdinalIgnoreCase))
                    AppGlobal.UserSelectedLanguage = "";
            });
        }

        public void selectlanguage()
        {
            // With no chosen country it falls back to the device's country, upper-cased in both
            // cases before it is encrypted.
            string country = !string.IsNullOrEmpty(AppGlobal.UserSelectedCountryName) ? AppGlobal.UserSelectedCountryName.ToUpper() : AppGlobal.GetUserCountryName.ToUpper();
            choose("Language", cp => cp.GetNewsLanguages(new List<string> { TextEncryption.Encrypt(country, AppGlobal.GetPassword) }), language =>
            {
                AppGlobal.UserSelectedLanguage = language;
                return Task.CompletedTask;
            });
        }

        private void choose(string title, Func<ClientLorraRo, Task<List<string>>> read, Func<string, Task> chosen)
        {
            FlyoutIsPresented = false;
            if (!AppGlobal.IsInternetAvailable)
            {
                AppGlobal.DisplayAlert("No Internet", "Please connect to the internet and try again.", "Ok", "", AppPathType.AppFile);
                return;
            }
            // The push isn't awaited. The selection callback awaits the handler before it pops the
            // page, so the new AppMainPage is built only after the setting is stored.
            _ = Navigation.PushAsync(new ChoiceList(title, read, async item =>
            {
                await chosen(item);
                await Navigation.PopAsync();
                news.Content = new AppMainPage(AppGlobal.GraphicsServices, AppGlobal.DeviceServices);
            }));
        }

        /// <summary>
        /// The list of the news server's countries or languages to choose from.
        /// </summary>
        private class ChoiceList : LorraRoPage
        {
            public ChoiceList(string title, Func<ClientLorraRo, Task<List<string>>> read, Func<string, Task> chosen)
            {
                Title = title;
                CollectionView list = new CollectionView
                {
                    SelectionMode = SelectionMode.Single,
                    ItemTemplate = new DataTemplate(() =>
                    {
                        Label label = new Label { FontSize = 20, Padding = 10 };
                        label.SetBinding(Label.TextProperty, ".");
                        return label;
                    })
                };
                list.SelectionChanged += async (s, e) =>
                {
                    // Clearing the selection leaves SelectedItem null, so only a real string
                    // choice runs the handler.
                    if (list.SelectedItem is string item)
                        await chosen(item);
                };
                SetPageContent(list);
                // Fetches off the UI thread and sets ItemsSource on the main thread. A null result
                // leaves the list empty.
                _ = Task.Run(async () =>
                {
                    ShowProcessing();
                    List<string> items = await read(new ClientLorraRo());
                    StopProcessing();
                    await MainThread.InvokeOnMainThreadAsync(() => list.ItemsSource = items);
                });
            }
        }
    }
}
