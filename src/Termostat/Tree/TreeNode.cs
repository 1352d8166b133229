/*
 * Holds one node of the device tree as an object a view can bind to. Most setters raise a change
 * notification through the base model so bound views refresh. Prev, Value, CanChanged and CanError
 * set their values without a notification. Nodes link down through Childrens and up through Prev.
 * HasChanged and HasError hold the lamp state, while CanChanged and CanError are plain flags
 * beside them.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DalriLin.Common;

namespace Termostat.Tree
{
    /// <summary>
    /// Узел дерева прибора: имя, код (путь в шестнадцатеричном виде), дочерние узлы и лампы
    /// изменения и ошибки. Лампа горит только у узла, которому она разрешена (CanChanged, CanError).
    /// </summary>
    public class TreeNode : BaseModel, INode
    {
        protected string _Name;
        protected long _ID;
        protected INode _Prev;
        protected ICommand _GetSettingsCommand;
        protected bool _CanHidden;
        /// <summary>
        /// _IsVisible starts true, so a new node is shown until something sets IsVisible to false.
        /// </summary>
        protected bool _IsVisible = true;
        protected bool _HasChanged;
        protected bool _HasError;
        protected bool _IsExpanded;
        protected bool _IsSelected;
        protected ObservableCollection<TreeNode> _Childrens;

        /// <summary>
        /// Ключ словаря имен (TreeCreator)
        /// </summary>
        public int Value { get; set; }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged(() => Name); }
        }

        public long ID
        {
            get { return _ID; }
            set { _ID = value; OnPropertyChanged(() => ID); }
        }

        /// <summary>
        /// Prev stores the parent link without OnPropertyChanged, so bindings to it don't refresh
        /// when it changes.
        /// </summary>
        public INode Prev
        {
            get { return _Prev; }
            set { _Prev = value; }
        }

        public ObservableCollection<TreeNode> Childrens
        {
            get { return _Childrens; }
            set { _Childrens = value; OnPropertyChanged(() => Childrens); }
        }

        public ICommand GetSettingsCommand
        {
            get { return _GetSettingsCommand; }
            set { _GetSettingsCommand = value; OnPropertyChanged(() => GetSettingsCommand); }
        }

        public bool CanHidden
        {
            get { return _CanHidden; }
            set { _CanHidden = value; OnPropertyChanged(() => CanHidden); }
        }

        public bool IsVisible
        {
            get { return _IsVisible; }
            set { _IsVisible = value; OnPropertyChanged(() => IsVisible); }
        }

        //признаки ламп
        public bool CanChanged { get; set; }

        /// <summary>
        /// CanChanged and CanError are auto-properties, so changing them raises no notification.
        /// Only HasChanged and HasError, below, notify views when a lamp lights or clears.
        /// </summary>
        public bool CanError { get; set; }

        public bool HasChanged
        {
            get { return _HasChanged; }
            set { _HasChanged = value; OnPropertyChanged(() => HasChanged); }
        }

        public bool HasError
        {
            get { return _HasError; }
            set { _HasError = value; OnPropertyChanged(() => HasError); }
        }

        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set { _IsExpanded = value; OnPropertyChanged(() => IsExpanded); }
        }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; OnPropertyChanged(() => IsSelected); }
        }
    }
}
