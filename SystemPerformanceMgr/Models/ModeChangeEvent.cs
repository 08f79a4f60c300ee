/*
 * A Prism pub-sub event whose subscribers receive one int value.
 */
using Prism.Events;

namespace SystemPerformanceMgr.Models {
    public class ModeChangeEvent : PubSubEvent<int> {
    }
}
