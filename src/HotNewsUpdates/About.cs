using HotNewsUpdates;
using Microsoft.Maui.Graphics;
using LorraRo;

namespace HotNewsUpdates;

public class About : TabbedPage
{
    public About()
    {
        NavigationPage Mainpage = new NavigationPage();
        // Each tab is built from this template as an AboutAppPage; the NavigationPage above is
        // never used.
        ItemTemplate = new DataTemplate(() => { return new AboutAppPage("sdsdsd"); });
    }

}
