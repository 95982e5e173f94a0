/*
 * User data for editing and display: the same fields as Usuario except email, with roles as a
 * plain list instead of a collection.
 */
using System;
using System.Collections.Generic;

namespace FiwareProyecto.Models.ViewModels
{
    public class UserViewModel
    {
        public int idUsuario { get; set; }
        public string nombre { get; set; }
        public string apellidos { get; set; }
        public string telefono { get; set; }
        public string password { get; set; }
        public DateTime fechaAlta { get; set; }
        public DateTime? fechaBaja { get; set; }
        public DateTime? fechaBorrado { get; set; }
        public bool activo { get; set; }
        public List<Roles> Roles { get; set; }
    }
}
