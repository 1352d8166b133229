using Termostat.ContentClasess;

namespace DalriLin.ViewModel.Sections
{
    /// <summary>
    /// Дискретные входы v2: Tpod_IN - время подтверждения срабатывания D,U (сек.),
    /// Level_IN_1 и Level_IN_2 - логика работы D1 и D2 СФО (0 - НЗ, 1 - НР)
    /// </summary>
    public class SettingsDI_VM_2 : SettingsDI_VM
    {
        public SettingsDI_VM_2() : base()
        {
        }

        public UIntContent Level_IN_1 { get { return (UIntContent)Contens[_Level_IN_1_]; } set { Contens[_Level_IN_1_] = value; } }
        public UIntContent Level_IN_2 { get { return (UIntContent)Contens[_Level_IN_2_]; } set { Contens[_Level_IN_2_] = value; } }
    }
}
