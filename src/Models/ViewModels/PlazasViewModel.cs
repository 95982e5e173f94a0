namespace FiwareProyecto.Models.ViewModels
{
    /// <summary>
    /// Una plaza nueva, tal como se envía a /v2/entities del Orion Context Broker.
    /// </summary>
    public class PlazasViewModel
    {
        public string id { get; set; }
        public string type { get; set; }
        public Atributo estado { get; set; }
    }
}
