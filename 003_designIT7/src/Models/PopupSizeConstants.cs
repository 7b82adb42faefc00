/*
 * Builds a fixed set of popup sizes. Tiny, Small and MultiButtons are constant, while Medium and
 * Large scale with the main display. All values are read once, in the constructor, so later
 * display changes are not picked up.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace designIT7.Models
{
    public class PopupSizeConstants
    {
        public PopupSizeConstants() {
            Tiny = new Size(100, 100);
            Small = new Size(300, 300);
            
            // Pixels divided by density give device-independent units. A 2000×1200 px display at
            // density 2 is 1000×600 units, so Medium is 500×300.
            Medium = new Size(
                0.5 * (DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density),
                0.5 * (DeviceDisplay.Current.MainDisplayInfo.Height / DeviceDisplay.Current.MainDisplayInfo.Density));
            
            // Large takes 90% of the width and 80% of the height, so the same display gives
            // 900×480.
            Large = new Size(
                0.9 * (DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density),
                0.8 * (DeviceDisplay.Current.MainDisplayInfo.Height / DeviceDisplay.Current.MainDisplayInfo.Density));

            MultiButtons = new Size(500, 300);
        }

        public Size Tiny { get; }
        public Size Small { get; }
        public Size Medium { get; }
        public Size Large { get; }
        public Size MultiButtons { get; }
    }
}
