/*
 * Prism pub-sub event carrying a List of Feature objects; its constructor adds nothing.
 */
using System.Collections.Generic;
using Prism.Events;
using Infrastructure.Models;

namespace Infrastructure.Events
{
    public class FeaturesEvent : PubSubEvent<List<Feature>>
    {
        public FeaturesEvent()
        {
        }
    }
}
