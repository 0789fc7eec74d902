using System;

namespace RenleZa
{
    /// <summary>
    /// AddToHistory tells the form whether the change that caused the refresh goes into the
    /// filter's undo history.
    /// </summary>
    public class RefreshControlsEventArgs : EventArgs
    {
        private bool addToHistory;

        public RefreshControlsEventArgs(bool addToHistory)
        {
            this.addToHistory = addToHistory;
        }

        public bool AddToHistory
        {
            get { return addToHistory; }
        }
    }
}
