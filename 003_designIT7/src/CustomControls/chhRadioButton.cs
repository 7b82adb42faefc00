/*
 * A RadioButton subclass that carries an identifying name, tag and number plus an optional linked
 * input field, exposes its Content as a string Text, and switches its text colour between black
 * and grey whenever IsEnabled changes.
 */
using System.Runtime.CompilerServices;
using galriTia;
using designIT7;
using Microsoft.Maui.Graphics;

namespace designIT7.CustomControls
{
    public class calsavikRadioButton : RadioButton, IButtonController
    {
        public string Name { get; set; }
        public string Tag { get; set; }
        public int Id { get; set; }

        public calsavikSCR_InputField calsavikInputFld { get; set; }
        public calsavikRadioButton()
        {
            // Each instance gets a fresh GUID string as its Name, so names differ unless a caller
            // overwrites them.
            Name = Guid.NewGuid().ToString();
            TextColor = (Color)Application.Current.Resources["TEXTENABLED"];
        }
        public calsavikRadioButton(calsavikSCR_InputField inp)
        {
            calsavikInputFld = inp;
            Name = Guid.NewGuid().ToString();
        }


        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Runs after the base handler, so the colour follows the new IsEnabled value; once
            // IsEnabled changes, black or grey replaces the colour the default constructor set
            // from the TEXTENABLED resource.
            if (propertyName == "IsEnabled")
            {
                if (IsEnabled)
                    TextColor = Colors.Black;
                else
                    TextColor = Colors.Grey;
            }
        }
        public string Text
        {
            get { return (Content).ToString(); }
            set { Content = value; }
        }

        //--------------------------------------------------------------
        public void SendClicked()
        {
        }
        //--------------------------------------------------------------
        public void SendPressed()
        {
        }
        //--------------------------------------------------------------
        public void SendReleased()
        {
        }
    }
}
