/*
 * Presents one calsavikSCRColl_Menu as a bindable list. The constructor copies its MenuItems into
 * Items one by one and takes its MenuText and the given colour for display.
 */
using designIT7.Helpers;
using galriTia;

namespace designIT7.ViewModels
{
    public class SubMenuViewModel : BaseViewModel
    {
        private calsavikSCRColl_Menu mMenus;
        public ObservableRangeCollection<calsavikSCR_MenuItem> Items { get; set; }
        public SubMenuViewModel(calsavikSCRColl_Menu Menus, Color menucolour)
        {
            Items = new ObservableRangeCollection<calsavikSCR_MenuItem>();
            mMenus = Menus;
            // Items is filled only here, so it holds the menu items present at construction.
            foreach(calsavikSCR_MenuItem i in Menus.MenuItems )
            {
                Items.Add(i);
            }

            MenuText = Menus.MenuText;
            MenuColour = menucolour;
        }

        private Color mMenuColour;
        public Color MenuColour
        {
            get => mMenuColour;
            set => SetProperty(ref mMenuColour, value);
        }

        private string mMenuText;
        public string MenuText
        {
            get => mMenuText;
            set => SetProperty(ref mMenuText, value);
        }
    }
}
