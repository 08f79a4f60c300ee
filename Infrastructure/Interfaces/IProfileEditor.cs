/*
 * Contract for an editor over a collection of IProfileName items, with a name and an IProfileName
 * base for a new entry, DelegateCommands to add, delete selected and close, and a ProfilesSelected
 * flag.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.SymbolStore;
using Prism.Commands;

namespace Infrastructure.Interfaces
{
    public interface IProfileEditor
    {
        ObservableCollection<IProfileName> Profiles { get; set; }
        string NewProfileName { get; set; }
        IProfileName NewProfileBase { get; set; }
        DelegateCommand AddProfile { get; set; }
        DelegateCommand DeleteSelectedProfiles { get; set; }
        DelegateCommand CloseEditor { get; set; }
        bool ProfilesSelected { get; set; }
    }
}
