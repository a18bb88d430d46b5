using CashCalCPlus;
using Microsoft.Maui.Platform;
using LorraRo;

namespace HotNewsUpdates
{
    public partial class App : Application
    {

        public App(IGraphicsServices g, IDeviceServices d)
        {
            InitializeComponent();

            // Both mappers apply to every Entry and Picker in the app, not only the ones on these
            // pages.
#if ANDROID
            Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("Entry", (handler, view) =>
            {
                handler.PlatformView.SetBackgroundColor(Colors.Transparent.ToPlatform());// this line will remove the border

            });
#endif
#if ANDROID
            Microsoft.Maui.Handlers.PickerHandler.Mapper.AppendToMapping("Picker", (handler, view) =>
            {
                handler.PlatformView.SetBackgroundColor(Colors.Transparent.ToPlatform()); // this line will remove the border

            });
#endif

            AppGlobal.ProductLogoFileName = "s15c7e6f383330bc8506.pss";

            AppGlobal.ProductID_Android = "YOUR_ANDROID_PRODUCT_ID";
            AppGlobal.ProductID_WinUI = "YOUR_WINUI_PRODUCT_ID";
            AppGlobal.ProductID_iOS = "";
            AppGlobal.ProductID_macOS = "";

            AppGlobal.CanIgnoreSSL = false;

            // These lines are handed to every InitialSetUpInstructions page built below.
            string[] instructions = { "Get updates of all the latest news in one place",
                "News in multiple languages for all user convenience", "Easy switch to any country for the latest news updates",
                "Search for any current news for instant updates worldwide", "Easy to share any news link to anyone"};

            // A null status takes the last branch, which runs setup with an empty icon name.
            var s = AppGlobal.GetStartUpStatus();
            if (s != null)
            {
                // A status of SetupCompleted still goes through InitialSetUp, which receives the
                // same instructions and CountrySettings target as a first start.
                if (s == InitialisationStatus.RequiresSetUp || s == InitialisationStatus.SetupCompleted)
                {
                    var instructionsPage = new InitialSetUpInstructions(instructions, true, true, false) { TargetPage = new CountrySettings() };
                    var setUpPage = new InitialSetUp(false, "producticon.png", "", null, instructionsPage);
                    AppGlobal.InitialiseLorraRo(setUpPage, g, d, true);
                    Application.Current.MainPage = setUpPage;
                }
                else if (s == InitialisationStatus.AppIsSetAsUnAvailable)
                {

                    var instructionsPage = new InitialSetUpInstructions(instructions, true, true, false) { TargetPage = new CountrySettings() };
                    // The same setup flow as above, but with true as the first argument for an
                    // unavailable app.
                    var setUpPage = new InitialSetUp(true, "producticon.png", "", null, instructionsPage);
                    AppGlobal.InitialiseLorraRo(setUpPage, g, d, true);
                    Application.Current.MainPage = setUpPage;
                }
                else if (s == InitialisationStatus.AppVersionExpired)
                {
                    // On an expired or disabled version, an AppShell is passed into the status
                    // page and LorraRo is initialised with that page.
                    var Sa = new AppVersionExpired(new AppShell());
                    AppGlobal.InitialiseLorraRo(Sa, g, d, true);
                    Application.Current.MainPage = Sa;
                }
                else if (s == InitialisationStatus.AppDisabled)
                {
                    var Sa = new AppDisabled(new AppShell());
                    AppGlobal.InitialiseLorraRo(Sa, g, d, true);
                    Application.Current.MainPage = Sa;
                }
                else
                {
                    // Any other status opens the AppShell directly without initialising
                    // LorraRo.
                    MainPage = new AppShell();
                }
            }
            else
            {
                var instructionsPage = new InitialSetUpInstructions(instructions, true, true, false) { TargetPage = new CountrySettings() };
                var setUpPage = new InitialSetUp(false, "", "", null, instructionsPage);
                AppGlobal.InitialiseLorraRo(setUpPage, g, d, true);
                Application.Current.MainPage = setUpPage;
            }
        }
    }
}
