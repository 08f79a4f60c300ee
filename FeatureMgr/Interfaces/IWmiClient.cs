/*
 * Contract for getting the platform's supported features; WmiClient and WmiClientMock implement
 * it.
 */
using Infrastructure.Models;
using System.Collections.Generic;

namespace FeatureMgr.Interfaces
{
    public interface IWmiClient
    {
        List<Feature> GetSupportedFeatures();
    }
}
