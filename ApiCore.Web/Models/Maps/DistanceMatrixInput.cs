/*
 * Collects the options for a distance matrix query between origin and destination place IDs, using
 * the GoogleApi library's enums.
 */
using System;
using System.Collections.Generic;
using GoogleApi.Entities.Maps.Common.Enums;

namespace ApiCore.Web.Models.Maps;

public class DistanceMatrixInput
{
    public virtual Units Units { get; set; }
    /// <summary>
    /// Both place ID lists start empty rather than null.
    /// </summary>
    public virtual IEnumerable<string> OriginPlaceIds { get; set; } = new List<string>();
    public virtual IEnumerable<string> DestinationPlaceIds { get; set; } = new List<string>();
    public virtual AvoidWay Avoid { get; set; }
    public virtual TravelMode TravelMode { get; set; }
    /// <summary>
    /// Combines all four transit kinds as flags by default, so the caller must narrow them to limit
    /// transit.
    /// </summary>
    public virtual TransitMode TransitMode { get; set; } = TransitMode.Bus | TransitMode.Subway | TransitMode.Train | TransitMode.Tram;
    public virtual TrafficModel TrafficModel { get; set; }
    public virtual TransitRoutingPreference TransitRoutingPreference { get; set; }
    public virtual DateTime? DepartureTime { get; set; } = default(DateTime?);
    public virtual DateTime? ArrivalTime { get; set; } = default(DateTime?);
}
