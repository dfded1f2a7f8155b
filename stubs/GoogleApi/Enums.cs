// Stand-in for the GoogleApi package, which no registry here serves: only the enums that
// ApiCore.Web's DistanceMatrixInput names, with the members it uses.
namespace GoogleApi.Entities.Maps.Common.Enums;

public enum Units { }

public enum AvoidWay { }

public enum TravelMode { }

[Flags]
public enum TransitMode { Bus = 1, Subway = 2, Train = 4, Tram = 8 }

public enum TrafficModel { }

public enum TransitRoutingPreference { }
