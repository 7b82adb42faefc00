/*
 * Holds a gallery of images for binding and tells the UI when the gallery list is replaced. The
 * constructor takes a dictionary that maps titles to image names. BuildGallery then fetches the
 * bytes for each entry and appends one GalleryImage per entry to the list that ItemsList exposes.
 * Change notification goes through the PropertyChanged event, which OnPropertyChanged and
 * SetProperty raise.
 */
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using BrileVik_MAUI;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using designIT7.Helpers;
using designIT7.Models;
using Syncfusion.Maui.Data;
namespace designIT7.ViewModels
{
    public class InstallDetailsViewModel : INotifyPropertyChanged
    {
        #region " PropertyChanged "
        public event PropertyChangedEventHandler PropertyChanged;
        private List<GalleryImage> items = new List<GalleryImage>();
        private Dictionary<string, string> ImageList;
        public InstallDetailsViewModel(Dictionary<string, string> inImageList)
        {
            ImageList = inImageList;
        }
        public List<GalleryImage> ItemsList
        {
            get
            {
                return this.items;
            }

            set
            {
                // This is a reference comparison, so assigning the same list instance raises no
                // notification; adding items to the list in place does not refresh bindings.
                if (items == value)
                {
                    return;
                }

                items = value;
                OnPropertyChanged();
            }
        }
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        //OnPropertyChanged satisfies the INotifyPropertyChanged 
        //implementation. in MAUI it's recommended approach for ViewModels
        protected virtual void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {

            // Unlike the ItemsList setter, this raises PropertyChanged even when the value is
            // unchanged.
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private ImageSource GetImageSource(string ImageName)
        {
            Dummy dummyclass = new Dummy();
            // The resource name is the fixed prefix plus ImageName, read from the assembly that
            // contains Dummy.
            return ImageSource.FromResource("CALSAVIKImagery.Images." + ImageName, dummyclass.GetType().GetTypeInfo().Assembly);

        }

        public async Task BuildGallery(double availwid, double availhgt)
        {
            try
            {
                byte[] imageAsBytes = null;
                int dataindex = 0;
                foreach (KeyValuePair<string, string> imgset in ImageList)
                {

                    // The dictionary value names the image, and the country number comes from the
                    // current job's analysis. The key becomes the title.
                    imageAsBytes = BrileVik_MAUI.CALSAVIKImagery.GetImageBytes(imgset.Value, Globals.CurrentJobElement.CurrentAnalysis.CountryNumber, false);
                    byte[] currentBytes = imageAsBytes;
                    // Each iteration captures its own byte array, so the factory builds a fresh
                    // stream every time the source is read.
                    ImageSource ms = ImageSource.FromStream(() => new MemoryStream(currentBytes));
                    GalleryImage gi = new GalleryImage(dataindex)
                    {
                        Source = ms,
                        OrgImage = imageAsBytes,
                        Title = imgset.Key,
                    };
                    // Items are appended without a notification. Calling this twice adds
                    // duplicates whose indices restart at 0.
                    items.Add(gi);
                    dataindex++;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private Microsoft.Maui.Graphics.Size GetImageSize(string ImageName)
        {
            // The size comes from whatever IImageMetrics implementation DependencyService
            // resolves, using the country number in DITSettings.
            return DependencyService.Get<IImageMetrics>().GetImageMetric(ImageName, DITSettings.CountryNumber);
        }
        #endregion PropertyChanged
    }
}
