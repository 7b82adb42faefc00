/*
 * Edits a job's specifier contact details. SpecifierViewInit builds a SpecifierViewModel for the
 * job and makes it the binding context. After that, each entry's text-change handler copies the
 * new text into the matching view-model property and raises SpecifierChanged through
 * PropertyHasChanged. Focus events are forwarded as FocusChanged. Both notifications carry this
 * view as sender and empty EventArgs, so listeners learn that something changed but not which
 * field.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;

namespace designIT7.Views.ProjectPages;

public partial class SpecifierView : ContentView
{
    /// <summary>
    /// These are public delegate fields, not events. Outside code can invoke them directly, and
    /// assigning one with = replaces any handlers already attached.
    /// </summary>
    public EventHandler SpecifierChanged;
    public EventHandler FocusChanged;
    public EventHandler SaveProject;

    private bool mChanged;

    public global::designIT7.ViewModels.SpecifierViewModel viewmodel { get; set; }

    public global::solsaFen.Members.calsavikCS_Job TheProject { get; set; }

    public SpecifierView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Must run before any edit reaches the handlers below, because they all write to viewmodel and
    /// would throw a NullReferenceException while it is null. Calling it again swaps in a fresh
    /// view model for the new job.
    /// </summary>
    public void SpecifierViewInit(global::solsaFen.Members.calsavikCS_Job job, bool isSettings)
    {
        TheProject = job;
        viewmodel = new global::designIT7.ViewModels.SpecifierViewModel(job, isSettings);
        // Assigning BindingContext after the view model is fully constructed means the view's
        // bindings resolve against a complete object.
        BindingContext = viewmodel;
    }

    private void TxtSpecifierPhone_TextChanged(object sender, TextChangedEventArgs e)
    {
        viewmodel.SpecifierPhone = txtSpecifierPhone.Text;
        PropertyHasChanged();
    }

    private void TxtAddress1_TextChanged(object sender, TextChangedEventArgs e)
    {
        viewmodel.SpecifierAddress1 = txtAddress1.Text;
        PropertyHasChanged();
    }

    private void TxtSpecifierEmail_TextChanged(object sender, TextChangedEventArgs e)
    {
        viewmodel.SpecifierEmail = txtSpecifierEmail.Text;
        // The specifier name, business and email entries get this hint. A placeholder shows only
        // while the entry is empty, so it never needs clearing.
        if (string.IsNullOrEmpty(txtSpecifierEmail.Text))
        {
            txtSpecifierEmail.Placeholder = "Mandatory field";
        }
        PropertyHasChanged();
    }

    private void TxtSpecifierCity_TextChanged(object sender, TextChangedEventArgs e)
    {
        viewmodel.SpecifierCity = txtSpecifierCity.Text;
        PropertyHasChanged();
    }

    private void TxtSpecifierBusiness_TextChanged(object sender, TextChangedEventArgs e)
    {
        viewmodel.SpecifierBusiness = txtSpecifierBusiness.Text;
        if (string.IsNullOrEmpty(txtSpecifierBusiness.Text))
        {
            txtSpecifierBusiness.Placeholder = "Mandatory field";
        }
        PropertyHasChanged();
    }

    private void TxtSpecifier_TextChanged(object sender, TextChangedEventArgs e)
    {
        viewmodel.SpecifierName = txtSpecifier.Text;
        if (string.IsNullOrEmpty(txtSpecifier.Text))
        {
            txtSpecifier.Placeholder = "Mandatory field";
        }
        PropertyHasChanged();
    }

    private void TxtSpecifierPostCode_TextChanged(object sender, TextChangedEventArgs e)
    {
        viewmodel.SpecifierPostCode = txtSpecifierPostCode.Text;
        PropertyHasChanged();
    }

    private void TxtAddress2_TextChanged(object sender, TextChangedEventArgs e)
    {
        viewmodel.SpecifierAddress2 = txtAddress2.Text;
        PropertyHasChanged();
    }

    private void TxtAddress1_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Reacts only to Text notifications and ignores the entry's other property changes.
        if (e.PropertyName == "Text")
        {
            viewmodel.SpecifierAddress1 = txtAddress1.Text;
            PropertyHasChanged();
        }
    }

    private void PropertyHasChanged()
    {
        // With no subscriber the notification is dropped, but the view model has already been
        // updated either way.
        if (SpecifierChanged != null)
        {
            SpecifierChanged.Invoke(this, new EventArgs());
        }
    }

    private void txt_Focused(object sender, FocusEventArgs e)
    {
        // The focused entry is not passed on, because subscribers receive this view as sender.
        if (FocusChanged != null)
        {
            FocusChanged.Invoke(this, new EventArgs());
        }
    }
}
