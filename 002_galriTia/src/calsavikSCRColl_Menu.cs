using System;
using System.Collections.Generic;
using System.Linq;

namespace galriTia
{
    /// <summary>
    /// A menu level: the root holds the top menus, a top menu holds its parent menus, and a parent
    /// menu holds the items that open screens.
    /// </summary>
    public class calsavikSCRColl_Menu
    {
        public calsavikSCRColl_Menu(string menuText)
        {
            MenuText = menuText ?? "";
        }

        public string MenuText { get; private set; }
        public List<calsavikSCRColl_Menu> SubMenu { get; private set; } = new List<calsavikSCRColl_Menu>();
        public List<calsavikSCR_MenuItem> MenuItems { get; private set; } = new List<calsavikSCR_MenuItem>();
        public List<calsavikSCR_WebLinks> WebLinks { get; private set; } = new List<calsavikSCR_WebLinks>();

        public calsavikSCRColl_Menu MenuByName(string menuText)
        {
            return SubMenu.FirstOrDefault(m => m.MenuText == menuText);
        }

        /// <summary>
        /// The item that opens the screen, searched through every level; null if none.
        /// </summary>
        public calsavikSCR_MenuItem FindMenuItem(string screenId)
        {
            calsavikSCR_MenuItem item = MenuItems.FirstOrDefault(i => i.ScreenID == screenId);
            foreach (calsavikSCRColl_Menu menu in SubMenu)
            {
                item = item ?? menu.FindMenuItem(screenId);
            }
            return item;
        }

        public void GetAllMenus(ref List<calsavikSCR_MenuItem> items)
        {
            items.AddRange(MenuItems);
            foreach (calsavikSCRColl_Menu menu in SubMenu)
            {
                menu.GetAllMenus(ref items);
            }
        }

        public class calsavikSCR_WebLinks
        {
            public calsavikSCR_WebLinks(string linkText, string url, string token)
            {
                LinkText = linkText;
                Url = url;
                Token = token;
            }

            public string LinkText { get; private set; }
            public string Url { get; private set; }
            public string Token { get; private set; }
        }
    }

    public class calsavikSCR_MenuItem
    {
        public calsavikSCR_MenuItem(string caption, string screenId, string topMenu, string menu)
        {
            Text = caption;
            ScreenID = screenId;
            TopMenu = topMenu;
            Menu = menu;
        }

        public string Text { get; private set; }
        public string ScreenID { get; private set; }
        public string TopMenu { get; private set; }
        public string Menu { get; private set; }

        /// <summary>
        /// The text a screen search looks in: the item and the menus it sits under.
        /// </summary>
        public string SearchText
        {
            get { return TopMenu + " " + Menu + " " + Text; }
        }
    }
}
