/*
 * Holds a 10-bit mask in a UIntContent and exposes each bit as a boolean (b0 to b9) for binding,
 * plus the mask as a bit string. Every bit setter rewrites value1.Value through setbit, which
 * raises change notifications for value1 and sValue, and then the property raises one for itself.
 */
using DalriLin.Common;
using Termostat.ContentClasess;

namespace SelbeMex.Win
{
    /// <summary>
    /// Модель окна маски НС дискретного выхода ТВ: 10 битов маски, value1 - маска целиком.
    /// </summary>
    public class TVDoutModel : BaseModel
    {
        public const int BitCount = 10;

        public TVDoutModel(uint __mask_ns_outi)
        {
            value1 = new UIntContent(__mask_ns_outi, "Маска НС", 0, 1111111111, 0);
        }

        private UIntContent _value1;
        /// <summary>
        /// маска, которую окно возвращает вызвавшему
        /// </summary>
        public UIntContent value1
        {
            get { return _value1; }
            set { _value1 = value; OnPropertyChanged(() => value1); }
        }

        /// <summary>
        /// маска в виде строки битов, старший слева
        /// </summary>
        public string sValue { get { return BConverter.GetbitList(value1.Value, BitCount); } }

        /// <summary>
        /// For mask 5 (binary 101), bits 0 and 2 read true and bit 1 reads false.
        /// </summary>
        private bool getbit(int i) { return ((value1.Value >> i) & 1) == 1; }
        private void setbit(int i, bool v)
        {
            uint m = value1.Value;
            // Only bit i changes. For example, setting bit 3 on mask 5 gives 13, and clearing bit
            // 0 on mask 5 gives 4. Bits above 9 are kept as they are.
            if (v) m |= (1u << i); else m &= ~(1u << i);
            value1.Value = m;
            // sValue has no backing field, so its notification has to be raised here whenever the
            // mask changes.
            OnPropertyChanged(() => value1);
            OnPropertyChanged(() => sValue);
        }

        public bool b0 { get { return getbit(0); } set { setbit(0, value); OnPropertyChanged(() => b0); } }
        public bool b1 { get { return getbit(1); } set { setbit(1, value); OnPropertyChanged(() => b1); } }
        public bool b2 { get { return getbit(2); } set { setbit(2, value); OnPropertyChanged(() => b2); } }
        public bool b3 { get { return getbit(3); } set { setbit(3, value); OnPropertyChanged(() => b3); } }
        public bool b4 { get { return getbit(4); } set { setbit(4, value); OnPropertyChanged(() => b4); } }
        public bool b5 { get { return getbit(5); } set { setbit(5, value); OnPropertyChanged(() => b5); } }
        public bool b6 { get { return getbit(6); } set { setbit(6, value); OnPropertyChanged(() => b6); } }
        public bool b7 { get { return getbit(7); } set { setbit(7, value); OnPropertyChanged(() => b7); } }
        public bool b8 { get { return getbit(8); } set { setbit(8, value); OnPropertyChanged(() => b8); } }
        public bool b9 { get { return getbit(9); } set { setbit(9, value); OnPropertyChanged(() => b9); } }
    }
}
