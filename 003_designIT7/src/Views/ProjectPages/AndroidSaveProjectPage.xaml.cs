/*
 * Lets the user type a project name and hands it back: Save raises ProjectSaved with the box's
 * current text, and the subscriber decides what to do with it.
 */
using Microsoft.Maui.Controls;

namespace designIT7.Views.ProjectPages;

public partial class AndroidSaveProjectPage : ContentPage
    {
        public event EventHandler<string> ProjectSaved;

        public AndroidSaveProjectPage(string ProjectName)
        {
            InitializeComponent();
            txtName.Text = ProjectName;
            Title = "Save Project";
        }
        void btnSave_Clicked(object sender, EventArgs e)
        {
            ProjectSaved?.Invoke(this, txtName.Text);
        }
        void txtName_TextChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            // The Save button is turned off while the box is empty and back on once it holds at
            // least one character.
            btnSave.IsEnabled = txtName.Text.Length > 0;
        }
    }
