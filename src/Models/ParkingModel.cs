/*
 * Reads Parking entities; GetContactByID turns the numeric id into the entity id string.
 */
using System.Threading.Tasks;

namespace FiwareProyecto.Models
{
    public class ParkingModel : ModeloOrion<Parking>
    {
        public ParkingModel() : base("Parking")
        {
        }

        public Task<Parking> GetContactByID(int id)
        {
            return Leer(id.ToString());
        }
    }
}
