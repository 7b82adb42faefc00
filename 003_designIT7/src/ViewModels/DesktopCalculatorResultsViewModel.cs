/*
 * Holds no state; its constructor does nothing and it declares no other members.
 */
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

namespace designIT7.ViewModels
{
    public class DesktopCalculatorResultsViewModel
    {
        public DesktopCalculatorResultsViewModel()
        {
            
        }

      
    }
}
