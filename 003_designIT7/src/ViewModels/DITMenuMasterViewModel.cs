using CommunityToolkit.Mvvm.DependencyInjection;
using designIT7.Models;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;


using Microsoft.Maui.Storage;
using Microsoft.VisualBasic;

namespace designIT7.ViewModels
{
    /// <summary>
    /// Holds the groups for the side menu and raises ItemSelected when an item is tapped.
    /// </summary>
    public class DITMenuMasterViewModel : BaseViewModel
    {
        #region Public Events

        /// <summary>
        /// An event to fire when a page within the Client has been selected
        /// </summary>
        public EventHandler<EventArgs<DITMenuItem>> ItemSelected;

        #endregion

        #region Declarations

        private Command mViewScreen;
        /// <summary>
        /// Stays null until PopulateMenus or the Groups setter runs.
        /// </summary>
        private ObservableCollection<DITMenuGroup> mGroups { get; set; }

        #endregion

        #region Constructor and Properties

        public DITMenuMasterViewModel()
        {
        }

        /// <summary>
        /// These are the menu groups and items which appear on the left hand listview. 
        /// </summary>
  
            public ObservableCollection<DITMenuGroup> Groups
            {
                get { return mGroups; }
                set { mGroups = value;
                    // Raised by hand because the setter assigns the field directly instead of
                    // calling SetProperty.
                    base.OnPropertyChanged("Groups");
                }
            }

            #endregion
        #region Commands

        public Command ViewScreen
            {
                get
                {
                    // The command is built once and cached; its parameter must be a DITMenuItem.
                    return mViewScreen ?? (mViewScreen = new Command<DITMenuItem>((DITMenuItem taskobject) =>
                    {
                        EventExtensions.Invoke(ItemSelected, this, taskobject);
                    }));
                }
            }
        #endregion
        #region Methods
        /// <summary>
        /// All the menu groups and items
        /// </summary>
        public void PopulateMenus(List<DITMenuGroup> AllGroups)
        {
            // A new collection replaces the old one, so the binding refreshes through the Groups
            // change notification.
            Groups = new ObservableCollection<DITMenuGroup>(AllGroups);
        }
        #endregion
    }
}
