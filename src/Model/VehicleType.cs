/*
 * Vehicle categories whose display labels equal their names, numbered 1–6. An unset field holds 0,
 * which is not a member.
 */
using System.ComponentModel;

namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public enum VehicleType
{
    [Description( "Passenger" )]
    Passenger = 1,

    [Description( "Motorcycle" )]
    Motorcycle = 2,

    [Description( "Trailer" )]
    Trailer = 3,

    [Description( "Boat" )]
    Boat = 4,

    [Description( "RV" )]
    RV = 5,

    [Description( "Commercial" )]
    Commercial = 6
}
