/*
 * Bindable payload for the generic message dialog: Message and Id raise PropertyChanged when
 * assigned so bound text updates, and OnClosed is an optional callback the dialog runs after
 * closing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ECUTesterSoftware.Data
{
    public class GenericDialogMessage : INotifyPropertyChanged
    {
        public CurrentState State { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _message;
        private string _id;

        public string Message
        {
            get => _message; set
            {
                _message = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Key that the dialog passes to MainWindow.AddToIgnored when the user ticks the ignore
        /// box.
        /// </summary>
        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                NotifyPropertyChanged();
            }
        }

        public Action OnClosed { get; set; }
    }
}
