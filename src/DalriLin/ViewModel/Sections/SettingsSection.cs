/*
 * Base class for settings sections: it keeps the content slots in Contens, one change flag and one
 * error flag per slot, and the tree node id whose lamps it drives. A derived constructor calls the
 * base constructor to size the arrays, then fills Contens and subscribes each slot to
 * Item_eHAS_Changed and Item_eHAS_Error. Those handlers store the slot flag, call the ItemChanged
 * hook for changes, and assign HasChanged or HasError as the OR of all flags. Each assignment
 * raises the local event, fires the tree lamp event in the event pool for _idPoint and raises
 * PropertyChanged.
 */
using Termostat.ContentClasess;
using UEventPools;
using Unversal.Interfaces;

namespace DalriLin.ViewModel.Sections
{
    /// <summary>
    /// Общее для разделов системных настроек: значения в Contens, флаги изменения и ошибки каждого
    /// значения, лампы узла дерева idPoint (OntreeLampChanged/OntreeLampError).
    /// </summary>
    public abstract class SettingsSection : Common.BaseModel
    {
        public delegate void ContentChangedHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public delegate void ContentErrorHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public bool[] HASError_2;
        public bool[] HASChanged_2;
        public int indexarray;

        protected IEXTContent[] Contens;

        private readonly long _idPoint;

        /// <summary>
        /// count must equal the number of slots the derived class fills; a slot index outside it
        /// makes the handlers fail silently.
        /// </summary>
        protected SettingsSection(int count, long idPoint)
        {
            HASError_2 = new bool[count];
            HASChanged_2 = new bool[count];
            Contens = new IEXTContent[count];
            _idPoint = idPoint;
        }

        #region Handlers
        protected void Item_eHAS_Error(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                var sender_2 = (IEXTContent)sender;
                // A failed cast or an out-of-range index is swallowed, and HasError is still
                // recomputed from the existing flags.
                this.HASError_2[sender_2.indexarray_2] = ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
            }
            catch { }
            this.HasError = hasitError();
        }

        protected void Item_eHAS_Changed(object sender, UEventPools.ElementEventArgs eventArgs)
        {
            try
            {
                var sender_2 = (IEXTContent)sender;
                this.HASChanged_2[sender_2.indexarray_2] = ElementEventArgs.GetBoolValueFromEventArg(eventArgs);
                // The hook runs after the flag is stored and before HasChanged is recomputed; an
                // exception thrown by an override is swallowed here too.
                ItemChanged(sender_2.indexarray_2);
            }
            catch { }
            this.HasChanged = isitchanged();
        }

        /// <summary>
        /// Значение index изменилось (или вернулось к значению прибора).
        /// </summary>
        protected virtual void ItemChanged(int index)
        {
        }
        #endregion

        #region Event
        public event ContentChangedHandler eHAS_Changed;
        public event ContentErrorHandler eHAS_Error;

        protected bool _HasChanged;
        /// <summary>
        /// Fires the local event, the lamp event and PropertyChanged on every assignment, even when
        /// the value repeats.
        /// </summary>
        public bool HasChanged
        {
            get { return _HasChanged; }
            set
            {
                _HasChanged = value;
                eHAS_Changed?.Invoke(this, new ElementEventArgs(_HasChanged));
                Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampChanged.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(_idPoint, _HasChanged)));
                OnPropertyChanged(() => HasChanged);
            }
        }
        protected bool _HasError;
        public bool HasError
        {
            get { return _HasError; }
            set
            {
                _HasError = value;
                eHAS_Error?.Invoke(this, new ElementEventArgs(_HasError));
                Singleton<Termostat.units.AppContext>.Instance.Eventpool.FireEvent(EventPoolEnum.EventPoolAllowedEvents.OntreeLampError.ToString(), this, new UEventPools.ElementEventArgs(new Common.ActivateParam(_idPoint, _HasError)));
                OnPropertyChanged(() => HasError);
            }
        }

        /// <summary>
        /// True if any slot is flagged; a section with count 0 always gives false.
        /// </summary>
        protected virtual bool isitchanged()
        {
            for (int i = 0; i < HASChanged_2.Length; i++)
                if (HASChanged_2[i] == true)
                    return true;
            return false;
        }
        protected virtual bool hasitError()
        {
            for (int i = 0; i < HASError_2.Length; i++)
                if (HASError_2[i] == true)
                    return true;
            return false;
        }
        #endregion
    }
}
