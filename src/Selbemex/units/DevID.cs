namespace SelbeMex.units
{
    /// <summary>
    /// Идентификационные данные ПО прибора (окно UnitIDWindow, титул отчета настроек)
    /// </summary>
    public class DevID
    {
        /// <summary>
        /// версия ПО
        /// </summary>
        public string versDevPO { get; set; }

        /// <summary>
        /// CRC16 ПО
        /// </summary>
        public string CRCPO { get; set; }

        /// <summary>
        /// дата ПО (регистр 1606, ДДММГГ)
        /// </summary>
        public string dataPO { get; set; }
    }
}
