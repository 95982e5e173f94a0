/*
 * A booking row: spot id, entry and exit times, an active flag, and the users linked through
 * ReservaUsuario.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace FiwareProyecto
{
    public class Reserva
    {
        public Reserva()
        {
            this.Usuario = new HashSet<Usuario>();
        }

        [Key] public int idReserva { get; set; }
        public int idPlaza { get; set; }
        public DateTime fechaEntrada { get; set; }
        public DateTime fechaSalida { get; set; }
        /// <summary>
        /// False means cancelled: the cancelled-bookings page lists these.
        /// </summary>
        public bool activo { get; set; }

        public virtual ICollection<Usuario> Usuario { get; set; }
    }
}
