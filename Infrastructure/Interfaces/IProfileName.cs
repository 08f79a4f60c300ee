/*
 * Profile entry with a Selected flag, a read-only OldName beside a settable Name, and a
 * DelegateCommand.
 */
using Prism.Commands;

namespace Infrastructure.Interfaces
{
    public interface IProfileName
    {
        bool     Selected   { get; set; }
        string   OldName    { get; }
        string   Name       { get; set; }

        DelegateCommand SelectItem { get; set; }
    }
}
