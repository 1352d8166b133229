/*
 * Declares an empty Settings class with only a parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalriLin.ViewModel
{
  public  class Settings
    {
        public Settings()
        {

        }
    }
}
