/*
 * Prism pub-sub event that hands subscribers a runtime Type object.
 */
using System;
using Prism.Events;

namespace Infrastructure.Events
{
    public class FeatureProfileTypeEvent : PubSubEvent<Type>
    {
    }
}
