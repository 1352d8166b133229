/*
 * Exposes an integer and a button brush as bindable properties; each setter stores the value and
 * then raises a change notification for that property so bound views refresh.
 */
using System.Windows;
using System.Windows.Media;

namespace Termostat.Common.FlatTextBOX
{
    public class MonthEditVM : DalriLin.Common.BaseModel
    {
        private int _Monthbase;

        public int Monthbase
        {
            get
            {
                return _Monthbase;
            }

            set
            {
                // Notification is raised on every assignment, even when the new value equals the
                // old one.
                _Monthbase = value;
                OnPropertyChanged(() => Monthbase);
            }
        }

        private Brush _Buttonbackground;
        public Brush Buttonbackground
        {
            get
            {
                return _Buttonbackground;
            }

            set
            {
                _Buttonbackground = value;
                OnPropertyChanged(() => Buttonbackground);
            }
        }
    }
}
