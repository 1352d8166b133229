/*
 * Queues actions onto the WPF application dispatcher, and runs them at once on the calling thread
 * when the WPF assemblies cannot be loaded.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

namespace DalriLin.Common
{
    /// <summary>
    /// Очередь UI-потока программы. Где WPF нет (проверки на Linux), действие выполняется сразу.
    /// </summary>
    public static class UiDispatcher
    {
        public static void BeginInvoke(Action action, bool contextIdle = false)
        {
            try
            {
                BeginInvokeWpf(action, contextIdle);
            }
            catch (FileNotFoundException)
            {
                action();
            }
        }

        /// <summary>
        /// Kept out of line so WPF types are resolved only when this method is compiled, letting a
        /// load failure surface inside the try of BeginInvoke.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BeginInvokeWpf(Action action, bool contextIdle)
        {
            Application.Current.Dispatcher.BeginInvoke(action, contextIdle ? DispatcherPriority.ContextIdle : DispatcherPriority.Normal);
        }
    }
}
