/*
 * Gives model classes a shared PropertyChanged event that subclasses raise by property name.
 */
using System.ComponentModel;

namespace CoreAutentico.model
{
    public class BasePropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BasePropertyChanged()
        {

        }


        public void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so invoking it would throw.
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
