/*
 * Holds the grouped literature list for a master page. The list is loaded once from
 * LiteratureItemSubGroup.AllGroups in the constructor.
 */
using System;
using designIT7.Models;
using System.Collections.ObjectModel;

namespace designIT7.ViewModels
{
    public class LiteratureMasterViewModel : BaseViewModel
    {
        private ObservableCollection<LiteratureItemSubGroup> mGroups { get; set; }
        public LiteratureMasterViewModel()
        {
            mGroups = new ObservableCollection<LiteratureItemSubGroup>(LiteratureItemSubGroup.AllGroups());
        }
        public ObservableCollection<LiteratureItemSubGroup> SubGroups
        {
            get
            {                
                return mGroups;
            }
            set
            {
                mGroups = value;
                // The backing property raises no notice of its own, so this setter raises it. Only
                // assigning a new collection notifies; edits to the existing one notify through
                // the collection itself.
                OnPropertyChanged(nameof(SubGroups));
            }
        }
        /// <summary>
        /// Public delegate field for item selection that carries the chosen LiteratureItem.
        /// </summary>
        public EventHandler<EventArgs<LiteratureItem>> ItemSelected;
    }
}
