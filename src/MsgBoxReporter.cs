/*
 * Implements the program's message interface with modal MessageBox windows. The type chooses the
 * icon and buttons. The two shorter overloads pass through to the main one, with an empty header
 * or with dest ignored.
 */
using System.Windows;
using Termostat.Common.Interfaces;

namespace DalriLin
{
    /// <summary>
    /// Сообщения программы в окне MessageBox; на вопрос возвращает ответ пользователя.
    /// </summary>
    public class MsgBoxReporter : IsysMsg
    {
        public bool ReportMsg(string text, string header, MsgType type)
        {
            switch (type)
            {
                // The three question kinds all show Yes/No, and only Yes returns true.
                case MsgType.Question:
                case MsgType.ASK:
                case MsgType.ExtendedAsk:
                    return MessageBox.Show(text, header, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                // Non-question messages always return true once the box is closed.
                case MsgType.Error:
                    MessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Error);
                    return true;
                case MsgType.Warning:
                    MessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return true;
                default:
                    MessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Information);
                    return true;
            }
        }

        public bool ReportMsg(string text, MsgType type)
        {
            // Shown with an empty title bar text.
            return ReportMsg(text, "", type);
        }

        public bool ReportMsg(string text, string header, MsgType Type, string dest)
        {
            // dest is not used.
            return ReportMsg(text, header, Type);
        }
    }
}
