using System;

namespace SelbeMex.units
{
    /// <summary>
    /// Строка журнала обмена (время и состояние шины), которую драйвер передает в MsgEvent.
    /// </summary>
    public class MsgEventArgs : EventArgs
    {
        public MsgEventArgs(string msg)
        {
            Msg = msg;
        }

        public string Msg { get; private set; }
    }
}
