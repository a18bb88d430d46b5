using HotNewsUpdates;
using Microsoft.Maui.Graphics;
using LorraRo;

namespace HotNewsUpdates;

public class About : TabbedPage
{
    public About()
    {
        // Each tab is built from this template as an AboutAppPage.
        ItemTemplate = new DataTemplate(() => { return new AboutAppPage("sdsdsd"); });
    }

}
