/*
 * Register addresses that TestDevProtocol reads when probing: vers_900 and data_po_900 feed its
 * version checks.
 */
using DalriLin.Drivers;
using System;
namespace DalriLin.Drivers.Test
{
    public class ModBusMapTest
    {
        
        public const UInt16 vers_900 = 1400;
        public const UInt16 data_po_900 = 1606;
        public const UInt16 id_type_po_900 = 1402;

        public ModBusMapTest()
        {
        }
    }
}
