namespace FiwareProyecto.Models.ViewModels
{
    /// <summary>
    /// Un parking nuevo, tal como se envía a /v2/entities del Orion Context Broker.
    /// </summary>
    public class ParkingViewModel
    {
        public string id { get; set; }
        public string type { get; set; } = "Parking";
        public Atributo nombre { get; set; }
    }
}
