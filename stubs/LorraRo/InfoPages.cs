// Stand-in for the maker's LorraRo framework: its About page and its Communique page.
using System.Data;

namespace LorraRo;

public class AboutAppPage : LorraRoPage
{
    public AboutAppPage(string body)
    {
        Title = "About";
        var grid = new Grid { RowDefinitions = { new(GridLength.Auto), new(GridLength.Star) }, Padding = 10 };
        grid.Add(new Image { Source = ImageSource.FromFile(AppGlobal.GetAppIconPath(AppGlobal.ProductLogoFileName)), HeightRequest = 100 }, 0, 0);
        grid.Add(new ScrollView { Content = new Label { Text = body } }, 0, 1);
        SetPageContent(grid);
    }
}

public class Communique : LorraRoPage
{
    public Communique()
    {
        Title = "Communique";
        var list = new VerticalStackLayout { Spacing = 10, Padding = 10 };
        SetPageContent(new ScrollView { Content = list });
        Task.Run(async () =>
        {
            DataTable table = await new ClientLorraRo().GetCommuniques();
            Dispatcher.Dispatch(() =>
            {
                if (table == null || table.Rows.Count == 0)
                    list.Add(new Label { Text = "There is no communique at present." });
                else
                    foreach (DataRow row in table.Rows)
                    {
                        list.Add(new Label { Text = row["TITLE"].ToString(), FontAttributes = FontAttributes.Bold, FontSize = 18 });
                        list.Add(new Label { Text = row["DATE"].ToString(), FontSize = 12 });
                        list.Add(new Label { Text = row["MESSAGE"].ToString(), Margin = new Thickness(0, 0, 0, 10) });
                    }
            });
        });
    }
}
