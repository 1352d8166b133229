using System.Windows;
using System.Windows.Controls;

namespace Utility.Tool.Controls.View
{
    /// <summary>
    /// Плоская кнопка-значок (открыть выбор даты, закрыть окно выбора); по умолчанию значок "...".
    /// </summary>
    public class IconButton : Button
    {
        public IconButton()
        {
            Content = "...";
            Padding = new Thickness(4, 0, 4, 0);
            MinWidth = 20;
            Focusable = false;
        }
    }
}
