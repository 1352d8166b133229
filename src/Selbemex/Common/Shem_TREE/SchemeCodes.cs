namespace SelbeMex.Common.Shem_TREE
{
    /// <summary>
    /// Коды дерева (TreeCode = ConnectionType): _2 и 13 - новые режимы схем (SettingsDI_VM_2,
    /// IkParams_2), 11 и 12 - старые.
    /// </summary>
    public static class SchemeCodes
    {
        /// <summary>прибор v1</summary>
        public const int Code_TREE_11 = 0x0;
        /// <summary>файл v1</summary>
        public const int Code_TREE_12 = 0x100;
        /// <summary>прибор v2</summary>
        public const int Code_TREE_11_2 = 0x10;
        /// <summary>файл v2</summary>
        public const int Code_TREE_12_2 = 0x1000;
        /// <summary>без подключения</summary>
        public const int Code_TREE_13 = -2;
    }
}
