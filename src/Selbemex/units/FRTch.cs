/*
 * A bindable pair of a formula number frt and its Name, plus a selection flag; each raises a
 * change notification when set. The default constructor starts frt at 1 with an empty Name.
 */
using DalriLin.Common;

namespace SelbeMex.units
{
	/// <summary>
	/// Формула расчета тепла (ФРТ) схемы измерения; frt начинается с 1
	/// </summary>
	public class FRTch : BaseModel
	{
		public FRTch()
		{
			frt = 1;
			Name = "";
			isSelect = false;
		}

		public FRTch(int __frt, string __Name)
		{
			frt = __frt;
			Name = __Name;
			isSelect = false;
		}

		/// <summary>
		/// Copies isSelect as well, while the other two constructors always start unselected.
		/// </summary>
		public FRTch(FRTch _copy)
		{
			frt = _copy.frt;
			Name = _copy.Name;
			isSelect = _copy.isSelect;
		}

		private int _frt;
		private string _Name;
		private bool _isSelect;

		public int frt
		{
			get { return _frt; }
			set { _frt = value; OnPropertyChanged(() => frt); }
		}

		public string Name
		{
			get { return _Name; }
			set { _Name = value; OnPropertyChanged(() => Name); }
		}

		public bool isSelect
		{
			get { return _isSelect; }
			set { _isSelect = value; OnPropertyChanged(() => isSelect); }
		}
	}
}
