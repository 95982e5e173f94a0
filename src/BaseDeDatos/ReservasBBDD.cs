/*
 * Reads and writes Reserva rows through a context that each instance owns; getReserva returns at
 * most ten rows, highest idReserva first, and createReserva saves one new row per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FiwareProyecto.BaseDeDatos
{
    public class ReservasBBDD
    {
        private FiwareEntities db = new FiwareEntities();

        public List<Reserva> getReserva()
        {
            var reserva = db.Reserva.OrderByDescending(i => i.idReserva).Take(10);

            return reserva.ToList();
        }

        public void createReserva(int idPlaza, DateTime fechaEntrada, DateTime fechaSalida, bool activo)
        {
            Reserva newReserva = new Reserva();
            newReserva.idPlaza = idPlaza;
            newReserva.fechaEntrada = fechaEntrada;
            newReserva.fechaSalida = fechaSalida;
            newReserva.activo = activo;
            db.Reserva.Add(newReserva);
            // Saving at once means each call is stored on its own, and fechaEntrada is not checked
            // against fechaSalida.
            db.SaveChanges();
        }
    }
}
