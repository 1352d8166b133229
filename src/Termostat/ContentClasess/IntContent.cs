namespace Termostat.ContentClasess
{
    /// <summary>
    /// Целый параметр (период опроса, день отчёта и т.п.) с пределами Min..Max, вводимый строкой.
    /// </summary>
    public class IntContent : NumContent<int>
    {
        #region Конструкторы
        public IntContent(IntContent Copy)
            : base(Copy)
        {
        }

        public IntContent(int Val, string name, int __Min, int __Max, int __indexarray)
            : this(Val, name, __Min, __Max, "{0}", __indexarray)
        {
        }

        public IntContent(int Val, string name, int __Min, int __Max, string __Format, int __indexarray)
            : base(Val, name, __Min, __Max, __Format, "", __indexarray)
        {
        }
        #endregion
    }
}
