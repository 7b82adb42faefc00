/*
 * Turns a block of notes text into a bindable list with one InstallNote per line.
 */
using designIT7.Helpers;
using designIT7.Models;
using System;
using System.Collections.Generic;

namespace designIT7.ViewModels
{
    public class InstallNotesViewModel : BaseViewModel 
    {
        public ObservableRangeCollection<InstallNote> InstallNotes { get; } = new ObservableRangeCollection<InstallNote>();
        public void SetInstallNotes(string notesstring)
        {
            // Splits on '\n' only, so a '\r' from Windows line endings stays at the end of each
            // line. An empty string still yields one empty note, and null input throws.
            string[] lines = notesstring.Split('\n');
            List<InstallNote> notes = new List<InstallNote>();
            foreach (string lineitem in lines) 
            {
                notes.Add(new InstallNote(lineitem));
            }
            // Swaps the whole list in one update.
            InstallNotes.ReplaceRange(notes);
        }
    }
}
