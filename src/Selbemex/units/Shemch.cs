/*
 * Describes one scheme for display: its type, number, short name, a set of text columns, and the
 * FRTch items in frts, which Entities wraps as a ListCollectionView for a bound table. The copying
 * constructor builds new FRTch items from the source. The field-by-field constructor instead puts
 * the given items themselves into a fresh collection. Selection is kept in each item's isSelect
 * flag, managed by SetFrt and ClearSelect.
 */
using DalriLin.Common;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Termostat.units;
using System.ComponentModel;

namespace SelbeMex.units
{
	public class Shemch : BaseModel
	{
		#region "Shemch"

		public Shemch()
		{
			// объекты для создания таблицы
			frts = new ObservableCollection<FRTch>();
			// Entities is bound to this frts instance; assigning frts later does not rebuild the
			// view.
			Entities = new ListCollectionView(frts);

		}
		public Shemch(int __shemtype, int	__ShemNum, string __ShortName, string __dV,
			string	__t1,	string	__t2,	string	__t3,	string	__dt,	string	__P1,	string	__P2,	string	__P3, int	__ikcount,
			ObservableCollection<FRTch> __ftrs)
		{
			frts = new ObservableCollection<FRTch>();
			

			this.shemtype = __shemtype;
			this.ShemNum = __ShemNum;
			this.ShortName = __ShortName;
			this.dV = __dV;
			this.t1 = __t1;
			this.t2 = __t2;
			this.t3 = __t3;
			this.dt = __dt;
			this.P1 = __P1;
			this.P2 = __P2;
			this.P3 = __P3;
			this.ikcount = __ikcount;

			if (__ftrs != null) 
			{
				foreach (FRTch _frt in __ftrs)
				{
					frts.Add(_frt);
				}
			}


			// объекты для создания таблицы
			Entities = new ListCollectionView(frts);
		}

		public Shemch(Shemch _copy)
		{
			

			frts = new ObservableCollection<FRTch>();

			this.shemtype = _copy.shemtype;
			this.ShemNum = _copy.ShemNum;
			this.ShortName = _copy.ShortName;
			this.dV = _copy.dV;
			this.t1 = _copy.t1;
			this.t2 = _copy.t2;
			this.t3 = _copy.t3;
			this.dt = _copy.dt;
			this.P1 = _copy.P1;
			this.P2 = _copy.P2;
			this.P3 = _copy.P3;
			this.ikcount = _copy.ikcount;

			if (_copy.frts != null) 
			{
				foreach (FRTch _frt in _copy.frts)
				{
					// Each item goes through the FRTch copying constructor, so the copy's
					// collection does not hold the source's item objects.
					frts.Add(new FRTch(_frt));
				}
			}


			// объекты для создания таблицы
			Entities = new ListCollectionView(frts);
		}
		/// <summary>
		/// Assigning this field directly skips the change notification that Selectedfrt raises.
		/// </summary>
		public FRTch _Selectedfrt = null;
		private FRTch _CurrentItem = null;

		#region "Entities"
		public System.ComponentModel.ICollectionView _Entities;
		#endregion


		
		//Общие
		public int ikcount { get; set; }
		
		/// <summary>
		/// These auto-properties raise no change notification, unlike Selectedfrt, CurrentItem and
		/// Entities.
		/// </summary>
		public int shemtype { get; set; }
		public Int32 ShemNum { get; set; }
		public String ShortName { get; set; }
		public String dV { get; set; }
		public String t1 { get; set; }
		public String t2 { get; set; }
		public String t3 { get; set; }
		public String dt { get; set; }
		public String P1 { get; set; }
		public String P2 { get; set; }
		public String P3 { get; set; }

		


		public ObservableCollection<FRTch> frts { set; get; }
		
		#region "Таблица отображения"

		#region "Selectedfrt"
		public FRTch Selectedfrt
		{
			get { return _Selectedfrt; }
			set
			{
				_Selectedfrt = value;
				OnPropertyChanged(() => Selectedfrt);
			}
		}
		#endregion
		#region "CurrentItem"
		public FRTch CurrentItem
		{
			get { return _CurrentItem; }
			set
			{
				_CurrentItem = value;
				OnPropertyChanged(() => CurrentItem);
			}
		}
		#endregion

		
		/// <summary>
		/// Returns false when frts is null or no item has frt equal to num, and then every flag
		/// stays as it was. Otherwise the first match is selected and every item with a different
		/// frt is cleared. With frt values 1, 2 and 3, SetFrt(2) leaves only item 2 selected.
		/// </summary>
		public bool SetFrt(int num)
		{
			if (frts == null) return false;
			//установка текущего фрона
			var frts2 = (from it in frts where it.frt != num select it).ToList();
			var c = (from it in frts where it.frt == num select it).FirstOrDefault(); if (c == null) return false;
			if (c != null) c.isSelect = true;
			if (frts2.Count > 0) frts2.ForEach(it => it.isSelect = false);
			return true;

		}
		/// <summary>
		/// Returns false only when frts is null; an empty collection counts as success.
		/// </summary>
		public bool ClearSelect()
		{
			if (frts == null) return false;
			if (frts.Count > 0)
				foreach (var c in frts) c.isSelect = false;
			return true;
		}
		public System.ComponentModel.ICollectionView Entities
		{
			get { return _Entities; }
			set { _Entities = value; OnPropertyChanged(() => Entities); }
		}
		#endregion

	}
	#endregion

}
