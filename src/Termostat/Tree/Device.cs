namespace Termostat.Tree
{
    /// <summary>
    /// Прибор - корень дерева (код 0xA0)
    /// </summary>
    public class Device : TreeNode
    {
        protected string _hTooltip;
        protected uint _WorkMode;
        protected string _SerNum;

        public string hTooltip
        {
            get { return _hTooltip; }
            set { _hTooltip = value; OnPropertyChanged(() => hTooltip); }
        }

        /// <summary>
        /// Режим работы прибора (универсальный / исходный)
        /// </summary>
        public uint WorkMode
        {
            get { return _WorkMode; }
            set { _WorkMode = value; OnPropertyChanged(() => WorkMode); }
        }

        /// <summary>
        /// Заводской номер
        /// </summary>
        public string SerNum
        {
            get { return _SerNum; }
            set { _SerNum = value; OnPropertyChanged(() => SerNum); }
        }
    }
}
