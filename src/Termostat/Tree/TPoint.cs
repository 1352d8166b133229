namespace Termostat.Tree
{
    /// <summary>
    /// Точка таблицы дерева: ключ имени, признаки (можно менять, может быть ошибка, можно скрыть)
    /// и код узла
    /// </summary>
    public class TPoint
    {
        public TPoint(int _Value, bool _CanCh, bool _CanEr, bool _CanV, long _id)
        {
            Value = _Value;
            CanCh = _CanCh;
            CanEr = _CanEr;
            CanV = _CanV;
            id = _id;
        }

        public int Value { get; set; }

        public bool CanCh { get; set; }

        public bool CanEr { get; set; }

        public bool CanV { get; set; }

        public long id { get; set; }
    }
}
