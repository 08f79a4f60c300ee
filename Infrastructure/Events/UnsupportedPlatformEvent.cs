/*
 * Payload-free Prism pub-sub event; its constructor only calls the base one.
 */
using Prism.Events;

namespace Infrastructure.Events
{
    public class UnsupportedPlatformEvent : PubSubEvent
    {
        public UnsupportedPlatformEvent() : base()
        {
        }
    }
}
