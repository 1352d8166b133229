/*
 * Holds a BoolContent and raises a change notification whenever the value is assigned.
 */
using Termostat.ContentClasess;

namespace DalriLin.ContentClassView
{
    public class ExtBoolVM: DalriLin.Common.BaseModel
    {
        private BoolContent _data;

        //Obecna wartość
        public BoolContent data
        {
            get { return _data; }
            set
            {
                _data = value;
                // Runs after the assignment, so listeners read the new value.
                OnPropertyChanged(() => data);
            }
        }
    }
}
