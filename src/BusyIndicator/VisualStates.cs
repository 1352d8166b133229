/*
 * Names one visual state group and its two states as string constants, for lookup by name.
 */
using System.Windows;
using System.Windows.Controls;

namespace BusyIndicator
{
    internal static class VisualStates
    {
        public const string GroupVisibility = "VisibilityStates";

        public const string StateVisible = "Visible";
        public const string StateHidden = "Hidden";
    }
}
