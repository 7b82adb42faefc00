/*
 * Popup that shows a title and a message, with its height estimated from the number and length of
 * the message's lines.
 */
using BrileVik_MAUI;
using CommunityToolkit.Maui.Views;

namespace designIT7.Views.Popups;

public partial class MessagePopup : Popup
{
    public MessagePopup(string Title,string Text)
    {
        InitializeComponent();
        lblTitle.Text = Title;
        lblText.Text = Text;

        double height = 50;
        // Line breaks become '|' so that Split yields one entry per line.
        string s = lblText.Text.Replace("\n", "|").Replace("\r", "");
        int MaxLab = 0;
        foreach (string line in s.Split('|'))
        {
            MaxLab++;
            if (line.Length > 100)
            {
                // A 160-character line counts 1 + (160/150 + 1) = 3 lines, or 150 units of height.
                MaxLab += (line.Length / 150) + 1;
            }
        }
        height *= MaxLab;

        // Width stays fixed at 400, with 80 added to the estimated text height.
        this.Size = new Size(400, 80 + height);
    }

    private async void btnOk_Clicked(object sender, EventArgs e)
    {
        await CloseAsync();
    }
}//class
