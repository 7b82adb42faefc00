/*
 * Event arguments that carry one settable title string, stored unchanged from the constructor, to
 * handlers.
 */
using System;
using Microsoft.Maui.Controls;


namespace designIT7.CustomControls
{
    public class CloseClickedEventArgs : EventArgs
    {
        public string Title { get; set; }

        public CloseClickedEventArgs(string title)
        {
            Title = title;
        }
    }
}
