/*
 * A role row, mapped by its key idRol only.
 */
using System.ComponentModel.DataAnnotations;

namespace FiwareProyecto
{
    public class Roles
    {
        [Key] public int idRol { get; set; }
    }
}
