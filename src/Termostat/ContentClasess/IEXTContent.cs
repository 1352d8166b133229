namespace Termostat.ContentClasess
{
    /// <summary>
    /// Общий вид контента для разделов настроек: флаги изменения и ошибки и номер ячейки в таблице раздела.
    /// </summary>
    public interface IEXTContent
    {
        bool HasChanged { get; set; }
        bool HasError { get; set; }
        int indexarray_2 { get; }
    }
}
