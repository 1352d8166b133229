/*
 * Base for an editable setting that keeps two stacks: the top of RedoValue is the current edited
 * value and the top of UndoValue is the value the device holds. A third stack keeps values taken
 * back by Undo so that Redo can restore them. Input arrives either as typed text through StrValue,
 * which subclasses normalize, validate and convert, or as a typed value through Value. Both paths
 * push onto RedoValue, then recompute HasError and compare the two stack tops for HasChanged.
 * SetValue_n loads a value as both current and device value, and Upload accepts the current value
 * as the device value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Termostat.ContentClasess
{
    /// <summary>
    /// Базовый контент параметра: текущее значение (вершина RedoValue) и значение прибора
    /// (вершина UndoValue), строка с форматом, проверка, флаги изменения и ошибки с событиями.
    /// </summary>
    public abstract class EXTContent<T> : DalriLin.Common.BaseModel, IDBARSContent
    {
        public delegate void ContentChangedHandler(object sender, UEventPools.ElementEventArgs eventArgs);
        public delegate void ContentErrorHandler(object sender, UEventPools.ElementEventArgs eventArgs);

        public event ContentChangedHandler eHAS_Changed;
        public event ContentErrorHandler eHAS_Error;

        protected const String Prev = "cтарое значение";
        protected const String NewValue = "новое значение";

        #region поля
        protected T _Value;
        protected T _BasicValue;
        protected string _StrValue;
        protected string _Format;
        protected string _Name;
        protected string _description;
        protected bool _HasError;
        protected bool _HasChanged;
        protected bool _NeedShowLamp;
        protected bool _OnlyOneStep;
        protected string _msgonCH = "";
        public int indexarray;

        protected Stack<T> UndoValue;
        protected Stack<T> RedoValue;
        //значения, снятые отменой, для повтора
        private Stack<T> UndoneValue = new Stack<T>();

        //построители текста сообщения об изменении (если не заданы - виртуальные методы)
        public Func<string> FunctionOnchengedmsg;
        public Func<string> FunctionStrGetPreVal;
        public Func<string> FunctionStrGetVal;
        #endregion

        #region Конструкторы
        public EXTContent()
        {
            UndoValue = new Stack<T>();
            RedoValue = new Stack<T>();
            _NeedShowLamp = true;
        }

        public EXTContent(EXTContent<T> Copy)
        {
            // A Stack enumerates from top to bottom, so reversing before refilling pushes the
            // oldest item first and the copy keeps the same top; UndoneValue, event subscribers
            // and the Func builders are not copied.
            UndoValue = new Stack<T>(Copy.UndoValue.Reverse());
            RedoValue = new Stack<T>(Copy.RedoValue.Reverse());
            _Value = Copy._Value;
            _BasicValue = Copy._BasicValue;
            _StrValue = Copy._StrValue;
            _Format = Copy._Format;
            _Name = Copy._Name;
            _description = Copy._description;
            _HasError = Copy._HasError;
            _HasChanged = Copy._HasChanged;
            _NeedShowLamp = Copy._NeedShowLamp;
            _OnlyOneStep = Copy._OnlyOneStep;
            _msgonCH = Copy._msgonCH;
            indexarray = Copy.indexarray;
        }
        #endregion

        #region EXTContent virtual Method
        /// <summary> нормализация введённой строки </summary>
        public abstract string StrSetVal(string value);
        /// <summary> значение из строки _StrValue (вызывается только если isValid) </summary>
        public abstract T Converter();
        /// <summary> проверка строки _StrValue </summary>
        public abstract bool isValid();
        #endregion

        #region для Онлайна
        public virtual T GetValue()
        {
            try
            {
                // Peek throws on an empty stack, and the catch then falls back to _Value, the same
                // field Value returns.
                return RedoValue.Peek();
            }
            catch
            {
                return _Value;
            }
        }

        public virtual T GetPreValue()
        {
            try
            {
                return UndoValue.Peek();
            }
            catch
            {
                // With no device value recorded, the current value stands in as the previous one,
                // so the pair compares equal and nothing counts as changed.
                return GetValue();
            }
        }

        public virtual string StrGetVal()
        {
            // An empty format falls back to "{0}"; a format such as "{0:0.0##}" must therefore
            // contain the {0} placeholder itself.
            return String.Format(_provider, String.IsNullOrEmpty(_Format) ? "{0}" : _Format, GetValue());
        }

        public virtual string StrGetPreVal()
        {
            return String.Format(_provider, String.IsNullOrEmpty(_Format) ? "{0}" : _Format, GetPreValue());
        }

        public virtual string Onchengedmsg()
        {
            if (_HasChanged)
            {
                string preVal = FunctionStrGetPreVal != null ? FunctionStrGetPreVal() : StrGetPreVal();
                string newVal = FunctionStrGetVal != null ? FunctionStrGetVal() : StrGetVal();
                // Name is padded to 16 and the label to 17, so the first "=" lands at column 33;
                // the second line right-aligns its label to 31 and adds two spaces, putting its
                // "=" in the same column. A Name longer than 16 characters pushes the first line
                // out of alignment.
                return String.Format("{0,-16}{1,-17}= {2,-15}\n{3,31}  = {4,-17}", Name, Prev, preVal, NewValue, newVal);
            }
            else
                return "";
        }

        /// <summary>
        /// Новое текущее значение: при OnlyOneStep стек хранит только его.
        /// </summary>
        public virtual void SetValue(T value)
        {
            _Value = value;
            // With OnlyOneStep the stack never holds more than this value; otherwise it grows by
            // one per call and Count2 reports the depth.
            if (_OnlyOneStep) RedoValue.Clear();
            // Only pushes and notifies; the text, error and change flags are refreshed by the
            // Value and StrValue setters, not here.
            RedoValue.Push(_Value);
            OnPropertyChanged(() => Count2);
            OnPropertyChanged(() => Value);
        }

        /// <summary>
        /// Значение прибора (с чем сравнивается текущее).
        /// </summary>
        public virtual void SetPrevValue(T value)
        {
            // Same one-element rule for the device-value stack, reported by Count1.
            if (_OnlyOneStep) UndoValue.Clear();
            UndoValue.Push(value);
            OnPropertyChanged(() => Count1);
        }

        /// <summary>
        /// Загрузка значения из прибора/файла: оно становится и текущим и прежним, изменения нет.
        /// </summary>
        public virtual void SetValue_n(T value)
        {
            _BasicValue = value;
            SetValue(value);
            SetPrevValue(value);
            // Clearing the taken-back values means Redo cannot restore an edit made before the
            // load.
            UndoneValue.Clear();
            _StrValue = StrGetVal();
            OnPropertyChanged(() => StrValue);
            OnPropertyChanged(() => PrevValue);
            // The error is computed from the freshly formatted text, so a loaded value outside a
            // subclass's limits shows as an error at once.
            HasError = !isValid();
            // Set directly rather than through CheckChanged; the setter still raises eHAS_Changed
            // and resets msgonCH to an empty string.
            HasChanged = false;
        }

        /// <summary>
        /// Выгрузка: текущее значение принимается как значение прибора, флаг изменения снимается,
        /// отображение обновляется.
        /// </summary>
        public virtual void Upload()
        {
            // The device value becomes the current one while the current stack is left as is, so
            // the two tops compare equal until the next edit.
            SetPrevValue(GetValue());
            UndoneValue.Clear();
            _StrValue = StrGetVal();
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => StrValue);
            OnPropertyChanged(() => PrevValue);
            HasChanged = false;
        }

        /// <summary> возврат к значению прибора </summary>
        public virtual void Undo()
        {
            // Nothing to undo while the current value already equals the device value.
            if (!_HasChanged) return;
            UndoneValue.Push(GetValue());
            // Goes through the Value setter, so the device value is pushed as the new current
            // value and CheckChanged then clears HasChanged. With current 5 and device 3, for
            // example, 5 is saved for Redo and the current value becomes 3.
            Value = GetPreValue();
        }

        /// <summary> повтор отменённого значения </summary>
        public virtual void Redo()
        {
            if (UndoneValue.Count == 0) return;
            // Also goes through the Value setter; in the example above 5 becomes current again and
            // HasChanged turns true. The taken-back stack is cleared only by SetValue_n and
            // Upload.
            Value = UndoneValue.Pop();
        }

        /// <summary> сравнение текущего значения с прежним </summary>
        protected void CheckChanged()
        {
            // Default equality is exact, so for float 1.0 and 1.0000001 count as different values.
            HasChanged = !EqualityComparer<T>.Default.Equals(GetValue(), GetPreValue());
        }
        #endregion

        #region Свойства
        public T Value
        {
            get { return _Value; }
            set
            {
                SetValue(value);
                // The text must be refreshed before isValid, because validation reads _StrValue
                // rather than the value itself.
                _StrValue = StrGetVal();
                OnPropertyChanged(() => StrValue);
                HasError = !isValid();
                CheckChanged();
            }
        }

        public string StrValue
        {
            get { return _StrValue; }
            set
            {
                // The normalized text is kept even when it fails, so the field still shows what
                // was typed while HasError is set and the stored value stays unchanged.
                _StrValue = StrSetVal(value);
                if (isValid())
                {
                    // Converter is reached only after the check has passed, so it parses text
                    // already known to be a valid number.
                    SetValue(Converter());
                    HasError = false;
                    CheckChanged();
                }
                else
                    HasError = true;
                OnPropertyChanged(() => StrValue);
            }
        }

        public T PrevValue
        {
            get { return GetPreValue(); }
            set
            {
                // Unlike the Value setter, this does not rerun CheckChanged, so HasChanged keeps
                // its old state until the next edit.
                SetPrevValue(value);
                OnPropertyChanged(() => PrevValue);
            }
        }

        public bool HasChanged
        {
            get { return _HasChanged; }
            set
            {
                _HasChanged = value;
                // _HasChanged is assigned first because Onchengedmsg reads it; when the flag is
                // false the message becomes empty.
                msgonCH = FunctionOnchengedmsg != null ? FunctionOnchengedmsg() : Onchengedmsg();
                // Raised on every assignment, even when the flag keeps the same value.
                eHAS_Changed?.Invoke(this, new UEventPools.ElementEventArgs(_HasChanged));
                OnPropertyChanged(() => HasChanged);
            }
        }

        public bool HasError
        {
            get { return _HasError; }
            set
            {
                _HasError = value;
                // Likewise raised on every assignment, whether or not the flag changes.
                eHAS_Error?.Invoke(this, new UEventPools.ElementEventArgs(_HasError));
                OnPropertyChanged(() => HasError);
            }
        }

        public string msgonCH
        {
            get { return _msgonCH; }
            set { _msgonCH = value; OnPropertyChanged(() => msgonCH); }
        }

        public bool NeedShowLamp
        {
            get { return _NeedShowLamp; }
            set { _NeedShowLamp = value; OnPropertyChanged(() => NeedShowLamp); }
        }

        public bool OnlyOneStep
        {
            get { return _OnlyOneStep; }
            // Affects only later pushes; stacks already holding more than one value are not
            // trimmed.
            set { _OnlyOneStep = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged(() => Name); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged(() => Description); }
        }

        public string Format
        {
            get { return _Format; }
            set { _Format = value; OnPropertyChanged(() => Format); }
        }

        public int indexarray_2
        {
            get { return indexarray; }
        }

        public int Count1
        {
            get { return UndoValue.Count; }
        }

        public int Count2
        {
            get { return RedoValue.Count; }
        }
        #endregion
    }
}
