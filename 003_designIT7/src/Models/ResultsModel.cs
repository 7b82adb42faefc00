/*
 * Wraps a single text value that is set through the constructor.
 */
namespace designIT7.Models
{
    public class ResultsModel
    {
        public ResultsModel(string testtext)
        {
            TestText = testtext;
        }

        public string TestText { get; set; }

    }
}
