namespace FiwareProyecto.Models.ViewModels
{
    /// <summary>
    /// Un atributo de una entidad NGSI v2 en forma normalizada.
    /// </summary>
    public class Atributo
    {
        public string value { get; set; }
        public string type { get; set; } = "Text";
    }
}
