using System.Windows.Input;

namespace Termostat.Tree
{
    /// <summary>
    /// Узел второго уровня (Параметры, Архивы, Текущие) с командами чтения, записи и печати
    /// </summary>
    public class Node2 : TreeNode
    {
        protected ICommand _SetSettingsCommand;
        protected ICommand _PrintSettingsCommand;
        protected bool _canSave;

        /// <summary>
        /// Номер точки (страницы) узла; "-1" - нет
        /// </summary>
        public string pointId { get; set; }

        public ICommand SetSettingsCommand
        {
            get { return _SetSettingsCommand; }
            set { _SetSettingsCommand = value; OnPropertyChanged(() => SetSettingsCommand); }
        }

        public ICommand PrintSettingsCommand
        {
            get { return _PrintSettingsCommand; }
            set { _PrintSettingsCommand = value; OnPropertyChanged(() => PrintSettingsCommand); }
        }

        public bool canSave
        {
            get { return _canSave; }
            set { _canSave = value; OnPropertyChanged(() => canSave); }
        }
    }
}
