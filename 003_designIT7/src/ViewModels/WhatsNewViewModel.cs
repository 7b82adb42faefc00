/*
 * Supplies the fixed text for a release notes page as two bindable lists. Features describes the
 * current release and PriorFeatures summarises earlier releases, one entry each. Both lists are
 * built once in the constructor, and nothing here changes them afterwards. Each FeatureItem pairs
 * a one-line Title with a longer Description.
 */
using designIT7.Helpers;
using designIT7.Models;
using System.Collections.ObjectModel;

namespace designIT7.ViewModels
{
    public class WhatsNewViewModel : BaseViewModel
    {
        public ObservableCollection<FeatureItem> Features { get; set; }
        public ObservableCollection<FeatureItem> PriorFeatures { get; set; }

        public WhatsNewViewModel()
        {
            // Descriptions here are single paragraphs; the longer one is joined from two string
            // literals into one text.
            Features = new ObservableCollection<FeatureItem>
            {
                new FeatureItem
                {
                    Title = "New Screen: Studs - Internal non-load bearing walls.",
                    Description = "Addition of new design screen catering for studs in internal non-load bearing walls."
                },
                new FeatureItem
                {
                    Title = "Drag and drop members",
                    Description = "The ability to drag and drop members in the project has been added to help simplify re-arranging previously designed members. " +
                    "Simply select and hold a member for a second, then drag and drop to the desired location"
                },
                new FeatureItem
                {
                    Title = "Desktop icon (Windows only)",
                    Description = "designIT will create a Desktop icon for Windows users"
                },
                new FeatureItem
                {
                    Title = "Minor issues",
                    Description = "Resolved several stability issues and minor UI glitches."
                },
            };

            // These descriptions separate their points with CR LF pairs, so they appear as
            // separate lines only where the view renders line breaks.
            PriorFeatures = new ObservableCollection<FeatureItem>
            {
                new FeatureItem
                {
                    Title = "v7.1.6, released February 2025",
                    Description = "-Addition of Ecko bracket range.\r\n"+
                    "-iPad tablets now have the full designIT7 range of screens\r\n"+
                    "-Minor bug fixes."
                },
                new FeatureItem
                {
                    Title = "v7.1.3, released January 2025",
                    Description = "-Minor bug fixes."
                },
                new FeatureItem
                {
                    Title = "v7.1.1, designIT Series 7",
                    Description = "Introduction of new major version of designIT 7" 
                },
            };

        }
    }
}
