/*
 * Builds the main news page: a title-bar picker of categories, a pull-to-refresh list of news rows
 * mixed with ad rows, bottom tabs and a search popup. The constructor builds the controls,
 * attaches the picker's SelectedIndexChanged handler and calls readcategories. readcategories
 * fills the picker and selects position 0, the handler then calls RetrieveNewsItems, and scrolling
 * near the end calls RetrieveMoreNewsItems for the next page. Network work runs on pool threads,
 * while changes to controls and to newsItems go through MainThread. The fetch methods share
 * offset, nomoreitems, currentsearchstage, searchText and the provider fields, and each picker
 * position indexes both newslinks and defaultcategories.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using LorraRo;
using LorraRo.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace HotNewsUpdates
{
    public class AppMainPage : LorraRo.LorraRoPage
    {
        /// <summary>
        /// Row type bound to newsItems, so one collection carries news and ads in display order.
        /// News rows copy their fields from a fetched NewsItem. Ad rows are created empty, with
        /// IsAd set to true and, when an ad result is left, AdDATA holding that ad's strings.
        /// </summary>
        public class NewsItemC : NewsItem
        {
            public bool IsAd;
            public List<string> AdDATA;
            public ICommand Clicked
            {
                get;
                set;
            }
            public string ImageLocalPath { get; set; } = "";
            /// <summary>
            /// Every row starts as a news row with no ad data; the fetch loops set IsAd and AdDATA
            /// only on the ad rows they insert.
            /// </summary>
            public NewsItemC()
              : base()
            {
                this.IsAd = false;
                this.AdDATA = null;
            }
        }
        /// <summary>
        /// Stage of the broad-search fallback. RetrieveNewsItems starts at And and steps to Or and
        /// then AnyMatch as results run out, and RetrieveMoreNewsItems continues from whichever
        /// stage is current. Each stage maps to the two flag strings at data[3] and data[7] of the
        /// search request: And sends 1 and 1, Or sends 0 and 1, and AnyMatch sends 0 and 0.
        /// </summary>
        private enum Searchstage
        {
            None,
            And,
            AndAllWordsPartialMatch,
            Or,
            AnyMatch
        }
        /// <summary>
        /// Category picker. In publisher mode, position i matches row i of newslinks; in default
        /// mode it matches entry i of defaultcategories.
        /// </summary>
        private Microsoft.Maui.Controls.Picker newsCategories;

        /// <summary>
        /// Category codes, as strings, from GetCurrentNewsCategories. The entry at the picker
        /// position is sent as data[0] of SearchNewsItems and compared with the ad category codes.
        /// </summary>
        private List<string> defaultcategories;
        /// <summary>
        /// Publisher table from GetActiveNewsLinks, one row per category. Each row holds the
        /// encrypted feed settings that newsCategories_SelectedIndexChanged decrypts into TITLE
        /// through RSS_URL.
        /// </summary>
        private DataTable newslinks;
        /// <summary>
        /// Number of items already taken for the current mode and search stage, sent as data[6] so
        /// the server returns the next page. RetrieveNewsItems sets it to the count just added.
        /// RetrieveMoreNewsItems adds to it, resets it to 0 on a stage change, or skips 50 ahead
        /// when a whole page was duplicates.
        /// </summary>
        private int offset;
        /// <summary>
        /// Reload guard. While it is true, RetrieveNewsItems and RetrieveMoreNewsItems both return
        /// at once.
        /// </summary>
        private bool isretrieving;
        /// <summary>
        /// Page-fetch guard. It is set inside the pool task and cleared in that task's finally
        /// block, or just before a recursive call so the call is not refused.
        /// </summary>
        private bool ismoreretrieving;
        private Microsoft.Maui.Controls.RefreshView refreshView;
        private Microsoft.Maui.Controls.CollectionView newsitemslist;
        /// <summary>
        /// Rows shown by newsitemslist. The fetch methods add to it only through MainThread, and
        /// RemoveDuplicate reads it to drop titles already on screen.
        /// </summary>
        public ObservableCollection<NewsItemC> newsItems { get; set; }
        private LorraRoButton search;
        /// <summary>
        /// Spinner placed in the list's EmptyView, so it is visible while newsItems is empty; each
        /// fetch starts and stops it alongside ShowProcessing.
        /// </summary>
        private ProcessingCircleAnimation logoanimation;

        private Searchstage currentsearchstage;

        private string currentNewsProviderID;
        /// <summary>
        /// A non-empty currentNewsProviderName switches both fetch methods from default-category
        /// mode to RSS mode. The search and default branches clear the name, the ID and the logo
        /// file name.
        /// </summary>
        private string currentNewsProviderName;
        private string CurrentNewsProviderWebSite;
        private string CurrentNewsproviderLogoFilename;
        /// <summary>
        /// Text of the active search. When it is non-empty, both fetch methods run in search mode
        /// and the back button returns to the categories. readcategories and
        /// ShowDefaultUserSpecificNewsItems clear it.
        /// </summary>
        private string searchText;
        /// <summary>
        /// Feed settings decrypted from the selected newslinks row: the values for title, content,
        /// publish date, link, image and video that FeedParser receives, and RSS_URL, the address
        /// read by ReadWebResponseStringAsync.
        /// </summary>
        private string TITLE;
        private string CONTENT;
        private string PUBLISHDATE;
        private string LINK;
        private string IMAGEURL;
        private string VIDEOURL;
        private string RSS_URL;

        /// <summary>
        /// While a search is shown, back reloads the categories instead of leaving the page, and
        /// returning true consumes the press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {          
            if (!string.IsNullOrEmpty(searchText))
            {
                readcategories();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Opens the platform share sheet with the app link and a fixed feature text.
        /// Share.RequestAsync is called only on the main thread; from any other thread the method
        /// re-invokes itself through MainThread.
        /// </summary>
        private async void ReferApp()
        {
            if (MainThread.IsMainThread)
            {
                string text = "Hot News " + Environment.NewLine;
                text += "=========" + Environment.NewLine;
                text += "Get all the latest news updates in one place." + Environment.NewLine;
                text += "News in multiple languages for all user convenience." + Environment.NewLine;
                text += "Easy switch to any country for the latest news updates." + Environment.NewLine;
                text += "Easy to share any news link to anyone." + Environment.NewLine;
                text += "Search for any current news for instant updates worldwide." + Environment.NewLine + Environment.NewLine;
                text += "Download App Now... " + Environment.NewLine;
                // Uri and Text both start from AppGlobal.GetActiveWebSiteURL. Text adds two
                // newlines and then the feature lines built above.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = AppGlobal.GetActiveWebSiteURL + "/Products/HotNews/App",
                    Title = "Hot News App",
                    Text = AppGlobal.GetActiveWebSiteURL + "/Products/HotNews\n\n" + text,
                    Subject = "Hot News App"
                });
            }
            else
            {
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    this.ReferApp();
                });
            }
        }

        /// <summary>
        /// Leaves search mode and reloads the default categories for the user's country and
        /// language.
        /// </summary>
        public void ShowDefaultUserSpecificNewsItems()
        {
            searchText = "";
            readcategories();
        }

        /// <summary>
        /// Fills the category picker in one of two modes. With a NewsProviderId it loads that
        /// publisher's table into newslinks; without one it loads the default category codes into
        /// defaultcategories. Either way it stores the provider arguments, clears searchText, the
        /// picker and newsItems, then sets the picker's ItemsSource on the main thread and selects
        /// position 0. That raises SelectedIndexChanged and starts the first news fetch. The work
        /// runs in a pool task that is not awaited, so the method returns before the picker is
        /// filled.
        /// </summary>
        public async void readcategories(string NewsProviderId = "", string NewsProviderName = "", string website = "", string logofilename = "")
        {

            if (!string.IsNullOrEmpty(NewsProviderId))
            {
                // The indicator shown here is stopped in the finally block on every path,
                // including the early return when there is no internet, because a return inside
                // try still runs finally.
                _ = Task.Run(async () =>
                {
                    ShowProcessing();
                    if (logoanimation != null)
                        logoanimation.ShowProcessingAnimation();
                try
                {
                    if (!AppGlobal.IsInternetAvailable)
                    {
                        AppGlobal.DisplayAlert("No Internet", "Please connect to the internet and try again.", "Ok", "", AppPathType.AppFile);
                        return;
                    }
                    // The provider fields are set before the picker fills, because the selection
                    // handler reads currentNewsProviderName to choose RSS mode over
                    // default-category mode.
                    searchText = "";
                    currentNewsProviderID = NewsProviderId;
                    CurrentNewsProviderWebSite = website;
                    CurrentNewsproviderLogoFilename = logofilename;
                    currentNewsProviderName = NewsProviderName;
                    _ = MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        newsCategories.ItemsSource = null;
                        newsItems.Clear();
                    });
                    // The language defaults to ENGLISH when none is chosen. The same string picks
                    // the enum that names the categories below.
                    String CurrentLanguage = string.IsNullOrEmpty(AppGlobal.UserSelectedLanguage) ? "ENGLISH" : AppGlobal.UserSelectedLanguage;
                    LorraRo.ClientLorraRo _cp = new LorraRo.ClientLorraRo();
                    // Request for GetActiveNewsLinks: the plain provider ID followed by the
                    // language, encrypted with AppGlobal.GetPassword.
                    List<string> data = new List<string>
                    {
                    NewsProviderId,
                    LorraRo.TextEncryption.Encrypt(CurrentLanguage,AppGlobal.GetPassword)
                    };
                    // A null result is treated as a server failure.
                    // ChangeToNextAvailableServiceServer is asked for another server and, if it
                    // reports one, the same request is sent once more. Every server call on this
                    // page uses this single-retry pattern.
                    newslinks = await _cp.GetActiveNewsLinks(data);
                    if (newslinks == null)
                    {
                        if (await _cp.ChangeToNextAvailableServiceServer())
                        {
                            newslinks = await _cp.GetActiveNewsLinks(data);
                        }
                    }
                    if (newslinks != null)
                    {
                        if (newslinks.Rows.Count > 0)
                        {
                            List<string> categoryitems = new List<string>();
                            // The rows are walked over a ToArray snapshot, so removing a row
                            // inside the loop does not disturb the enumeration.
                            foreach (System.Data.DataRow item in newslinks.Rows.Cast<System.Data.DataRow>().ToArray())
                            {
                                // Rows with a null NEWSCATEGORY are dropped from newslinks, so
                                // picker positions stay in step with its row indexes, which other
                                // code indexes by picker position.
                                if (item[item.Table.Columns["NEWSCATEGORY"].Ordinal] != DBNull.Value)
                                {
                                    // Each code is converted with Convert.ToInt16 and cast to the
                                    // enum for the current language, and the member name becomes
                                    // the picker text; ENGLISH and any unlisted language use
                                    // NewsCategory. A code with no enum member still casts and
                                    // prints as its number, for example 99 becomes "99". A
                                    // non-numeric code throws, and the empty catch absorbs it
                                    // before the picker is set.
                                    if (CurrentLanguage == "HINDI")
                                        categoryitems.Add(((NewsCategory_Hindi)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "PUNJABI")
                                        categoryitems.Add(((NewsCategory_Punjabi)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "MARATHI")
                                        categoryitems.Add(((NewsCategory_Marathi)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "BENGALI")
                                        categoryitems.Add(((NewsCategory_Bengali)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "GUJARATI")
                                        categoryitems.Add(((NewsCategory_Gujarati)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "TAMIL")
                                        categoryitems.Add(((NewsCategory_Tamil)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "FRENCH")
                                        categoryitems.Add(((NewsCategory_French)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "KANNADA")
                                        categoryitems.Add(((NewsCategory_Kannada)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "RUSSIAN")
                                        categoryitems.Add(((NewsCategory_Russian)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "TELUGU")
                                        categoryitems.Add(((NewsCategory_Telugu)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "DANISH")
                                        categoryitems.Add(((NewsCategory_Danish)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "CHINESE_TRADITIONAL")
                                        categoryitems.Add(((NewsCategory_ChineseTraditional)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "CHINESE_SIMPLIFIED")
                                        categoryitems.Add(((NewsCategory_ChineseSimplified)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "JAPANESE")
                                        categoryitems.Add(((NewsCategory_Japanese)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "SINHALA")
                                        categoryitems.Add(((NewsCategory_Sinhala)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "SWAHILI")
                                        categoryitems.Add(((NewsCategory_Swahili)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "FINNISH")
                                        categoryitems.Add(((NewsCategory_Finnish)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "HUNGARIAN")
                                        categoryitems.Add(((NewsCategory_Hungarian)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "DUTCH")
                                        categoryitems.Add(((NewsCategory_Dutch)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "FILIPINO")
                                        categoryitems.Add(((NewsCategory_Filipino)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "NEPALI")
                                        categoryitems.Add(((NewsCategory_Nepali)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "ROMANIAN")
                                        categoryitems.Add(((NewsCategory_Romanian)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "PORTUGUESE")
                                        categoryitems.Add(((NewsCategory_Portuguese)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "ITALIAN")
                                        categoryitems.Add(((NewsCategory_Italian)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else if (CurrentLanguage == "SPANISH")
                                        categoryitems.Add(((NewsCategory_Spanish)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                    else
                                        categoryitems.Add(((NewsCategory)Convert.ToInt16(item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString())).ToString());
                                }
                                else
                                    newslinks.Rows.Remove(item);
                            }
                            // Only a real change of SelectedIndex raises SelectedIndexChanged,
                            // which is what launches the fetch for the first category.
                            _ = MainThread.InvokeOnMainThreadAsync(() =>
                            {
                                newsCategories.ItemsSource = categoryitems.ToArray();
                                if (newsCategories.Items.Count > 0)
                                {
                                    if (newsCategories.SelectedIndex != 0)
                                        newsCategories.SelectedIndex = 0;
                                }
                            });
                        }
                        else
                        {
                            // A table with no rows, or a null table after the retry, ends with an
                            // alert titled with the publisher name, and the picker stays cleared.
                            AppGlobal.DisplayAlert(currentNewsProviderName, "There is no category currently available from selected news publisher.", "Ok", "", AppPathType.AppFile);
                        }
                    }
                    else
                    {
                        AppGlobal.DisplayAlert(currentNewsProviderName, "Unable to retrieve list of news categories from selected news publisher.", "Ok", "", AppPathType.AppFile);
                    }
                }
                catch { }
                finally
                {
                    this.StopProcessing(); if (logoanimation != null) logoanimation.StopProcessingAnimation();
                }
                });
            }
            else
            {
                // Default mode: categories for the selected country, or the detected one when none
                // is selected, in the current language.
                _ = Task.Run(async () =>
                {
                    ShowProcessing();
                    if (logoanimation != null)
                        logoanimation.ShowProcessingAnimation();
                try
                {
                    if (!AppGlobal.IsInternetAvailable)
                    {
                        AppGlobal.DisplayAlert("No Internet", "Please connect to the internet and try again.", "Ok", "", AppPathType.AppFile);
                        return;
                    }
                    searchText = "";
                    currentNewsProviderID = NewsProviderId;
                    CurrentNewsProviderWebSite = website;
                    CurrentNewsproviderLogoFilename = logofilename;
                    currentNewsProviderName = NewsProviderName;

                    _ = MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        newsCategories.ItemsSource = null;
                        newsItems.Clear();
                    });
                    String CurrentLanguage = string.IsNullOrEmpty(AppGlobal.UserSelectedLanguage) ? "ENGLISH" : AppGlobal.UserSelectedLanguage;
                    LorraRo.ClientLorraRo _cp = new LorraRo.ClientLorraRo();
                    // Request for GetCurrentNewsCategories: the upper-cased country name and the
                    // language, both encrypted with AppGlobal.GetPassword.
                    List<string> data = new List<string>
                    {
                    LorraRo.TextEncryption.Encrypt(!string.IsNullOrEmpty(AppGlobal.UserSelectedCountryName) ? AppGlobal.UserSelectedCountryName.ToUpper() : AppGlobal.GetUserCountryName.ToUpper(), AppGlobal.GetPassword), LorraRo.TextEncryption.Encrypt(CurrentLanguage, AppGlobal.GetPassword)
                    };
                    // An empty language counts as English here, as in the fetch methods.
                    if (AppGlobal.UserSelectedCountryName == "INDIA" && CurrentLanguage != "ENGLISH")
                    {
                        // For INDIA with a language other than English, the client is pointed at
                        // the LorraRoServers.TAMILNADU server before the request. The fetch
                        // methods make the same switch for their default-category requests.
                        _cp.SwitchServer(LorraRoServers.TAMILNADU);
                    }

                    defaultcategories = await _cp.GetCurrentNewsCategories(data);
                    if (defaultcategories == null)
                    { 
                        if (await _cp.ChangeToNextAvailableServiceServer())
                        {
                            defaultcategories = await _cp.GetCurrentNewsCategories(data);
                        }
                    }
                    if (defaultcategories != null)
                    {
                        if (defaultcategories.Count > 0)
                        {
                            List<string> categoryitems = new List<string>();
                            // Each code becomes a picker name through the same language-to-enum
                            // choice as the publisher branch. defaultcategories keeps the raw
                            // codes, so picker position i still maps to defaultcategories[i].
                            foreach (String item in defaultcategories)
                            {
                                if (CurrentLanguage == "HINDI")
                                    categoryitems.Add(((NewsCategory_Hindi)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "PUNJABI")
                                    categoryitems.Add(((NewsCategory_Punjabi)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "MARATHI")
                                    categoryitems.Add(((NewsCategory_Marathi)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "BENGALI")
                                    categoryitems.Add(((NewsCategory_Bengali)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "GUJARATI")
                                    categoryitems.Add(((NewsCategory_Gujarati)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "TAMIL")
                                    categoryitems.Add(((NewsCategory_Tamil)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "FRENCH")
                                    categoryitems.Add(((NewsCategory_French)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "KANNADA")
                                    categoryitems.Add(((NewsCategory_Kannada)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "RUSSIAN")
                                    categoryitems.Add(((NewsCategory_Russian)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "TELUGU")
                                    categoryitems.Add(((NewsCategory_Telugu)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "DANISH")
                                    categoryitems.Add(((NewsCategory_Danish)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "CHINESE_TRADITIONAL")
                                    categoryitems.Add(((NewsCategory_ChineseTraditional)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "CHINESE_SIMPLIFIED")
                                    categoryitems.Add(((NewsCategory_ChineseSimplified)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "JAPANESE")
                                    categoryitems.Add(((NewsCategory_Japanese)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "SINHALA")
                                    categoryitems.Add(((NewsCategory_Sinhala)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "SWAHILI")
                                    categoryitems.Add(((NewsCategory_Swahili)Convert.ToInt16(item)).ToString());
                            else if (CurrentLanguage == "FINNISH")
                                categoryitems.Add(((NewsCategory_Finnish)Convert.ToInt16(item)).ToString());
                            else if (CurrentLanguage == "HUNGARIAN")
                                categoryitems.Add(((NewsCategory_Hungarian)Convert.ToInt16(item)).ToString());
                            else if (CurrentLanguage == "DUTCH")
                                categoryitems.Add(((NewsCategory_Dutch)Convert.ToInt16(item)).ToString());
                            else if (CurrentLanguage == "FILIPINO")
                                    categoryitems.Add(((NewsCategory_Filipino)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "NEPALI")
                                    categoryitems.Add(((NewsCategory_Nepali)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "ROMANIAN")
                                    categoryitems.Add(((NewsCategory_Romanian)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "PORTUGUESE")
                                    categoryitems.Add(((NewsCategory_Portuguese)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "ITALIAN")
                                    categoryitems.Add(((NewsCategory_Italian)Convert.ToInt16(item)).ToString());
                                else if (CurrentLanguage == "SPANISH")
                                    categoryitems.Add(((NewsCategory_Spanish)Convert.ToInt16(item)).ToString());
                                else
                                    categoryitems.Add(((NewsCategory)Convert.ToInt16(item)).ToString());
                            }
                            if (categoryitems.Count > 0)
                            {
                                _ = MainThread.InvokeOnMainThreadAsync(() =>
                                {
                                    newsCategories.ItemsSource = categoryitems.ToArray();
                                    if (newsCategories.Items.Count > 0)
                                    {
                                        if (newsCategories.SelectedIndex != 0)
                                            newsCategories.SelectedIndex = 0;
                                    }
                                });
                            }
                        }
                        else
                        {
                            // An empty list, or a null result after the retry, opens the Shell
                            // flyout and stops the indicator instead of raising an alert.
                            _ = MainThread.InvokeOnMainThreadAsync(async () =>
                            {
                                Shell.Current.FlyoutIsPresented = true;
                                this.StopProcessing();
                            });
                        }
                    }
                    else
                    {
                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            Shell.Current.FlyoutIsPresented = true;
                            this.StopProcessing();
                        });
                    }
                }
                catch (Exception ex) { }
                finally
                {
                    this.StopProcessing(); if (logoanimation != null) logoanimation.StopProcessingAnimation();
                }
                });
            }
        }
        /// <summary>
        /// Reloads the list from offset 0 for one of three modes: a broad search when searchText is
        /// set, an RSS feed when a publisher is chosen, or otherwise the selected default category.
        /// It runs on a pool thread. isretrieving is set before Task.Run, so a second call while
        /// one runs returns at once.
        /// </summary>
        internal async void RetrieveNewsItems()
        {

            if (isretrieving)
                return;
            isretrieving = true;
            _ = Task.Run(async () =>
            {
                // _news holds the sorted, de-duplicated results, and news holds the raw list from
                // the server or the feed parser.
                List<LorraRo.Models.NewsItem> _news = null;
                try
                {
                    if (!AppGlobal.IsInternetAvailable)
                    {
                        AppGlobal.DisplayAlert("No Internet", "Please connect to the internet and try again.", "Ok", "", AppPathType.AppFile);
                    }
                    if (logoanimation != null)
                        logoanimation.ShowProcessingAnimation();
                    ShowProcessing();
                    // This call is awaited, so the list is cleared and offset, nomoreitems and
                    // currentsearchstage are reset before any new row is added. Clearing
                    // nomoreitems lets paging resume in the new mode.
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    { nomoreitems = false;
                        offset = 0;
                        newsItems.Clear();

                        currentsearchstage = Searchstage.None;
                    });
                    IList<LorraRo.Models.NewsItem> news = null;
                    LorraRo.ClientLorraRo cp = new LorraRo.ClientLorraRo();
                    List<string> data;
                    if (!string.IsNullOrEmpty(searchText))
                    {
                        CurrentNewsproviderLogoFilename = "";
                        currentNewsProviderName = "";
                        currentNewsProviderID = "";
                        // Broad-search request: [0] the filtered search text, encrypted; [1] "1";
                        // [2] "0"; [3] the first stage flag; [4] page size 50; [5] the selected
                        // country, encrypted; [6] offset; [7] the second stage flag. The first
                        // call sends both flags as 1 for the And stage.
                        data = new List<string>();
                        data.Add(LorraRo.TextEncryption.Encrypt(filtersearch(searchText), AppGlobal.GetPassword));
                        data.Add("1");
                        data.Add("0");
                        data.Add("1");
                        data.Add("50");
                        data.Add(LorraRo.TextEncryption.Encrypt(AppGlobal.UserSelectedCountryName, AppGlobal.GetPassword));
                        data.Add(offset.ToString());
                        data.Add("1");
                        currentsearchstage = Searchstage.And;
                        news = await cp.NewsItemsBroadSearch(data);
                            if (news == null)
                            {
                                if (await cp.ChangeToNextAvailableServiceServer())
                                {
                                    news = await cp.NewsItemsBroadSearch(data);
                                }
                            }
                            else if (news.Count == 0)
                            {
                                data[3] = "1";
                                data[7] = "0";
                                news = await cp.NewsItemsBroadSearch(data);
                                if (news == null)
                                {
                                    if (await cp.ChangeToNextAvailableServiceServer())
                                    {
                                        news = await cp.NewsItemsBroadSearch(data);
                                    }
                                }
                                else if (news.Count == 0)
                                {
                                    data[3] = "0";
                                    data[7] = "1";
                                    currentsearchstage = Searchstage.Or;
                                    news = await cp.NewsItemsBroadSearch(data);
                                    if (news == null)
                                    {
                                        if (await cp.ChangeToNextAvailableServiceServer())
                                        {
                                            news = await cp.NewsItemsBroadSearch(data);
                                        }
                                    }
                                    else if (news.Count == 0)
                                    {
                                        data[7] = "0";
                                        currentsearchstage = Searchstage.AnyMatch;
                                        news = await cp.NewsItemsBroadSearch(data);
                                        if (news == null)
                                        {
                                            if (await cp.ChangeToNextAvailableServiceServer())
                                            {
                                                news = await cp.NewsItemsBroadSearch(data);
                                            }
                                        }
                                        else
                                        {
                                            if (await cp.ChangeToNextAvailableServiceServer())
                                            {
                                                news = await cp.NewsItemsBroadSearch(data);
                                            }
                                        }
                                    }
                                }
                            }
                            // Results are sorted newest first by sort. An empty final result also
                            // sets nomoreitems, so scrolling does not request more.
                            if (news != null)
                            {
                                if (news.Count == 0)
                                {
                                    AppGlobal.DisplayAlert("Search Result", "No news update found.", "Ok", "", AppPathType.AppFile);
                                    nomoreitems = true;
                                }
                                _news = sort(news);                                
                            }
                            else
                            {
                                AppGlobal.DisplayAlert("Search Result", "No news update found.", "Ok", "", AppPathType.AppFile);
                                nomoreitems = true;
                            }
                    }
                    else if (!string.IsNullOrEmpty(currentNewsProviderName))
                    {
                        // RSS mode: the whole feed at RSS_URL is fetched and parsed in one call,
                        // so this mode has no paging.
                        string responseofpage = await cp.ReadWebResponseStringAsync(RSS_URL, LorraRo.LorraRo_FileTypes.HOTNEWS);
                        if (!string.IsNullOrEmpty(responseofpage))
                        {
                            // A reply equal to "-11" sets nomoreitems, raises the "Unable to
                            // retrieve" alert and returns. The return still runs finally, which
                            // releases isretrieving and the refresh spinner.
                            if (responseofpage == "-11")
                            {
                                nomoreitems = true;
                                AppGlobal.DisplayAlert(currentNewsProviderName, "Unable to retrieve the latest updates.", "Ok", "", AppPathType.AppFile);
                                return;
                            }
                            HotNewsUpdates.AppFunctionalClasses.FeedParser feedParser = new HotNewsUpdates.AppFunctionalClasses.FeedParser(TITLE, CONTENT, PUBLISHDATE, LINK, IMAGEURL, VIDEOURL, RSS_URL);
                            // Read the RSS XML, 'item' is defining a node in the RSS
                            news = await feedParser.ParseRssAdvanced(responseofpage, "item");
                            if (news != null)
                            {
                                if (news.Count > 0)
                                {
                                    _news = sort(news);
                                    // nomoreitems is set even on success because the feed has no
                                    // further pages, so RetrieveMoreNewsItems returns at its first
                                    // check.
                                    nomoreitems = true;
                                }
                                else
                                {
                                    AppGlobal.DisplayAlert(currentNewsProviderName, "No news update available.", "Ok", "", AppPathType.AppFile);
                                    return;
                                }
                            }
                            else
                            {
                                nomoreitems = true;
                                AppGlobal.DisplayAlert(currentNewsProviderName, "No news update retrieved.", "Ok", "", AppPathType.AppFile);
                                return;
                            }
                        }
                    }
                    else
                    {
                        CurrentNewsproviderLogoFilename = "";
                        currentNewsProviderName = "";
                        currentNewsProviderID = "";
                        // With no picker selection there is no category code to send, so paging
                        // stops and the method leaves through finally.
                        if (newsCategories.SelectedIndex == -1)
                        {
                            nomoreitems = true;
                            return;
                        }
                        // The category code comes from defaultcategories at the picker position.
                        // data[5] carries the selected country or, if that is empty, the detected
                        // one; data[7] carries the language, with ENGLISH as the default.
                        data = new List<string>();
                        data.Add(defaultcategories[newsCategories.SelectedIndex]); //data[0]
                        data.Add("");//data[1]
                        data.Add("1");//data[2]
                        data.Add("0");//data[3]
                        data.Add("50");//data[4]
                        data.Add(LorraRo.TextEncryption.Encrypt(!string.IsNullOrEmpty(AppGlobal.UserSelectedCountryName) ? AppGlobal.UserSelectedCountryName : AppGlobal.GetUserCountryName, AppGlobal.GetPassword));//data[5]
                        data.Add(offset.ToString());//data[6]
                        data.Add(LorraRo.TextEncryption.Encrypt(!string.IsNullOrEmpty(AppGlobal.UserSelectedLanguage) ? AppGlobal.UserSelectedLanguage : "ENGLISH", AppGlobal.GetPassword));//data[7]
                        data.Add("0");//data[8]
                        if (AppGlobal.UserSelectedCountryName == "INDIA")
                        {
                            if ((!string.IsNullOrEmpty(AppGlobal.UserSelectedLanguage) ? AppGlobal.UserSelectedLanguage : "ENGLISH") != "ENGLISH")
                            {
                                cp.SwitchServer(LorraRoServers.TAMILNADU);
                            }
                        }
                        // Unlike the search branch, an empty list here triggers the server change
                        // and a second request, just as a null result does.
                        news = await cp.SearchNewsItems(data);
                        if (news == null)
                        {
                            if (await cp.ChangeToNextAvailableServiceServer())
                            {
                                news = await cp.SearchNewsItems(data);
                            }
                        }
                        else if (news.Count == 0)
                        {
                            if (await cp.ChangeToNextAvailableServiceServer())
                            {
                                news = await cp.SearchNewsItems(data);
                            }
                        }
                        if (news != null)
                        {
                            if (news.Count > 0)
                            {
                                _news = sort(news);
                            }
                            else
                            {
                                nomoreitems = true;
                            }
                        }
                        else
                        {
                            nomoreitems = true;
                        }
                    }
                    if (news != null)
                    {
                        // sort can leave a repeated title when the newer copy was inserted ahead
                        // of the older one. This pass keeps the first row of each title and
                        // removes later ones, advancing j only when nothing was removed.
                        for (int i = 0; i < _news.Count(); i++)
                        {
                            int j = i + 1;
                            while (j < _news.Count())
                            {
                                if (_news[i].Title == _news[j].Title)
                                {
                                    _news.RemoveAt(j);
                                }
                                else
                                {
                                    j++;
                                }
                            }
                        }

                        // Ad request: [0] empty; [1] device ID, encrypted; [2] the encrypted user
                        // country or, if that is empty, the value AppDatabase returns; [3] product
                        // ID; [4] device access medium; [5] a code list chosen by category; [6]
                        // region; [7] city; [8] 0 for portrait and 1 otherwise.
                        LorraRo.AppDatabase _db = new LorraRo.AppDatabase();
                        List<List<string>> adresult = null;

                        data = new List<string>();
                        data.Add("");
                        data.Add(LorraRo.TextEncryption.Encrypt(AppGlobal.GetDeviceID(), AppGlobal.GetPassword));
                        if (!String.IsNullOrEmpty(AppGlobal.GetUserCountryName))
                        {
                            data.Add(LorraRo.TextEncryption.Encrypt(AppGlobal.GetUserCountryName, AppGlobal.GetPassword));
                        }
                        else
                        {
                            data.Add(await _db.GetUserCountryName(false));
                        }
                        data.Add(AppGlobal.GetProductID());
                        data.Add(AppGlobal.GetUserDeviceAccessMedium().ToString());
                        // In RSS mode the category code is read from the newslinks row at the
                        // picker position. In default mode it comes from defaultcategories after a
                        // bounds check, and a search sends an empty list. A code outside the
                        // listed groups also sends an empty list.
                        if (string.IsNullOrEmpty(searchText) && !(string.IsNullOrEmpty(currentNewsProviderName)))
                        {
                            if (newsCategories.SelectedIndex != -1)
                            {
                                System.Data.DataRow item = newslinks.Rows[newsCategories.SelectedIndex];
                                String category = item[item.Table.Columns["NEWSCATEGORY"].Ordinal] != DBNull.Value ? item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString() : "";
                                if (category == "7" || category == "45")
                                    data.Add("27,1,3,2,18,26");
                                else if (category == "12" || category == "50" || category == "8" || category == "21" || category == "22" || category == "23" || category == "24" || category == "4" || category == "14" || category == "42")
                                    data.Add("27,4,5,8,19,15,17,26,9,10");
                                else if (category == "13" || category == "51" || category == "8")
                                    data.Add("27,14,6,10,26,25");
                                else if (category == "5" || category == "26" || category == "11")
                                    data.Add("27,21,7,23,17,26");
                                else
                                    data.Add("");
                            }
                            else
                                data.Add("");
                        }
                        else if (string.IsNullOrEmpty(searchText))
                        {
                            if (newsCategories.SelectedIndex != -1 && defaultcategories.Count > 0 && defaultcategories.Count > newsCategories.SelectedIndex)
                            {
                                String category = defaultcategories[newsCategories.SelectedIndex];
                                if (category == "7" || category == "45")
                                    data.Add("27,1,3,2,18,26");
                                else if (category == "12" || category == "50" || category == "8" || category == "21" || category == "22" || category == "23" || category == "24" || category == "4" || category == "14" || category == "42")
                                    data.Add("27,4,5,8,19,15,17,26,9,10");
                                else if (category == "13" || category == "51" || category == "8")
                                    data.Add("27,14,6,10,26,25");
                                else if (category == "5" || category == "26" || category == "11")
                                    data.Add("27,21,7,23,17,26");
                                else
                                    data.Add("");
                            }
                            else
                                data.Add("");
                        }
                        else
                            data.Add("");

                        data.Add(await _db.GetUserRegionName(false));
                        data.Add(await _db.GetUserCityName(false));
                        data.Add(AppGlobal.ScreenDisplayOrientation == Microsoft.Maui.Devices.DisplayOrientation.Portrait ? "0" : "1");
                        LorraRo.ClientLorraRo principestarsclient = new LorraRo.ClientLorraRo();
                        // Ads are requested only when enabled: ten when at least 45 rows will be
                        // listed, five when at least 20. For example, 50 rows give ten ad slots
                        // and ten ads, and 23 rows give four slots and five ads. 12 rows give two
                        // slots and no request, so those ad rows keep null AdDATA.
                        if (AppGlobal.LorraRoAdvertisementStatus)
                        {
                            if (_news.Count >= 45)
                                adresult = await principestarsclient.GetLorraRoTenAdvertisements(data);
                            else if (_news.Count >= 20)
                                adresult = await principestarsclient.GetLorraRoFiveAdvertisements(data);
                        }
                        int adsadded = 0;
                        int displayedcount = 0;
                        if (logoanimation != null)
                            logoanimation.StopProcessingAnimation();
                        // Rows are built on the pool thread and each is added with an awaited
                        // main-thread call. displayedcount, read inside the lambda, therefore
                        // still holds this row's index when the ad check runs.
                        while (displayedcount < _news.Count)
                        {
                            LorraRo.Models.NewsItem newsitem = _news[displayedcount];
                            NewsItemC listitem = new NewsItemC();
                            listitem.Content = newsitem.Content;
                            listitem.description = newsitem.description;
                            listitem.FeedType = newsitem.FeedType;
                            listitem.ID = newsitem.ID;
                            listitem.ImageUrl = newsitem.ImageUrl;
                            listitem.Link = newsitem.Link;
                            // Server results have their PublishDate converted with ToLocalTime;
                            // RSS dates are kept as parsed.
                            listitem.PublishDate = string.IsNullOrEmpty(currentNewsProviderName) ? newsitem.PublishDate.ToLocalTime() : newsitem.PublishDate;
                            listitem.Title = newsitem.Title;
                            listitem.VideoUrl = newsitem.VideoUrl;
                            // An item without its own logo or provider name takes the current
                            // publisher's. Those values are empty outside RSS mode.
                            listitem.LOGOFILENAME = !string.IsNullOrEmpty(newsitem.LOGOFILENAME) ? newsitem.LOGOFILENAME : CurrentNewsproviderLogoFilename;
                            listitem.PROVIDERNAME = !string.IsNullOrEmpty(newsitem.PROVIDERNAME) ? newsitem.PROVIDERNAME : currentNewsProviderName;
                            listitem.ImageLocalPath = "";
                            await MainThread.InvokeOnMainThreadAsync<bool>(async () =>
                            {
                                newsItems.Add(listitem);
                                // An ad row follows every fifth news row, at index 4, 9, 14 and so
                                // on. Ads from adresult are handed out in order, and once they run
                                // out the remaining ad rows keep null AdDATA.
                                if (displayedcount % 5 == 4 && AppGlobal.LorraRoAdvertisementStatus)
                                {
                                    NewsItemC aditem = new NewsItemC();
                                    aditem.IsAd = true;
                                    if (adresult != null)
                                    {
                                        if (adresult.Count > adsadded)
                                        {
                                            aditem.AdDATA = adresult[adsadded++];
                                        }
                                    }
                                    newsItems.Add(aditem);
                                }
                                return true;
                            });
                            displayedcount++;
                        }
                        // offset becomes the number of rows just added. That count is taken after
                        // duplicate removal, so it may be below the 50 requested.
                        offset = displayedcount;
                        // When a search produced five items or fewer, the next stage is fetched at
                        // once so the list does not stay nearly empty. isretrieving is cleared
                        // first so that call is not refused.
                        if (offset <= 5 && !String.IsNullOrEmpty(searchText))
                        {
                            if (currentsearchstage == Searchstage.And || currentsearchstage== Searchstage.Or)
                            {
                                isretrieving = false;
                                RetrieveMoreNewsItems();
                            }
                        }
                    }
                }
                catch { }
                finally
                {
                    // finally runs for every return above, so the reload guard and the
                    // pull-to-refresh spinner are released on every path.
                    isretrieving = false;
                    _ = MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        refreshView.IsRefreshing = false;
                    });
                    this.StopProcessing(); if (logoanimation != null) logoanimation.StopProcessingAnimation();
                }
            });
        }
        /// <summary>
        /// Set when the current mode has no further page: RSS after one load, a default or search
        /// request that returned nothing, or the AnyMatch stage running short. RetrieveNewsItems
        /// clears it at the start of each reload.
        /// </summary>
        private bool nomoreitems;
        /// <summary>
        /// Appends the next page for the current mode when the list nears its end. It returns at
        /// once when paging has ended or either fetch is running; otherwise it works in a pool task
        /// that is not awaited. The task builds the request from offset and currentsearchstage,
        /// drops titles already shown, adds news and ad rows, and advances offset. In search mode
        /// it may move to the next stage, and when a page is all duplicates it calls itself again.
        /// </summary>
        internal async void RetrieveMoreNewsItems()
        {

            if (nomoreitems)
                return;
            if (isretrieving)
                return;
            if (ismoreretrieving)
                return;
            Task.Run(async () =>
            {
                List<LorraRo.Models.NewsItem> _news = null;
                ismoreretrieving = true;
                try
                {
                    if (!AppGlobal.IsInternetAvailable)
                    {
                        AppGlobal.DisplayAlert("No Internet", "Please connect to the internet and try again.", "Ok", "", AppPathType.AppFile);
                    }
                ShowProcessing();
                IList<LorraRo.Models.NewsItem> news = null;
                    LorraRo.ClientLorraRo cp = new LorraRo.ClientLorraRo();
                    List<string> data;
                if (!string.IsNullOrEmpty(searchText))
                {
                    CurrentNewsproviderLogoFilename = "";
                    currentNewsProviderName = "";
                    currentNewsProviderID = "";
                    // A previous page under 50 means the current stage is used up, so the stage
                    // moves on and offset restarts at 0 before the request is built. For example,
                    // an And search that listed 12 rows leaves offset at 12, so this call asks for
                    // Or results from offset 0. From AnyMatch it sets nomoreitems and stops. With
                    // offset at 50 or more, the same stage continues from that offset.
                    if (offset < 50)
                    {
                        if (currentsearchstage == Searchstage.And)
                        {
                            currentsearchstage = Searchstage.Or;
                            offset = 0;
                        }
                        else if (currentsearchstage == Searchstage.Or)
                        {
                            currentsearchstage = Searchstage.AnyMatch;
                            offset = 0;
                        }
                        else if (currentsearchstage == Searchstage.AnyMatch)
                        {
                            nomoreitems = true;
                            ismoreretrieving = false;
                            this.StopProcessing();
                            return;
                        }
                    }
                    // Same eight-field request as in RetrieveNewsItems. The flags at [3] and [7]
                    // follow the stage mapping described on Searchstage.
                    data = new List<string>();
                        data.Add(LorraRo.TextEncryption.Encrypt(filtersearch(searchText), AppGlobal.GetPassword));

                        data.Add("1");

                        data.Add("0");

                        if (currentsearchstage == Searchstage.And)
                            data.Add("1");
                        else
                            data.Add("0");

                        data.Add("50");
                        data.Add(LorraRo.TextEncryption.Encrypt(AppGlobal.UserSelectedCountryName, AppGlobal.GetPassword));
                        data.Add(offset.ToString());
                        if (currentsearchstage == Searchstage.And || currentsearchstage == Searchstage.Or)
                            data.Add("1");
                        else
                            data.Add("0");
                        news = await cp.NewsItemsBroadSearch(data);
                        if (news == null)
                        {
                            if (await cp.ChangeToNextAvailableServiceServer())
                            {
                                news = await cp.NewsItemsBroadSearch(data);
                            }
                        }
                        else if (news.Count == 0)
                        {
                            if (currentsearchstage == Searchstage.And)
                            {
                                data[3] = "0";
                            data[6] = "0";
                            offset = 0;
                                currentsearchstage = Searchstage.Or;
                                news = await cp.NewsItemsBroadSearch(data);
                                if (news == null)
                                {
                                    if (await cp.ChangeToNextAvailableServiceServer())
                                    {
                                        news = await cp.NewsItemsBroadSearch(data);
                                    }
                                }
                                else if (news.Count == 0)
                                {
                                    data[7] = "0";
                                    data[6] = "0";
                                    offset = 0;
                                    currentsearchstage = Searchstage.AnyMatch;
                                    news = await cp.NewsItemsBroadSearch(data);
                                    if (news == null)
                                    {
                                        if (await cp.ChangeToNextAvailableServiceServer())
                                        {
                                            news = await cp.NewsItemsBroadSearch(data);
                                        }
                                    }
                                    else
                                    {
                                        if (await cp.ChangeToNextAvailableServiceServer())
                                        {
                                            news = await cp.NewsItemsBroadSearch(data);
                                        }
                                    }
                                }
                            }
                            else if (currentsearchstage == Searchstage.Or)
                            {
                                data[7] = "0";
                            data[6] = "0";
                            offset = 0;
                                currentsearchstage = Searchstage.AnyMatch;
                                news = await cp.NewsItemsBroadSearch(data);
                                if (news == null)
                                {
                                    if (await cp.ChangeToNextAvailableServiceServer())
                                    {
                                        news = await cp.NewsItemsBroadSearch(data);
                                    }
                                }
                                else
                                {
                                    if (await cp.ChangeToNextAvailableServiceServer())
                                    {
                                        news = await cp.NewsItemsBroadSearch(data);
                                    }
                                }
                            }
                            else
                            {
                                if (await cp.ChangeToNextAvailableServiceServer())
                                {
                                    news = await cp.NewsItemsBroadSearch(data);
                                }
                            }
                        }
                    // A page shorter than 50 under AnyMatch is treated as the last one, so
                    // nomoreitems is set. An empty or null result also ends paging.
                    if (news != null)
                    {
                        if (news.Count > 0)
                        {
                            _news = sort(news);
                            if (currentsearchstage == Searchstage.AnyMatch && news.Count() < 50)
                            {
                                nomoreitems = true;
                            }
                        }
                        else
                        {
                            nomoreitems = true;
                            return;
                        }
                    }
                    else
                    {
                        nomoreitems = true;
                        return;
                    }
                }
                else if (!string.IsNullOrEmpty(currentNewsProviderName))
                {
                    // RSS mode fetches and parses the whole feed again; RemoveDuplicate below
                    // drops the rows already listed.
                    string responseofpage = await cp.ReadWebResponseStringAsync(RSS_URL, LorraRo.LorraRo_FileTypes.HOTNEWS);
                    if (!string.IsNullOrEmpty(responseofpage))
                    {
                        if (responseofpage == "-11")
                        {
                            AppGlobal.DisplayAlert(currentNewsProviderName, "Unable to retrieve latest news items.", "Ok", "", AppPathType.AppFile);
                            return;
                        }
                        HotNewsUpdates.AppFunctionalClasses.FeedParser feedParser = new HotNewsUpdates.AppFunctionalClasses.FeedParser(TITLE, CONTENT, PUBLISHDATE, LINK, IMAGEURL, VIDEOURL, RSS_URL);
                        // Read the RSS XML, 'item' is defining a node in the RSS
                        news = await feedParser.ParseRssAdvanced(responseofpage, "item");
                        if (news != null)
                        {
                            _news = sort(news);
                        }
                        else
                        {
                            AppGlobal.DisplayAlert(currentNewsProviderName, "No news items retrieved.", "Ok", "", AppPathType.AppFile);
                            return;
                        }                        
                    }
                }
                else
                {
                        // The default-category request matches the one in RetrieveNewsItems,
                        // except that data[6] carries the running offset.
                        if (newsCategories.SelectedIndex == -1)
                            return;
                        CurrentNewsproviderLogoFilename = "";
                        currentNewsProviderName = "";
                        currentNewsProviderID = "";
                        data = new List<string>();
                        data.Add(defaultcategories[newsCategories.SelectedIndex]);//data[0] 
                        data.Add("");//data[1]
                        data.Add("1");//data[2]
                        data.Add("0");//data[3]
                        data.Add("50");//data[4]
                        data.Add(LorraRo.TextEncryption.Encrypt(!string.IsNullOrEmpty(AppGlobal.UserSelectedCountryName) ? AppGlobal.UserSelectedCountryName : AppGlobal.GetUserCountryName, AppGlobal.GetPassword));//data[5]
                        data.Add(offset.ToString());//data[6]
                        data.Add(LorraRo.TextEncryption.Encrypt(!string.IsNullOrEmpty(AppGlobal.UserSelectedLanguage) ? AppGlobal.UserSelectedLanguage : "ENGLISH", AppGlobal.GetPassword));//data[7]
                        data.Add("0");//data[8]
                        if (AppGlobal.UserSelectedCountryName == "INDIA")
                        {
                            if ((!string.IsNullOrEmpty(AppGlobal.UserSelectedLanguage) ? AppGlobal.UserSelectedLanguage : "ENGLISH") != "ENGLISH")
                            {
                                cp.SwitchServer(LorraRoServers.TAMILNADU);
                            }
                        }
                        news = await cp.SearchNewsItems(data);
                        if (news == null)
                        {
                            if (await cp.ChangeToNextAvailableServiceServer())
                            {
                                news = await cp.SearchNewsItems(data);
                            }
                        }
                        else if (news.Count == 0)
                        {
                            if (await cp.ChangeToNextAvailableServiceServer())
                            {
                                news = await cp.SearchNewsItems(data);
                            }
                        }
                        if (news != null)
                        {
                            if (news.Count > 0)
                            {
                                _news = sort(news);
                            }
                            else
                            {
                                nomoreitems = true;
                                return;
                            }
                        }
                        else
                        {
                            nomoreitems = true;
                            return;
                        }
                    }
                    if (_news != null)
                    {
                        if (_news.Count==0 && string.IsNullOrEmpty(searchText))
                        {
                            nomoreitems = true;
                        }
                        // Titles already on screen are removed from this page before any row is
                        // built.
                        RemoveDuplicate(ref _news);
                        // When every item was a duplicate while not searching, the code skips 50
                        // ahead and fetches again. ismoreretrieving is cleared first so the
                        // recursive call is not refused, and this call returns.
                        if (_news.Count == 0 && string.IsNullOrEmpty(searchText))
                        {
                            offset += 50;
                            ismoreretrieving = false;
                            this.StopProcessing();
                            RetrieveMoreNewsItems();
                            return;
                        }
                        // In search mode, an all-duplicate page under And or Or recurses with
                        // ismoreretrieving cleared. offset is unchanged, so when it is under 50
                        // the recursive call's stage check moves on to the next stage. Under
                        // AnyMatch, paging ends instead.
                        if (_news.Count==0 && !string.IsNullOrEmpty(searchText))
                        {
                            if (currentsearchstage == Searchstage.And || currentsearchstage == Searchstage.Or)
                            {
                                ismoreretrieving = false;
                                this.StopProcessing();
                                RetrieveMoreNewsItems();
                                return;
                            }
                            else
                            {
                                nomoreitems = true;
                                return;
                            }
                        }
                        // Same ad request as in RetrieveNewsItems, except that the category code
                        // lists at [5] are shorter.
                        LorraRo.AppDatabase _db = new LorraRo.AppDatabase();
                        List<List<string>> adresult = null;

                        data = new List<string>();
                        data.Add("");
                        data.Add(LorraRo.TextEncryption.Encrypt(AppGlobal.GetDeviceID(), AppGlobal.GetPassword));
                        if (!String.IsNullOrEmpty(AppGlobal.GetUserCountryName))
                        {
                            data.Add(LorraRo.TextEncryption.Encrypt(AppGlobal.GetUserCountryName, AppGlobal.GetPassword));
                        }
                        else
                        {
                            data.Add(await _db.GetUserCountryName(false));
                        }
                        data.Add(AppGlobal.GetProductID());
                        data.Add(AppGlobal.GetUserDeviceAccessMedium().ToString());
                        if (string.IsNullOrEmpty(searchText) && !(string.IsNullOrEmpty(currentNewsProviderName)))
                        {
                            if (newsCategories.SelectedIndex != -1)
                            {
                                System.Data.DataRow item = newslinks.Rows[newsCategories.SelectedIndex];
                                String category = item[item.Table.Columns["NEWSCATEGORY"].Ordinal] != DBNull.Value ? item[item.Table.Columns["NEWSCATEGORY"].Ordinal].ToString() : "";
                                if (category == "7" || category == "45")
                                    data.Add("1,3,2,18,26");
                                else if (category == "12" || category == "50" || category == "8" || category == "21" || category == "22" || category == "23" || category == "24" || category == "4" || category == "14" || category == "42")
                                    data.Add("4,5,8,19,15,17,26");
                                else if (category == "13" || category == "51" || category == "8")
                                    data.Add("14,6,10,26");
                                else if (category == "5" || category == "26" || category == "11")
                                    data.Add("21,7,23,17,26");
                                else
                                    data.Add("");
                            }
                            else
                                data.Add("");
                        }
                        else if (string.IsNullOrEmpty(searchText))
                        {
                            if (newsCategories.SelectedIndex != -1 && defaultcategories.Count > 0 && defaultcategories.Count > newsCategories.SelectedIndex)
                            {
                                String category = defaultcategories[newsCategories.SelectedIndex];
                                if (category == "7" || category == "45")
                                    data.Add("1,3,2,18,26");
                                else if (category == "12" || category == "50" || category == "8" || category == "21" || category == "22" || category == "23" || category == "24" || category == "4" || category == "14" || category == "42")
                                    data.Add("4,5,8,19,15,17,26");
                                else if (category == "13" || category == "51" || category == "8")
                                    data.Add("14,6,10,26");
                                else if (category == "5" || category == "26" || category == "11")
                                    data.Add("21,7,23,17,26");
                                else
                                    data.Add("");
                            }
                            else
                                data.Add("");
                        }
                        else
                            data.Add("");

                        data.Add(await _db.GetUserRegionName(false));
                        data.Add(await _db.GetUserCityName(false));
                        data.Add(AppGlobal.ScreenDisplayOrientation == Microsoft.Maui.Devices.DisplayOrientation.Portrait ? "0" : "1");
                        LorraRo.ClientLorraRo principestarsclient = new LorraRo.ClientLorraRo();
                        if (AppGlobal.LorraRoAdvertisementStatus)
                        {
                            if (_news.Count >= 45)
                                adresult = await principestarsclient.GetLorraRoTenAdvertisements(data);
                            else if (_news.Count >= 20)
                                adresult = await principestarsclient.GetLorraRoFiveAdvertisements(data);
                        }
                        int adsadded = 0;
                        int displayedcount = 0;
                        // Rows and ad rows are inserted as in RetrieveNewsItems. displayedcount
                        // restarts at 0 for this page, so ad slots follow the 5th, 10th and later
                        // rows of the page, not of the whole list.
                        while (displayedcount < _news.Count)
                        {
                            LorraRo.Models.NewsItem newsitem = _news[displayedcount];
                            NewsItemC listitem = new NewsItemC();
                            listitem.Content = newsitem.Content;
                            listitem.description = newsitem.description;
                            listitem.FeedType = newsitem.FeedType;
                            listitem.ID = newsitem.ID;
                            listitem.ImageUrl = newsitem.ImageUrl;
                            listitem.Link = newsitem.Link;
                            listitem.PublishDate = string.IsNullOrEmpty(currentNewsProviderName) ? newsitem.PublishDate.ToLocalTime() : newsitem.PublishDate;
                            listitem.Title = newsitem.Title;
                            listitem.VideoUrl = newsitem.VideoUrl;
                            listitem.LOGOFILENAME = !string.IsNullOrEmpty(newsitem.LOGOFILENAME) ? newsitem.LOGOFILENAME : CurrentNewsproviderLogoFilename;
                            listitem.PROVIDERNAME = !string.IsNullOrEmpty(newsitem.PROVIDERNAME) ? newsitem.PROVIDERNAME : currentNewsProviderName;
                            listitem.ImageLocalPath = "";
                            await MainThread.InvokeOnMainThreadAsync<bool>(async () =>
                            {
                                newsItems.Add(listitem);
                                if (displayedcount % 5 == 4 && AppGlobal.LorraRoAdvertisementStatus)
                                {
                                    NewsItemC aditem = new NewsItemC();
                                    aditem.IsAd = true;
                                    if (adresult != null)
                                    {
                                        if (adresult.Count > adsadded)
                                        {
                                            aditem.AdDATA = adresult[adsadded++];
                                        }
                                    }
                                    newsItems.Add(aditem);
                                }
                                return true;
                            });
                            displayedcount++;
                        }
                        // offset grows by the rows added after duplicate removal, and the return
                        // skips the lines below.
                        offset += displayedcount;
                        return;
                    }
                    // Reached only while _news is still null, which in the branches above happens
                    // when the RSS reply is empty; paging then ends.
                    this.StopProcessing();
                    nomoreitems = true;
                    return;
                }
                catch { }
                finally
                {
                    // Released on every exit from the task, so a later scroll can fetch again.
                    ismoreretrieving = false;
                    this.StopProcessing();
                }
            });
        }
        /// <summary>
        /// Insertion sort that puts the newest PublishDate first and also drops repeated titles.
        /// Each incoming item is compared with the list from the top. A matching title drops it,
        /// the first listed item older than it gets it inserted in front, and otherwise it is
        /// appended; equal dates keep arrival order. Example: 10:00, 12:00, 11:00 give 12:00,
        /// 11:00, 10:00. The title check only reaches items before the insertion point, so with
        /// 10:00 Z and 09:00 X listed, a new 11:00 X lands first and two X rows remain. An
        /// exception returns what was sorted so far.
        /// </summary>
        private List<LorraRo.Models.NewsItem> sort(IList<LorraRo.Models.NewsItem> news)
        {
            List<LorraRo.Models.NewsItem> _news = new List<LorraRo.Models.NewsItem>();
            try
            {
                int id = 0;
                bool added = false;
                if (news.Count > 0)
                {
                    foreach (LorraRo.Models.NewsItem newsitem in news)
                    {
                        if (_news.Count == 0)
                        {
                            _news.Add(newsitem);
                        }
                        else
                        {
                            id = 0;
                            added = false;
                            foreach (LorraRo.Models.NewsItem _newsitem in _news)
                            {
                                if (newsitem.Title == _newsitem.Title)
                                {
                                    added = true;
                                    break;
                                }
                                else if ((_newsitem.PublishDate - newsitem.PublishDate).TotalSeconds < 0)
                                {
                                    _news.Insert(id, newsitem);
                                    added = true;
                                    break;
                                }
                                else
                                    id++;
                            }
                            if (!added)
                                _news.Add(newsitem);
                        }
                    }
                }
            }
            catch { }
            return _news;
        }

        /// <summary>
        /// Removes from items every entry whose title matches a row already in newsItems, ad rows
        /// included, and changes the list in place. The index advances only when nothing was
        /// removed, so consecutive matches are all caught.
        /// </summary>
        private void RemoveDuplicate(ref List<LorraRo.Models.NewsItem> items)
        {
            int i = 0;
            foreach (NewsItemC _newsitem in newsItems)
            {
                i = 0;
                while (i < items.Count())
                {
                    if (items[i].Title == _newsitem.Title)
                    {
                        items.RemoveAt(i);
                    }
                    else
                        i++;
                }
            }
        }

        /// <summary>
        /// Turns the user's text into the search string. It lower-cases the text, splits it on the
        /// listed punctuation and spaces, removes the stop words and single letters in removewords,
        /// and rejoins the rest with single spaces. The empty entry in removewords drops the empty
        /// tokens left by repeated separators. Example: "What is the price of Gold?" gives "the
        /// price gold?", because "the" and "gold?" are not listed and ? is not a separator. Input
        /// made only of stop words returns an empty string, which the search popup rejects.
        /// </summary>
        public string filtersearch(string SearchText)
        {
            string[] removewords = new string[] {"about","above","across","after","ago","at","below","by","down","during","for","from","in",
                "into","off","on","over","past","since","through","to","under","until","up",
                "with","amid","atop","inside","into","onto","outside","throughout","upon","within","without",
                "according","close","due","near","owing","prior","relative","subsequent","thanks",
                "ahead","because","inside","instead","of","out","outside","right",
                "apart","as","aside","except","out","as","rather","where",
                "considering","concerning","during","excluding","following","including","regarding",
                "exception","regard","top","addition","well","soon","long","far","before","above","beside",
                "what","how","is","why","what","are","have","had","has","?",".","you","your","i","am","myself","me","my","name","he","she","they","these","this","get","getting",
                "a","their","there",
                "q","w","e","r","t","y","u","o","p","s","d","f","g","h","j","k","l","z","x","c","v","b","n","m",
                "too", "if", "and","or",""};
            List<String> words = new List<string>(SearchText.ToLower().Split(new char[] { ',', ':', '`', ';', ' ', '-', '+', '&', '%', '#', '@', '|', '/', '\\', '=', '(', ')', '*', '[', ']', '{', '}' }));
            int id = 0;
            // Each stop word is removed everywhere before the next one is tried. The index
            // advances only when nothing was removed, so repeated words next to each other are all
            // dropped.
            foreach (String _word in removewords)
            {
                id = 0;
                while (id < words.Count)
                {
                    if (words[id] == _word)
                        words.RemoveAt(id);
                    else
                        id++;
                }
            }
            string searchwords = "";
            foreach (string _word in words)
            {
                if (!string.IsNullOrEmpty(searchwords))
                    searchwords += " ";
                searchwords += _word;
            }
            return searchwords;
        }

        /// <summary>
        /// Puts the category picker and a tap-to-refresh arrow label into a white rounded Frame in
        /// the title bar. The constructor calls this two seconds after start, on the main thread. A
        /// tap calls readcategories with no arguments, which reloads the default categories and
        /// leaves any publisher or search mode.
        /// </summary>
        private void ShowAppFeatures()
        {
            StackLayout viewlayout = new StackLayout { Padding = 0, Margin = 0, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
            Label refreshButton = new Label
            {
                Padding = 0,
                Margin = 0,
                FontFamily = "ARIAL",
                FontSize = 30,
                FontAttributes = FontAttributes.Bold,
                Text = "↻",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = Microsoft.Maui.TextAlignment.End,
            };
            viewlayout.Children.Add(newsCategories);
            viewlayout.Children.Add(refreshButton);

            Frame frame = new Frame { Margin = 0, Padding = new Microsoft.Maui.Thickness(5, 0, 5, 0), 
                Content = viewlayout, CornerRadius = 15, BackgroundColor = Comparisons.ColorConvert("White"),
                HorizontalOptions= LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand
            };
            this.AddTitleBarView(frame);
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            tgr.Tapped += async (s, e) =>
            {
                readcategories();
            };
            refreshButton.GestureRecognizers.Add(tgr);
        }
        /// <summary>
        /// Does what the arrow tap in ShowAppFeatures does: reloads the default categories.
        /// </summary>
        private async void refreshButton_Tapped(object s, TappedEventArgs e)
        {
            readcategories();
        }
        /// <summary>
        /// Chooses what the new picker position loads. Without a publisher it calls
        /// RetrieveNewsItems directly. With one, a pool task reads the newslinks row at that
        /// position, decrypts its feed settings into TITLE through RSS_URL with
        /// AppGlobal.GetPassword, and then calls RetrieveNewsItems, which uses them in RSS mode. A
        /// column holding DBNull becomes an empty string.
        /// </summary>
        private void newsCategories_SelectedIndexChanged(object s, EventArgs e)
        {
            if (String.IsNullOrEmpty(currentNewsProviderName) && newsCategories.Items.Count > 0)
                RetrieveNewsItems();
            else
            {
                if (newslinks != null)
                {
                    Task.Run(async () =>
                    {
                        ShowProcessing(); if (logoanimation != null) logoanimation.ShowProcessingAnimation();
                        try
                        {
                            if (!AppGlobal.IsInternetAvailable)
                            {
                                AppGlobal.DisplayAlert("No Internet", "Please connect to the internet and try again.", "Ok", "", AppPathType.AppFile);
                                return;
                            }
                            // The index is -1, or the list is empty, right after the picker is
                            // cleared, as the search popup does; nothing is loaded then.
                            if (newsCategories.SelectedIndex == -1 || newsCategories.Items.Count == 0)
                                return;
                            System.Data.DataRow item = newslinks.Rows[newsCategories.SelectedIndex];
                            TITLE = item[item.Table.Columns["TITLE"].Ordinal] != DBNull.Value ? LorraRo.TextEncryption.Decrypt(item[item.Table.Columns["TITLE"].Ordinal].ToString(), AppGlobal.GetPassword) : "";
                            CONTENT = item[item.Table.Columns["CONTENT"].Ordinal] != DBNull.Value ? LorraRo.TextEncryption.Decrypt(item[item.Table.Columns["CONTENT"].Ordinal].ToString(), AppGlobal.GetPassword) : "";
                            PUBLISHDATE = item[item.Table.Columns["PUBDATE"].Ordinal] != DBNull.Value ? LorraRo.TextEncryption.Decrypt(item[item.Table.Columns["PUBDATE"].Ordinal].ToString(), AppGlobal.GetPassword) : "";
                            LINK = item[item.Table.Columns["LINK"].Ordinal] != DBNull.Value ? LorraRo.TextEncryption.Decrypt(item[item.Table.Columns["LINK"].Ordinal].ToString(), AppGlobal.GetPassword) : "";
                            IMAGEURL = item[item.Table.Columns["IMAGELINK"].Ordinal] != DBNull.Value ? LorraRo.TextEncryption.Decrypt(item[item.Table.Columns["IMAGELINK"].Ordinal].ToString(), AppGlobal.GetPassword) : "";
                            VIDEOURL = item[item.Table.Columns["VIDEOLINK"].Ordinal] != DBNull.Value ? LorraRo.TextEncryption.Decrypt(item[item.Table.Columns["VIDEOLINK"].Ordinal].ToString(), AppGlobal.GetPassword) : "";
                            RSS_URL = item[item.Table.Columns["LINKURL"].Ordinal] != DBNull.Value ? LorraRo.TextEncryption.Decrypt(item[item.Table.Columns["LINKURL"].Ordinal].ToString(), AppGlobal.GetPassword) : "";
                            RetrieveNewsItems();
                        }
                        catch { }
                        finally
                        {
                            this.StopProcessing(); if (logoanimation != null) logoanimation.StopProcessingAnimation();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Builds the page. All string fields start empty, so the IsNullOrEmpty mode checks and the
        /// FeedParser arguments have defined values. The list, bottom tabs, search button and
        /// picker are then created. The picker's handler is attached before readcategories runs, so
        /// the first category selection fills the list.
        /// </summary>
        public AppMainPage(LorraRo.IGraphicsServices g, LorraRo.IDeviceServices d)
        {
            currentNewsProviderID = "";
            currentNewsProviderName = "";
            CurrentNewsProviderWebSite = "";
            CurrentNewsproviderLogoFilename = "";
            searchText = "";
            TITLE = "";
            CONTENT = "";
            PUBLISHDATE = "";
            LINK = "";
            IMAGEURL = "";
            VIDEOURL = "";
            RSS_URL = "";
            LorraRo.AppGlobal.InitialiseLorraRo(this, g, d);

            refreshView = new Microsoft.Maui.Controls.RefreshView
            {
                Margin = new Microsoft.Maui.Thickness(5, 0)
            };
            // Pull to refresh reloads the current mode from the start through RetrieveNewsItems.
            refreshView.Command = new Command(refreshView_Refreshing);

            newsitemslist = new Microsoft.Maui.Controls.CollectionView()
            {
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand,
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand
            };
            newsitemslist.SelectionMode = Microsoft.Maui.Controls.SelectionMode.None;
            newsitemslist.ItemsLayout = new Microsoft.Maui.Controls.LinearItemsLayout(Microsoft.Maui.Controls.ItemsLayoutOrientation.Vertical) { ItemSpacing = 1 };
            // When five or fewer rows remain below the visible area, the list asks for the next
            // page through newsitemslist_RemainingItemsThresholdReached.
            newsitemslist.RemainingItemsThreshold = 5;
            newsitemslist.RemainingItemsThresholdReachedCommand = new Command(() => newsitemslist_RemainingItemsThresholdReached(null, null));
            logoanimation = new ProcessingCircleAnimation(200,"",ProcessingAnimationType.LorraRo);
            logoanimation.HorizontalOptions = LayoutOptions.CenterAndExpand;
            logoanimation.VerticalOptions= LayoutOptions.CenterAndExpand;
            // While newsItems is empty, the list shows the spinner as its EmptyView.
            newsitemslist.EmptyView = new ContentView { Content = new StackLayout { Children = { logoanimation }, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand } };

            newsItems = new ObservableCollection<NewsItemC>();
            newsitemslist.ItemsSource = newsItems;
            newsitemslist.ItemTemplate = new DataTemplateSelector_NewsItems();
            refreshView.Content = newsitemslist;
            this.SetPageContent(refreshView);


            // The first tab uses the selected country or, if none is selected, the detected one,
            // upper-cased. Multi-word names are passed to AppGlobal.Abbreviate, and single words
            // get first-letter capitals. The icon file is the lower-cased name with spaces
            // removed, so UNITED KINGDOM uses unitedkingdom.png.
            string CountryName = string.IsNullOrEmpty(AppGlobal.UserSelectedCountryName) ? AppGlobal.GetUserCountryName.ToUpper() : AppGlobal.UserSelectedCountryName.ToUpper();
            string tabname = CountryName;
            if (AppGlobal.WordCount(tabname) > 1)

                tabname = AppGlobal.Abbreviate(tabname, false);
            else
                tabname = AppGlobal.GetFirstCharUpperCaseWords(tabname);

            this.SetMinimumWidth_BottomTab(90);
            if (!string.IsNullOrEmpty(CountryName))

                this.AddBottomTab(tabname, CountryName.ToLower().Replace(" ", "") + ".png", AppPathType.SharedFile);
            else
                this.AddBottomTab("Country", "accuracy.png", AppPathType.AppFile);


            string language = string.IsNullOrEmpty(AppGlobal.UserSelectedLanguage) ? "ENGLISH" : AppGlobal.UserSelectedLanguage.ToUpper();
            if (!string.IsNullOrEmpty(CountryName))
                this.AddBottomTab(AppGlobal.GetFirstCharUpperCaseWords(language), "language.png", AppPathType.AppFile);
            else
                this.AddBottomTab("Language", "language.png", AppPathType.AppFile);


            // Tab order fixes the indexes that the TabClicked handler tests: 0 country, 1
            // language, 2 the unlabelled Communique tab, 3 Publishers, 4 Refer/Share, 5 About.
            this.AddBottomTab("", "Communique.png", AppPathType.AppFile);
            this.AddBottomTab("Publishers", "news.png", AppPathType.AppFile);
            this.AddBottomTab(" Refer/Share", "refer.png", AppPathType.AppFile);            
            this.AddBottomTab(" About", AppGlobal.ProductLogoFileName, AppPathType.SharedFile);
            try
            {
                LorraRo.BottomTabs bottomtabs = this.GetTabsControl;
                // The country and language tabs call selectcountry and selectlanguage on the
                // current AppShell. Refer/Share calls ReferApp, and the other tabs wait 500 ms and
                // then push a page. An exception while attaching the handler is caught and
                // ignored.
                bottomtabs.TabClicked += async (LorraRo.LorraRoButton s, LorraRo.LorraRoBottomTabsEventArgs e) =>
                {
                    if (e.TabIndex == 0)
                    {
                        AppShell appShell = (AppShell)Shell.Current;
                        appShell.selectcountry();
                    }
                    else if (e.TabIndex == 1)
                    {
                        AppShell appShell = (AppShell)Shell.Current;
                        appShell.selectlanguage();
                    }
                    else if (e.TabIndex == 3)
                    {
                        await Task.Delay(500);
                        await Shell.Current.Navigation.PushAsync(new PublisherList());
                    }
                    else if (e.TabIndex == 2)
                    {
                        await Task.Delay(500);
                        MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            try
                            {
                                await Navigation.PushAsync(new LorraRo.Communique());
                            }
                            catch (Exception ex)
                            {
                            }
                        });
                    }
                    else if (e.TabIndex == 4)
                    {
                        ReferApp();
                    }
                    else if (e.TabIndex == 5)
                    {
                        await Task.Delay(500);
                        // The About text is assembled here and passed to AboutAppPage, which is
                        // pushed on the main thread.
                        string aboutbody = "Hot News application is a tool for all individuals to keep themselves updated with all the latest news from the various news publishers. The news provided in this application is extracted from the websites of the providers as published or made available to the public. We consolidate all the publishers in one place for fast user accessibility and updates. We keep on adding and updating more and more news publishers for the latest news updates. ";
                        aboutbody += "\n\nThis application is free to all individuals for their personal use only. We will keep on including more languages for the convenience of all the readers. ";
                        aboutbody += "\n\nWe do not rank any news publishers and the main features of the application are as below :-";
                        aboutbody += "\n1)\tConsolidation of news publishers in one place.";
                        aboutbody += "\n2)\tGet updates of all the latest news in one place.";
                        aboutbody += "\n3)\tNews in multiple languages for all reader convenience.";
                        aboutbody += "\n4)\tEasy switch to any country for the latest news updates.";
                        aboutbody += "\n5)\tMore News publishers are getting added world-wide.";
                        aboutbody += "\n6)\tEasily share any news link with anyone.";
                        aboutbody += "\n7)\tSearch for any current news for instant updates worldwide.";
                        aboutbody += "\n8)\tShare your feedbacks & suggestions for further improvements.";
                        aboutbody += "\n\nWe hope this application will help you in keeping yourself updated with all the latest news / updates. ";
                        aboutbody += "\n\nLorraRo";
                        aboutbody += "\n\n";
                        MainThread.InvokeOnMainThreadAsync(async () =>
                        {
                            await Navigation.PushAsync(new LorraRo.AboutAppPage(aboutbody));
                        });
                    }
                };
            }
            catch (Exception ex)
            {
            }

            search = new LorraRo.LorraRoButton(false, 40);
            search.BackGroundColour = Microsoft.Maui.Graphics.Colors.White;
            search.ImageSource = Microsoft.Maui.Controls.ImageSource.FromFile(LorraRo.AppGlobal.GetAppIconPath("search.png"));
            AddTitlebarIconButton(search);
            // The search button runs searchNews on a pool thread, and that method queues the popup
            // back onto the main thread.
            search.Clicked += async (object s, TappedEventArgs e) =>
            {
                Task.Run(searchNews);                
            };

            newsCategories = new Microsoft.Maui.Controls.Picker()
            {
                Margin = new Microsoft.Maui.Thickness(0),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Comparisons.ColorConvert("White"),
                FontSize = 20,
                TextColor = Comparisons.ColorConvert("Blue"),
                TitleColor = Comparisons.ColorConvert("Orange"),
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand,
                VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                MinimumWidthRequest = 250,
            };
            // ShowAppFeatures is deferred: after 2000 ms a pool task queues it on the main thread,
            // where the picker joins the title bar.
            _ = Task.Run(async () =>
            {
                await Task.Delay(2000);
                _ = MainThread.InvokeOnMainThreadAsync(() =>
                {
                    ShowAppFeatures();
                });
            });            
            newsCategories.SelectedIndexChanged += new EventHandler(newsCategories_SelectedIndexChanged);
            readcategories();
        }
              
        /// <summary>
        /// Skipped while a pull-to-refresh is running, so a page fetch does not start during the
        /// reload.
        /// </summary>
        void newsitemslist_RemainingItemsThresholdReached(object s, EventArgs ea)
        {
            if (refreshView.IsRefreshing)
                return;
            try
            {
                RetrieveMoreNewsItems();
            }
            catch { }
        }

        void refreshView_Refreshing(object o)
        {
            RetrieveNewsItems();
        }
        /// <summary>
        /// Checks connectivity first, then queues searchNewsTitle on the main thread without
        /// waiting for it.
        /// </summary>
        private async Task searchNews()
        {
            if (!AppGlobal.IsInternetAvailable)
            {
                AppGlobal.DisplayAlert("No Internet", "You are not connected to the internet!", "Ok", "", AppPathType.AppFile);
                return;
            }
            try
            {
                MainThread.InvokeOnMainThreadAsync(searchNewsTitle);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Shows the search popup with a hint label, an entry prefilled with the current searchText
        /// and limited to 200 characters, and a Search button. The entry's return key performs the
        /// same click.
        /// </summary>
        private void searchNewsTitle()
        {
            StackLayout popuplayout = new StackLayout
            {
                Padding = 5,
                Orientation = StackOrientation.Vertical,
                MinimumWidthRequest = 300,
                MaximumWidthRequest = 500,
                BackgroundColor = Comparisons.ColorConvert("White"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Label lbl = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, Margin = 10, FontSize = 18 };
            lbl.Text = "Search for any news world wide ... ";
            LorraRoEntry entrybox = new LorraRoEntry(true,50)
            {
                BackgroundColor = Comparisons.ColorConvert("LightYellow"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MaxLength = 200,
                EntryWidth = 300,
                Text = searchText,
                Margin = new Microsoft.Maui.Thickness(5)                
            };
            entrybox.entry.ReturnType = ReturnType.Search;
            LorraRoPopUp alert = new LorraRoPopUp(AppGlobal.AppMainPage, "Search News", popuplayout, LorraRoTheme.Main);

            LorraRoButton btnSearch = new LorraRoButton(false, 50) { HorizontalOptions = LayoutOptions.CenterAndExpand };
            btnSearch.Text = " Search ";
            btnSearch.ImageSource = search.ImageSource = Microsoft.Maui.Controls.ImageSource.FromFile(LorraRo.AppGlobal.GetAppIconPath("search.png"));
            btnSearch.ButtonTheme = LorraRoTheme.Main;
            // Empty text, or text that filtersearch reduces to nothing, turns the label into a red
            // prompt and keeps the popup open. Valid text is stored in searchText before
            // RetrieveNewsItems runs, because that method picks search mode from searchText. The
            // picker is then cleared and its index set to -1, which the selection handler ignores.
            btnSearch.Clicked += (s, e) =>
            {
                if (string.IsNullOrEmpty(entrybox.Text))
                {
                    lbl.Text = "Please enter keywords to search.";
                    lbl.TextColor = Comparisons.ColorConvert("Red");
                    lbl.FontAttributes = FontAttributes.Bold;
                    entrybox.Focus();
                }
                else if(string.IsNullOrEmpty( filtersearch(entrybox.Text)))
                {
                    lbl.Text = "Please enter valid keyword(s).";
                    lbl.TextColor = Comparisons.ColorConvert("Red");
                    lbl.FontAttributes = FontAttributes.Bold;
                    entrybox.BackgroundColor = Comparisons.ColorConvert("LightPink");
                    entrybox.Focus();
                }
                else
                {
                    searchText = entrybox.Text;
                    RetrieveNewsItems();
                    newsCategories.ItemsSource = null;
                    newsCategories.SelectedIndex = -1;
                    alert.ClosePopUp();
                }
            };
            entrybox.entry.ReturnCommand = new Command(() => btnSearch.PerformClick());
            popuplayout.Children.Add(lbl);
            popuplayout.Children.Add(entrybox);
            popuplayout.Children.Add(btnSearch);
            AppGlobal.AppMainPage.ShowPopupAsync(alert);
            entrybox.entry.Focus();
        }
    }
}
