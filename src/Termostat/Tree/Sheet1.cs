namespace Termostat.Tree
{
    /// <summary>
    /// Лист дерева (раздел настроек, архив, ТВ и т.д.); у листа ТВ Shema - номер схемы измерения
    /// </summary>
    public class Sheet1 : TreeNode
    {
        protected string _Shema;
        protected uint _WorkMode;

        public string Shema
        {
            get { return _Shema; }
            set { _Shema = value; OnPropertyChanged(() => Shema); }
        }

        public uint WorkMode
        {
            get { return _WorkMode; }
            set { _WorkMode = value; OnPropertyChanged(() => WorkMode); }
        }
    }
}
