/*
 * Builds a fixed collection of four ResultsModel items and tracks the current and previous item
 * and position, raising change notifications by hand because the properties are plain
 * auto-properties.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using designIT7.Models;

namespace designIT7.ViewModels
{
    public class ResultsViewModel : BaseViewModel
    {
        readonly IList<ResultsModel> source;
        public IList<ResultsModel> EmptyList { get; private set; }

        List<ResultsModel> coll;

        public ObservableCollection<ResultsModel> ResultsColl { get; private set; }

        public ResultsModel PreviousResultsModel { get; set; }

        public ResultsModel CurrentResultsModel { get; set; }

        public ResultsModel CurrentItem { get; set; }

        public int PreviousPosition { get; set; }

        public int CurrentPosition { get; set; }

        public int Position { get; set; }

        public ResultsViewModel()
        {

            source = new List<ResultsModel>();

            source.Add(new ResultsModel("ABC"));
            source.Add(new ResultsModel("DEF"));
            source.Add(new ResultsModel("HIJ"));
            source.Add(new ResultsModel("KLM"));

            ResultsColl = new ObservableCollection<ResultsModel>(source);

            // Starts on the fourth item, which matches Position 3 as a zero-based index;
            // FirstOrDefault gives null if the list had fewer than four items.
            CurrentItem = ResultsColl.Skip(3).FirstOrDefault();
            OnPropertyChanged("CurrentItem");


            Position = 3;
            OnPropertyChanged("Position");
        }

        private void ItemChanged(ResultsModel item)
        {
            // Previous must be taken before Current is overwritten, otherwise both would hold the
            // new item.
            PreviousResultsModel = CurrentResultsModel;
            CurrentResultsModel = item;

            OnPropertyChanged("PreviousResultsModel");
            OnPropertyChanged("CurrentResultsModel");
        }

        private void PositionChanged(int position)
        {
            // Same shift as ItemChanged, applied to the index: moving from 3 to 1 leaves
            // PreviousPosition 3 and CurrentPosition 1.
            PreviousPosition = CurrentPosition;
            CurrentPosition = position;

            OnPropertyChanged("PreviousPosition");
            OnPropertyChanged("CurrentPosition");
        }
    }
}
