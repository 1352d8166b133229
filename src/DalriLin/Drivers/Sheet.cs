/*
 * Holds one 256-byte sheet buffer: a new sheet is filled with 0xFF, and both copy constructors
 * give each instance its own array.
 */
using System;
using System.Collections.Generic;

namespace DalriLin.Drivers
{
    public class Sheet
    {
        public byte[] aSheet;

        public Sheet()
        {
            aSheet = new byte[256];
            for (int i = 0; i < 256; i++)
                aSheet[i] = 0xFF;
        }

        public Sheet(Sheet value)
        {
            aSheet = new byte[256];
            value.aSheet.CopyTo(aSheet, 0);
        }

        public Sheet(byte[] value)
        {
            aSheet = new byte[256];
            // A source longer than 256 bytes throws; a shorter one leaves trailing zeros.
            value.CopyTo(aSheet, 0);
        }
    }



}
