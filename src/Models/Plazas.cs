namespace FiwareProyecto.Models
{
    /// <summary>
    /// Una plaza de parking, entidad "Plaza-Valladolid" o "Plaza-Segovia" del Orion Context Broker.
    /// </summary>
    public class Plazas
    {
        public string id { get; set; }
        public string type { get; set; }
        public string estado { get; set; }
    }
}
