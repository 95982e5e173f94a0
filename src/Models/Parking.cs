namespace FiwareProyecto.Models
{
    /// <summary>
    /// Un parking, entidad "Parking" del Orion Context Broker leída con options=keyValues.
    /// </summary>
    public class Parking
    {
        public int id { get; set; }
        public string nombre { get; set; }
    }
}
