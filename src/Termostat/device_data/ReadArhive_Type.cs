namespace Termostat.device_data
{
    /// <summary>
    /// Тип запроса записи архива (GetArhive): первая с даты, последняя, первая, следующая.
    /// </summary>
    public enum ReadArhive_Type
    {
        GetFirstD = 1,
        GetLast = 2,
        GetFirst = 3,
        GetNext = 4
    }

    /// <summary>
    /// Тип архива в запросе GetArhive: 0 журнал событий, 1 часовой, 2 суточный, 3 месячный,
    /// 4 итоговый, 5 НС.
    /// </summary>
    public enum ArchMode
    {
        AdmEventsArch = 0,
        HourArch = 1,
        DayArch = 2,
        MonthArch = 3,
        ResultArch = 4,
        NSArch = 5
    }
}
