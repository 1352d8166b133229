/*
 * Tree node contract: a name, numeric ID, link to a previous node, settings command and visibility
 * flags.
 */
using System.Windows.Input;

namespace Termostat.Tree
{
    public interface INode
    {
        string Name { get; set; }

        long ID { get; set; }

        INode Prev { get; set; }

        ICommand GetSettingsCommand { get; set; }

        bool CanHidden { get; set; }

        bool IsVisible { get; set; }
    }
}
