/*
 * Builds a device tree of Device, Node2 and Sheet1 objects from fixed layout tables chosen by an
 * integer code. The constructor or ReCreate first fills the device-name dictionary. One of the
 * CreatetArray* methods then fills five nested TPoint lists, and CreateByArray walks those lists
 * to produce Devices. The lists share their indices level by level, so entry [i][j][k] of one list
 * holds the children of point [i][j][k] in the list one level up. Each point's Value is a key into
 * DevDic, NodeDic or SheetDic for its display name, and its id becomes the tree item's ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DalriLin.Common;
using Termostat.Tree;

namespace DalriLin.Tree
{
	public class TreeCreator : BaseModel
	{
		/// <summary>
		/// Fifth level: array00000[i][j][k][g] lists the leaf sheets under sub-sheet g. It needs an
		/// entry, possibly empty, at every index that array0000 uses, because addASheet reads its
		/// Count without a bounds check.
		/// </summary>
		private List<List<List<List<List<TPoint>>>>> array00000;
		/// <summary>
		/// Fourth level: array0000[i][j][k] lists the sub-sheets of sheet k of node j of device i.
		/// </summary>
		private List<List<List<List<TPoint>>>> array0000;
		/// <summary>
		/// Third level: array000[i][j] lists the sheets of node j of device i.
		/// </summary>
		private List<List<List<TPoint>>> array000;
		/// <summary>
		/// Second level: array00[i] lists the nodes of device i.
		/// </summary>
		private List<List<TPoint>> array00;
		/// <summary>
		/// Top level: one point per device, and its index i selects the matching outer entry in
		/// every other array.
		/// </summary>
		private List<TPoint> array012;

		/// <summary>
		/// CreateByArray empties the previous collection and then replaces it with a new instance,
		/// so after ReCreate this property refers to a different object.
		/// </summary>
		public ObservableCollection<Device> Devices { get; set; }
		/// <summary>
		/// Sheet names keyed by a sheet point's Value. The layouts use keys 0 to 17.
		/// </summary>
		private Dictionary<int, string> SheetDic;
		/// <summary>
		/// Node names keyed by a node point's Value. The layouts use keys 0 to 2.
		/// </summary>
		private Dictionary<int, string> NodeDic;
		/// <summary>
		/// Device names, holding only key 0. It is replaced whenever the layout code changes.
		/// </summary>
		private Dictionary<int, string> DevDic;

		/// <summary>
		/// Produces the same device name and layout as passing 0x100 to the other constructor: the
		/// v1 device name and the file-connection layout.
		/// </summary>
		public TreeCreator()
		{
			//Структуры
			CreateNodeDic();
			CreateSheetDic();
			CreateDevDic();
			CreatetArrayFileV1();
			CreateByArray();
		}

		public TreeCreator(int num)
		{
			//Структуры
			CreateNodeDic();
			CreateSheetDic();
			// Codes 0x10, 0x1000 and -2 select the v2 device name. Codes 0 and 0x100, and any
			// other code, select v1. For example, an unknown code such as 5 gives the v1 name
			// together with the no-connection layout below.
			switch(num)
			{
				case 0x00000000: CreateDevDicv1(); break;
				case 0x00000100: CreateDevDicv1(); break;
				case 0x00000010: CreateDevDicv2(); break;
				case 0x00001000: CreateDevDicv2(); break;
				case -2: CreateDevDicv2(); break;
				default:
					CreateDevDicv1();
					break;
			}
			// Codes 0x100 and 0x1000 give the two-node file layout. Codes 0 and 0x10 give the
			// three-node device layout. Code -2 and any unknown code give the one-node layout. For
			// example, 0x10 yields the v2 name with three nodes.
			switch (num)
			{
				case 0x00000000: CreatetArrayDevV1(); break;
				case 0x00000100: CreatetArrayFileV1(); break;
				case 0x00001000: CreatetArrayFileV2(); break;
				case 0x00000010: CreatetArrayDevV2(); break;
				case -2: CreatetArrayNoConnect(); break;
				default:
					CreatetArrayNoConnect();
					break;
			}

			// This has to come after both the dictionaries and the arrays are filled, because it
			// reads both.
			CreateByArray();
		}
		/// <summary>
		/// Switches an already built tree to another layout code, using the same code mapping as
		/// the constructor. It needs an instance that has already been built, because
		/// RecreateDictionary starts by clearing the existing DevDic.
		/// </summary>
		public void ReCreate(int num)
		{
			//Структуры
			RecreateDictionary(num);
			// Runs before the switch below assigns the new layout to the array fields.
			ClearArray();
			switch (num)
			{
				case 0x00000000: CreatetArrayDevV1(); break;
				case 0x00000100: CreatetArrayFileV1(); break;
				case 0x00000010: CreatetArrayDevV2(); break;
				case 0x00001000: CreatetArrayFileV2(); break;
				case -2: CreatetArrayNoConnect(); break;
				default:
					CreatetArrayNoConnect();
					break;
			}
			CreateByArray();
		}

		/// <summary>
		/// Очищает вложенную структуру массивов
		/// </summary>
		private void ClearArray()
		{
			if (array000.Count - 1 <= 0)
			{
				for (int i1 = array000.Count - 1; i1 >= 0; i1--)
				{
					for (int i2 = array000[i1].Count - 1; i2 > 0; i2--)
					{
						for (int i3 = array0000[i1][i2].Count - 1; i3 >= 0; i3--)
						{
							for (int i4 = array00000[i1][i2][i3].Count - 1; i4 >= 0; i4--)
							{
								array00000[i1][i2][i3][i4].Clear();
								array00000[i1][i2][i3][i4] = null;
							}
							array0000[i1][i2][i3].Clear();
							array0000[i1][i2][i3] = null;
						}
						array000[i1][i2].Clear();
						array000[i1][i2] = null;
					}
					array000[i1].Clear();
					array000[i1] = null;
				}
				array000.Clear();
				array000 = null;
			}
			if (array00.Count - 1 < 0)
			{
				for (int i = array00.Count - 1; i > 0; i--)
				{
					array00[i].Clear();
				}
				array000.Clear();
			}
			// array012 is emptied here. Every CreatetArray* method called afterwards assigns fresh
			// lists to all five fields regardless.
			array012.Clear();
		}

		/// <summary>
		/// Создает вложенную структуру массивово для прибора с подключением через файл СПО
		/// </summary>
		public void CreatetArrayFileV1()
		{
			// One device with Value 0, which is the only key DevDic holds.
			array012 = new List<TPoint>
			{
				new TPoint(0x00000000, false, false, false, 0x0000_0000000000A0)
			};
			// Two nodes, with Values 0 and 1, shown as "Параметры" and "Архивы".
			array00 = new List<List<TPoint>>
			{
				new List<TPoint>
				{
					new TPoint(0x00000000, true, true, false, 0x0000_00000000A0B0),
					new TPoint(0x00000001, false, false, false, 0x0000_00000000A0B1)
				}
			};
			// Node 0 gets sheets with Values 0, 1 and 2 ("Системные", "БД1", "БД2"). Node 1 gets
			// sheets with Values 3, 4 and 5 ("Интервальные", "НС", "События").
			array000 = new List<List<List<TPoint>>>
			{
				new List<List<TPoint>>
				{
					new List<TPoint>
					{
						new TPoint(0x00000000, true, true, false, 0x0000_000000A0B0C0),
						new TPoint(0x00000001, true, true, false, 0x0000_000000A0B0C1),
						new TPoint(0x00000002, true, true, false, 0x0000_000000A0B0C2)
					},
					new List<TPoint>
					{
						new TPoint(0x00000003, false, false, false, 0x0000_000000A0B1C0),
						new TPoint(0x00000004, false, false, false, 0x0000_000000A0B1C1),
						new TPoint(0x00000005, false, false, false, 0x0000_000000A0B1C2)
					}
				}
			};
			// Only node 0's sheets get sub-sheets: five under sheet 0 (Values 6 to 10) and three
			// under each of sheets 1 and 2 (Values 11 to 13). Node 1's three empty lists keep the
			// indices aligned with its three sheets.
			array0000 = new List<List<List<List<TPoint>>>>
			{
				new List<List<List<TPoint>>>
				{
					new List<List<TPoint>>
					{
						new List<TPoint>
						{
							new TPoint(0x00000006, true, true, true, 0x0000_0000A0B0C0D0),
							new TPoint(0x00000007, true, true, false, 0x0000_0000A0B0C0D1),
							new TPoint(0x00000008, true, true, false, 0x0000_0000A0B0C0D2),
							new TPoint(0x00000009, true, true, false, 0x0000_0000A0B0C0D3),
							new TPoint(0x0000000A, true, true, false, 0x0000_0000A0B0C0D4)
						},
						new List<TPoint>
						{
							new TPoint(0x0000000B, true, true, true, 0x0000_0000A0B0C1D0),
							new TPoint(0x0000000C, true, true, false, 0x0000_0000A0B0C1D1),
							new TPoint(0x0000000D, true, true, false, 0x0000_0000A0B0C1D2)
						},
						new List<TPoint>
						{
							new TPoint(0x0000000B, true, true, true, 0x0000_0000A0B0C2D0),
							new TPoint(0x0000000C, true, true, false, 0x0000_0000A0B0C2D1),
							new TPoint(0x0000000D, true, true, false, 0x0000_0000A0B0C2D2)
						}
					},
					new List<List<TPoint>>
					{
						new List<TPoint>(),
						new List<TPoint>(),
						new List<TPoint>()
					}
				}
			};

			// Leaf sheets with Values 14 and 15 ("Настройки ТВ", "Настройки ИК") sit under every
			// sub-sheet of sheets 1 and 2 of node 0. Each group holds five lists, but only as many
			// are read as array0000 has sub-sheets. For sheet 1, which has three sub-sheets, lists
			// 3 and 4 are never visited.
			array00000 = new List<List<List<List<List<TPoint>>>>>
			{
				new List<List<List<List<TPoint>>>>
				{
					new List<List<List<TPoint>>>
					{
						// Sheet 0's five sub-sheets have no leaf sheets.
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>
							{
								// A child's id extends its parent's id by one byte: sub-sheet
								// A0B0C1D0 has children A0B0C1D0E0 and A0B0C1D0E1.
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C1D0E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C1D0E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C1D1E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C1D1E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C1D2E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C1D2E1)
							},
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C2D0E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C2D0E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C2D1E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C2D1E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C2D2E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C2D2E1)
							},
							new List<TPoint>(),
							new List<TPoint>()
						}
					},
					new List<List<List<TPoint>>>
					{
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						}
					}
				}
			};
		}
		/// <summary>
		/// Produces exactly the FileV1 layout.
		/// </summary>
		private void CreatetArrayFileV2()
		{
			CreatetArrayFileV1();
		}
		/// <summary>
		/// Builds the FileV1 layout plus a third node.
		/// </summary>
		private void CreatetArrayDevV1()
		{
			array012 = new List<TPoint>
			{
				new TPoint(0x00000000, false, false, false, 0x0000_0000000000A0)
			};
			// The third node has Value 2, shown as "Текущие", and id A0B2, which gives it pointId
			// "6" in CreatNode.
			array00 = new List<List<TPoint>>
			{
				new List<TPoint>
				{
					new TPoint(0x00000000, true, true, false, 0x0000_00000000A0B0),
					new TPoint(0x00000001, false, false, false, 0x0000_00000000A0B1),
					new TPoint(0x00000002, false, false, false, 0x0000_00000000A0B2)
				}
			};
			// The third list holds the third node's sheets, Values 0x10 and 0x11, which are keys
			// 16 and 17 ("Текущие", "Итоги").
			array000 = new List<List<List<TPoint>>>
			{
				new List<List<TPoint>>
				{
					new List<TPoint>
					{
						new TPoint(0x00000000, true, true, false, 0x0000_000000A0B0C0),
						new TPoint(0x00000001, true, true, false, 0x0000_000000A0B0C1),
						new TPoint(0x00000002, true, true, false, 0x0000_000000A0B0C2)
					},
					new List<TPoint>
					{
						new TPoint(0x00000003, false, false, false, 0x0000_000000A0B1C0),
						new TPoint(0x00000004, false, false, false, 0x0000_000000A0B1C1),
						new TPoint(0x00000005, false, false, false, 0x0000_000000A0B1C2)
					},
					new List<TPoint>
					{
						new TPoint(0x00000010, false, false, false, 0x0000_000000A0B2C0),
						new TPoint(0x00000011, false, false, false, 0x0000_000000A0B2C1)
					}
				}
			};
			// The third entry holds two empty lists, one for each sheet of the third node, so
			// those sheets get no sub-sheets.
			array0000 = new List<List<List<List<TPoint>>>>
			{
				new List<List<List<TPoint>>>
				{
					new List<List<TPoint>>
					{
						new List<TPoint>
						{
							new TPoint(0x00000006, true, true, true, 0x0000_0000A0B0C0D0),
							new TPoint(0x00000007, true, true, false, 0x0000_0000A0B0C0D1),
							new TPoint(0x00000008, true, true, false, 0x0000_0000A0B0C0D2),
							new TPoint(0x00000009, true, true, false, 0x0000_0000A0B0C0D3),
							new TPoint(0x0000000A, true, true, false, 0x0000_0000A0B0C0D4)
						},
						new List<TPoint>
						{
							new TPoint(0x0000000B, true, true, true, 0x0000_0000A0B0C1D0),
							new TPoint(0x0000000C, true, true, false, 0x0000_0000A0B0C1D1),
							new TPoint(0x0000000D, true, true, false, 0x0000_0000A0B0C1D2)
						},
						new List<TPoint>
						{
							new TPoint(0x0000000B, true, true, true, 0x0000_0000A0B0C2D0),
							new TPoint(0x0000000C, true, true, false, 0x0000_0000A0B0C2D1),
							new TPoint(0x0000000D, true, true, false, 0x0000_0000A0B0C2D2)
						}
					},
					new List<List<TPoint>>
					{
						new List<TPoint>(),
						new List<TPoint>(),
						new List<TPoint>()
					},
					new List<List<TPoint>>
					{
						new List<TPoint>(),
						new List<TPoint>()
					}
				}
			};

			// This needs three node entries to match array00. The third node's group has three
			// entries although that node has two sheets, and the extra entry is never read.
			array00000 = new List<List<List<List<List<TPoint>>>>>
			{
				new List<List<List<List<TPoint>>>>
				{
					new List<List<List<TPoint>>>
					{
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C1D0E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C1D0E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C1D1E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C1D1E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C1D2E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C1D2E1)
							},
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C2D0E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C2D0E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C2D1E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C2D1E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C2D2E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C2D2E1)
							},
							new List<TPoint>(),
							new List<TPoint>()
						}
					},
					new List<List<List<TPoint>>>
					{
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						}
					},
					new List<List<List<TPoint>>>
					{
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						}
					}
				}
			};
		}

		/// <summary>
		/// Produces exactly the DevV1 layout.
		/// </summary>
		private void CreatetArrayDevV2()
		{
			CreatetArrayDevV1();
		}

		/// <summary>
		/// Создает массив для дерева приборов если нет подклчения
		/// </summary>
		public void CreatetArrayNoConnect()
		{
			// Builds only node 0 of the FileV1 layout, with the same sheets, sub-sheets and leaf
			// sheets.
			array012 = new List<TPoint>
			{
				new TPoint(0x00000000, false, false, false, 0x0000_0000000000A0)
			};
			array00 = new List<List<TPoint>>
			{
				new List<TPoint>
				{
					new TPoint(0x00000000, true, true, false, 0x0000_00000000A0B0)
				}
			};
			// One sheet list, matching the single node.
			array000 = new List<List<List<TPoint>>>
			{
				new List<List<TPoint>>
				{
					new List<TPoint>
					{
						new TPoint(0x00000000, true, true, false, 0x0000_000000A0B0C0),
						new TPoint(0x00000001, true, true, false, 0x0000_000000A0B0C1),
						new TPoint(0x00000002, true, true, false, 0x0000_000000A0B0C2)
					}
				}
			};
			array0000 = new List<List<List<List<TPoint>>>>
			{
				new List<List<List<TPoint>>>
				{
					new List<List<TPoint>>
					{
						new List<TPoint>
						{
							new TPoint(0x00000006, true, true, true, 0x0000_0000A0B0C0D0),
							new TPoint(0x00000007, true, true, false, 0x0000_0000A0B0C0D1),
							new TPoint(0x00000008, true, true, false, 0x0000_0000A0B0C0D2),
							new TPoint(0x00000009, true, true, false, 0x0000_0000A0B0C0D3),
							new TPoint(0x0000000A, true, true, false, 0x0000_0000A0B0C0D4)
						},
						new List<TPoint>
						{
							new TPoint(0x0000000B, true, true, true, 0x0000_0000A0B0C1D0),
							new TPoint(0x0000000C, true, true, false, 0x0000_0000A0B0C1D1),
							new TPoint(0x0000000D, true, true, false, 0x0000_0000A0B0C1D2)
						},
						new List<TPoint>
						{
							new TPoint(0x0000000B, true, true, true, 0x0000_0000A0B0C2D0),
							new TPoint(0x0000000C, true, true, false, 0x0000_0000A0B0C2D1),
							new TPoint(0x0000000D, true, true, false, 0x0000_0000A0B0C2D2)
						}
					}
				}
			};

			// This needs only node 0's three sheet entries, because array00 here has one node.
			array00000 = new List<List<List<List<List<TPoint>>>>>
			{
				new List<List<List<List<TPoint>>>>
				{
					new List<List<List<TPoint>>>
					{
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C1D0E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C1D0E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C1D1E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C1D1E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C1D2E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C1D2E1)
							},
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C2D0E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C2D0E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C2D1E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C2D1E1)
							},
							new List<TPoint>
							{
								new TPoint(0x0000000E, true, true, true, 0x00A0B0C2D2E0),
								new TPoint(0x0000000F, true, true, false, 0x00A0B0C2D2E1)
							},
							new List<TPoint>(),
							new List<TPoint>()
						}
					},
					new List<List<List<TPoint>>>
					{
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						},
						new List<List<TPoint>>
						{
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>(),
							new List<TPoint>()
						}
					}
				}
			};
		}
		#region Структура сокращений


		/// <summary>
		/// Создает Словарь имен листов
		/// </summary>
		private void CreateSheetDic()
		{
			//Структуры
			SheetDic = new Dictionary<int, string>();
			// Every sheet Value in the layout tables must be a key here. Otherwise the lookups in
			// both addASheet overloads throw KeyNotFoundException.
			SheetDic.Add(0, "Системные");
			SheetDic.Add(1, "БД1");
			SheetDic.Add(2, "БД2");
			SheetDic.Add(3, "Интервальные");
			SheetDic.Add(4, "НС");
			SheetDic.Add(5, "События");
			SheetDic.Add(6, "Общие");
			SheetDic.Add(7, "Административные");
			SheetDic.Add(8, "БД");
			SheetDic.Add(9, "Дискретный Выход");
			SheetDic.Add(10, "Дискретный Вход");
			SheetDic.Add(11, "ТВ1");
			SheetDic.Add(12, "ТВ2");
			SheetDic.Add(13, "ТВ3");
			SheetDic.Add(14, "Настройки ТВ");
			SheetDic.Add(15, "Настройки ИК");
			SheetDic.Add(16, "Текущие");
			SheetDic.Add(17, "Итоги");
		}
		/// <summary>
		/// Создает словарь имен узлов
		/// </summary>
		private void CreateNodeDic()
		{
			//Структуры
			NodeDic = new Dictionary<int, string>();
			// Keys 0 to 2 cover every node Value used by the layouts.
			NodeDic.Add(0, "Параметры");
			NodeDic.Add(1, "Архивы");
			NodeDic.Add(2, "Текущие");
		}
		/// <summary>
		/// Создает словарь имен приборов
		/// </summary>
		private void CreateDevDic()
		{
			//Структуры
			DevDic = new Dictionary<int, string>();
			// Same content as CreateDevDicv1. Only the parameterless constructor calls it.
			DevDic.Add(0, "ПРАМЕР-ТС-100 v1");
		}
		/// <summary>
		/// Создает словарь имен приборов
		/// </summary>
		private void CreateDevDicv1()
		{
			//Структуры
			DevDic = new Dictionary<int, string>();
			// Key 0 is the only one read, because every layout's device point has Value 0.
			DevDic.Add(0, "ПРАМЕР-ТС-100 v1");
		}
		/// <summary>
		/// Создает словарь имен приборов
		/// </summary>
		private void CreateDevDicv2()
		{
			//Структуры
			DevDic = new Dictionary<int, string>();
			// Same key as v1; only the name differs.
			DevDic.Add(0, "ПРАМЕР-ТС-100 v2");
		}

		/// <summary>
		/// Пересоздает словарь имен устройств
		/// </summary>
		/// <param name="num"></param>
		private void RecreateDictionary(int num)
		{
			// The old dictionary is emptied before the switch replaces it with a new instance. The
			// switch uses the same code mapping as the constructor.
			DevDic.Clear();
			switch(num)
			{
				case 0x00000000: CreateDevDicv1(); break;
				case 0x00000100: CreateDevDicv1(); break;
				case 0x00000010: CreateDevDicv2(); break;
				case 0x00001000: CreateDevDicv2(); break;
				case -2: CreateDevDicv2(); break;
				default:
					CreateDevDicv1();
					break;
			}
		}


		#endregion


		/// <summary>
		/// Создает ветку для дерева приборов
		/// </summary>
		private void CreateByArray()
		{
			//Структуры
			if (Devices != null) Devices.Clear();
			// Assigned after the old collection was emptied, so anything still holding the old
			// instance sees an empty list.
			Devices = new ObservableCollection<Device>();
			// Creates one device per point in array012. array00 must have at least as many outer
			// entries.
			for (var i = 0; i < array012.Count; i++)
			{
				//Прибор
				var dev = new Device();
				dev.Value = array012[i].Value;
				// Throws KeyNotFoundException if the device point's Value is not a key in DevDic.
				dev.Name = DevDic[dev.Value];
				dev.ID = array012[i].id;
				// Only the device with id 0xA0 gets a tooltip. It is read from entry 3 of the
				// application context's tpramhtm.
				if (dev.ID == 0x00000000_000000A0)
				{
					try
					{
						// Any exception while reading this, such as a missing entry, falls through
						// to an empty tooltip.
						dev.hTooltip = Unversal.Interfaces.Singleton<Termostat.units.AppContext>.Instance.tpramhtm[3].brief;
					}
					catch
					{
						dev.hTooltip = "";
					}
				}
				else
					dev.hTooltip = "";
				dev.Childrens = new ObservableCollection<TreeNode>();
				// The point's CanV flag becomes the device's CanHidden.
				dev.CanHidden = array012[i].CanV;
				//Узлы
				for (var j = 0; j < array00[i].Count; j++)
				{
					// Each node is built from the indices (i, j), and that node builds all the
					// sheets beneath it.
					dev.Childrens.Add(CreatNode(i, j, dev));

				}
				Devices.Add(dev);
			}
		}
		/// <summary>
		/// Создает ветку для дерева приборов
		/// </summary>
		private Node2 CreatNode(int i, int j, Device dev)
		{
			//Узлы
			Node2 ndrvtmp = new Node2();
			// Uses the same index pair as the loop in CreateByArray, so array00[i] must contain
			// entry j.
			ndrvtmp.Value = array00[i][j].Value;
			ndrvtmp.Name = NodeDic[ndrvtmp.Value];
			ndrvtmp.ID = array00[i][j].id;
			ndrvtmp.Prev = dev;
			// A node with id A0B1 gets pointId "5", a node with id A0B2 gets "6", and every other
			// node gets "-1". In DevV1 the three nodes therefore get "-1", "5" and "6".
			switch (ndrvtmp.ID)
			{
				case 0x00000000_0000A0B1: try { ndrvtmp.pointId = "5"; } catch { ndrvtmp.pointId = "-1"; } break;
				case 0x00000000_0000A0B2: try { ndrvtmp.pointId = "6"; } catch { ndrvtmp.pointId = "-1"; } break;
				default:
					ndrvtmp.pointId = "-1";
					break;
			}

			// The point's CanEr flag sets CanError. HasError always starts false.
			ndrvtmp.CanError = array00[i][j].CanEr;
			ndrvtmp.HasError = false;
			ndrvtmp.Childrens = new ObservableCollection<TreeNode>();
			//листы ndrv
			for (var k = 0; k < array000[i][j].Count; k++)
			{
				// Adds one sheet per entry in array000[i][j]. Each call appends to this node's
				// Childrens.
				addASheet(ref ndrvtmp, i, j, k);
			}
			return ndrvtmp;
		}
		/// <summary>
		/// Создает ветку для дерева приборов
		/// </summary>
		private Node2 CreatNode(int Name, Device dev)
		{
			//Узлы
			Node2 ndrvtmp = new Node2();
			// Builds a node from a NodeDic key alone, without reading the layout arrays. It sets
			// no ID or pointId and adds no children.
			ndrvtmp.Name = NodeDic[Name];
			ndrvtmp.Value = Name;
			ndrvtmp.Prev = dev;
			ndrvtmp.Childrens = new ObservableCollection<TreeNode>();
			return ndrvtmp;
		}
		/// <summary>
		/// Рекурсивно добавляет листочек.
		/// </summary>
		/// <param name="ntmp"></param>
		/// <param name="i"></param>
		/// <param name="j"></param>
		/// <param name="k"></param>
		private void addASheet(ref Node2 ntmp, int i, int j, int k)
		{
			//Листы
			Sheet1 wstmp = new Sheet1();
			// Third-level item. Its flags come from the point: CanCh sets CanChanged, CanEr sets
			// CanError and CanV sets CanHidden. HasChanged and HasError always start false.
			wstmp.Value = array000[i][j][k].Value;
			wstmp.Name = SheetDic[wstmp.Value];
			wstmp.ID = array000[i][j][k].id;
			wstmp.Prev = ntmp;
			wstmp.HasChanged = false;
			wstmp.HasError = false;
			wstmp.CanChanged = array000[i][j][k].CanCh;
			wstmp.CanError = array000[i][j][k].CanEr;
			wstmp.CanHidden = array000[i][j][k].CanV;
			// Childrens is assigned only when the matching array0000 list is non-empty. A sheet
			// without sub-sheets keeps whatever Sheet1 itself initializes.
			if (array0000 != null)
			{
				if (array0000[i][j][k].Count != 0)
				{
					wstmp.Childrens = new ObservableCollection<TreeNode>();
					for (var l = 0; l < array0000[i][j][k].Count; l++)
					{
						addASheet(ref wstmp, i, j, k, l);
					}
				}
			}
			// The sheet is appended to its parent only after its own subtree is complete.
			ntmp.Childrens.Add(wstmp);
		}
		/// <summary>
		/// Рекурсивно добавляет листочек.
		/// </summary>
		/// <param name="ntmp"></param>
		/// <param name="i"></param>
		/// <param name="j"></param>
		/// <param name="k"></param>
		private void addASheet(ref Sheet1 ntmp, int i, int j, int k, int g)
		{
			//Листы
			Sheet1 wstmp = new Sheet1();
			// Fourth-level item, with the same field mapping as the overload above. It reads
			// array0000 at [i][j][k][g].
			wstmp.Value = array0000[i][j][k][g].Value;
			wstmp.Name = SheetDic[wstmp.Value];
			wstmp.ID = array0000[i][j][k][g].id;
			wstmp.Prev = ntmp;
			wstmp.HasChanged = false;
			wstmp.HasError = false;
			wstmp.CanChanged = array0000[i][j][k][g].CanCh;
			wstmp.CanError = array0000[i][j][k][g].CanEr;
			wstmp.CanHidden = array0000[i][j][k][g].CanV;
			if (array00000 != null)
			{
				// Leaf sheets are built inline, with no deeper level. An empty list leaves
				// Childrens unassigned, just as in the overload above.
				if (array00000[i][j][k][g].Count != 0)
				{
					wstmp.Childrens = new ObservableCollection<TreeNode>();
					for (var l = 0; l < array00000[i][j][k][g].Count; l++)
					{
						// Each leaf's Prev points to the sub-sheet being built, not to the sheet
						// passed in.
						Sheet1 wstmp1 = new Sheet1();
						wstmp1.Value = array00000[i][j][k][g][l].Value;
						wstmp1.Name = SheetDic[wstmp1.Value];
						wstmp1.ID = array00000[i][j][k][g][l].id;
						wstmp1.Prev = wstmp;
						wstmp1.HasChanged = false;
						wstmp1.HasError = false;
						wstmp1.CanChanged = array00000[i][j][k][g][l].CanCh;
						wstmp1.CanError = array00000[i][j][k][g][l].CanEr;
						wstmp1.CanHidden = array00000[i][j][k][g][l].CanV;
						wstmp.Childrens.Add(wstmp1);
					}
				}
			}
			// As in the overload above, the sub-sheet is appended only after its leaf sheets are
			// complete.
			ntmp.Childrens.Add(wstmp);
		}
	}
}
