/*
 * Holds the strings a picker binds to, copied from the given list into an observable collection
 * that the Items property exposes.
 */
using System.Collections.Generic;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using solsaFen;
using solsaFen.Members;
using CommunityToolkit.Mvvm.ComponentModel;
using designIT7;

using designIT7.Helpers;



namespace designIT7.ViewModels
{
   public  class PickerViewModel : ObservableObject
    {
        ObservableRangeCollection<string> _items;
        public ObservableRangeCollection<string> Items
        {
            get { return _items; }
            set { _items = value; }
        }

        public PickerViewModel(IList<string> items) 
        {
            _items = new ObservableRangeCollection<string>();
            if (items != null)
            {
                foreach (string item in items)
                {
                    // Null entries are skipped, and a null input list leaves Items empty, so after
                    // construction Items is never null.
                    if (item != null)
                    {
                        _items.Add(item);
                    }
                }

            }
        }
    }
}
