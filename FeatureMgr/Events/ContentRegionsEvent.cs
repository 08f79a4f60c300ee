/*
 * Prism pub-sub event whose payload is a list of integer and string-list pairs.
 */
using Prism.Events;
using System;
using System.Collections.Generic;

namespace FeatureMgr.Events
{
    public class ContentRegionsEvent : PubSubEvent<List<Tuple<int, List<string>>>> { }
}
