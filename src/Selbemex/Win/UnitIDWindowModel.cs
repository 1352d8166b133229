/*
 * Wraps a DevID for read-only display and exposes its three string fields as flat properties for
 * binding. A null argument is replaced by an empty DevID, so the getters never dereference null.
 */
using DalriLin.Common;
using SelbeMex.units;

namespace SelbeMex.Win
{
    /// <summary>
    /// Модель окна идентификационных данных ПО прибора
    /// </summary>
    public class UnitIDWindowModel : BaseModel
    {
        public UnitIDWindowModel(DevID __Id)
        {
            Id = __Id ?? new DevID();
        }

        public DevID Id { get; private set; }

        public string versDevPO { get { return Id.versDevPO; } }
        public string CRCPO { get { return Id.CRCPO; } }
        public string dataPO { get { return Id.dataPO; } }
    }
}
