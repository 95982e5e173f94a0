/*
 * An account row with profile data, signup date, optional leave and removal dates, an active flag,
 * and roles through UsuarioRoles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FiwareProyecto
{
    public class Usuario
    {
        public Usuario()
        {
            this.Roles = new HashSet<Roles>();
        }

        [Key] public int idUsuario { get; set; }
        public string email { get; set; }
        public string nombre { get; set; }
        public string apellidos { get; set; }
        public string telefono { get; set; }
        public string password { get; set; }
        public DateTime fechaAlta { get; set; }
        /// <summary>
        /// Deleting the account is refused while this is null.
        /// </summary>
        public DateTime? fechaBaja { get; set; }
        public DateTime? fechaBorrado { get; set; }
        public bool activo { get; set; }

        public virtual ICollection<Roles> Roles { get; set; }
    }
}
