/*
 * Builds a gallery of resized images for a detail view and shows a larger preview of the one
 * picked. The image names come from the dictionary given to the constructor. BuildGallery loads
 * each image's bytes, shrinks it through the IImageResize service to fit a 400 by 300 box, and
 * adds it to Images. PreviewImageCommand loads the chosen image from an embedded resource into
 * PreviewImage.
 */
using BrileVik_MAUI;
using designIT7.Models;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace designIT7.ViewModels
{
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Reflection;
    using System.Windows.Input;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Storage;
    using designIT7.Helpers;
    using designIT7.Models;
    using designIT7.Services;

    public class DetailViewModel : BaseViewModel
    {
        private ObservableCollection<GalleryImage> _images = new ObservableCollection<GalleryImage>();
        private ICommand _previewImageCommand;
        private ImageSource _previewImage;
        /// <summary>
        /// Only the values are used, as image names; their enumeration order sets both the gallery
        /// index and the preview lookup.
        /// </summary>
        private Dictionary<string, string> ImageList;

        public DetailViewModel(Dictionary<string,string> inImageList)
        {
            this.ImageList = inImageList;
        }



        public ObservableCollection<GalleryImage> Images => _images;

        public ImageSource PreviewImage
        {
            get => _previewImage;
            set => SetProperty(ref _previewImage, value, "PreviewImage");
        }

        public async Task BuildGallery()
        {
            try
            {
                byte[] imageAsBytes;
                ObservableCollection<GalleryImage> gallery = new ObservableCollection<GalleryImage>();
                double _w = 400;
                double _h = 300;
                double _rescale = 1;
                Size _size;
                int i = 0;
                foreach (var img in this.ImageList)
                {
                    imageAsBytes = CALSAVIKImagery.GetImageBytes(img.Value, Globals.CurrentJobElement.CurrentAnalysis.CountryNumber);

                    IImageResize service = DependencyService.Get<IImageResize>();
                    _size = this.GetImageSize(img.Value);
                    // Landscape images are scaled to 400 wide and all others, square ones
                    // included, to 300 high; 800×600 becomes 400×300, 600×900 becomes 200×300, and
                    // 1000×1000 becomes 300×300.
                    if (_size.Width > _size.Height)
                    {
                        _rescale = _w / _size.Width;

                    }
                    else
                    {
                        _rescale = _h / _size.Height;
                    }

                    imageAsBytes = service.ResizeImage(imageAsBytes, (float)(_size.Width * _rescale), (float)(_size.Height * _rescale));

                    // The stream factory opens a fresh MemoryStream over these bytes each time the
                    // source is read.
                    byte[] streamBytes = imageAsBytes;
                    ImageSource image = ImageSource.FromStream(() => new MemoryStream(streamBytes));
                    // i becomes the image's index, matching the position that PreviewImageCommand
                    // later uses to look up the name.
                    Images.Add(new GalleryImage(i) { Source = image, OrgImage = imageAsBytes });
                    i++;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private Size GetImageSize(string ImageName)
        {
            IImageMetrics imgFactory = DependencyService.Get<IImageMetrics>();

            return imgFactory.GetImageMetric(ImageName, DITSettings.CountryNumber);
        }

        public ICommand PreviewImageCommand
        {
            get
            {
                try
                {
                    return _previewImageCommand ?? new Command<int>((index) =>
                {
                    // Negative indexes leave the preview unchanged.
                    if (index >= 0)
                    {
                        // ElementAt walks the dictionary's values up to the given position.
                        PreviewImage = GetImageSource (this.ImageList.Values.ElementAt(index));
                    }
                });
                }
                catch (Exception ex) { throw ex; }
                
            }
        }

        private ImageSource GetImageSource(string ImageName)
        {
            Dummy dummy = new Dummy();
            // Dummy's type is used to locate this assembly, so that the embedded resource can be
            // found by its prefixed name.
            ImageSource imgSrc = ImageSource.FromResource("CHHImagery.Images." + ImageName, dummy.GetType().GetTypeInfo().Assembly);
            return imgSrc;

        }

    }
    /// <summary>
    /// An empty type used only to reach its assembly when loading resources.
    /// </summary>
    public class Dummy { }




}
