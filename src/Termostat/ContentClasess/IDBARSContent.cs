namespace Termostat.ContentClasess
{
    /// <summary>
    /// Контент, редактируемый строкой (StrValue), с выгрузкой и отменой изменений.
    /// </summary>
    public interface IDBARSContent : IEXTContent
    {
        string StrValue { get; set; }
        string msgonCH { get; set; }
        void Upload();
        void Undo();
        void Redo();
    }
}
