namespace Termostat.ContentClasess
{
    /// <summary>
    /// Беззнаковый параметр (адрес, коды выбора, маски НС) с пределами Min..Max, вводимый строкой.
    /// </summary>
    public class UIntContent : NumContent<uint>
    {
        #region Конструкторы
        public UIntContent(UIntContent Copy)
            : base(Copy)
        {
        }

        public UIntContent(uint Val, string name, uint __Min, uint __Max, int __indexarray)
            : this(Val, name, __Min, __Max, "{0}", __indexarray)
        {
        }

        public UIntContent(uint Val, string name, uint __Min, uint __Max, string __Format, int __indexarray)
            : base(Val, name, __Min, __Max, __Format, "", __indexarray)
        {
        }
        #endregion
    }
}
