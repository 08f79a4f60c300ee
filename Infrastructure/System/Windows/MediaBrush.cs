/*
 * Declares an empty internal class MediaBrush in the System.Windows namespace.
 */
namespace System.Windows
{
    class MediaBrush
    {
    }
}
