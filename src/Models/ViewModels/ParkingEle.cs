/*
 * Lists two parking values: ParkingValladolid is 0 and ParkingSegovia is 1.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace FiwareProyecto.Models.ViewModels
{
    public enum ParkingEle
    {
        ParkingValladolid,
        ParkingSegovia
    }
}
