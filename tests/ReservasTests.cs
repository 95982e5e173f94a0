/*
 * Tests of the booking lists through the site, and of ReservasBBDD called directly against the
 * same database.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FiwareProyecto.BaseDeDatos;
using Xunit;

namespace FiwareProyecto.Tests
{
    public class ReservasTests
    {
        [Fact]
        public async Task Activas_y_canceladas_propias_o_de_todos_para_el_administrador()
        {
            var n = new Navegador();
            string email = await n.Cuenta();
            // One active and one cancelled booking for the user, and one active booking for
            // another account.
            Navegador.Reservar(email, 9101, true);
            Navegador.Reservar(email, 9102, false);
            Navegador.Reservar(await new Navegador().Cuenta(), 9103, true);

            // A plain user sees only their own bookings: active ones under ReservasRealizadas,
            // cancelled ones under ReservasCanceladas.
            string realizadas = await n.Abrir("ReservasRealizadas/Index");
            Assert.Contains("<td>9101</td>", realizadas);
            Assert.DoesNotContain("<td>9102</td>", realizadas);
            Assert.DoesNotContain("<td>9103</td>", realizadas);
            string canceladas = await n.Abrir("ReservasCanceladas/Index");
            Assert.Contains("<td>9102</td>", canceladas);
            Assert.DoesNotContain("<td>9101</td>", canceladas);

            var admin = new Navegador();
            await admin.Cuenta(admin: true);
            // The administrator sees the active bookings of every account.
            realizadas = await admin.Abrir("ReservasRealizadas/Index");
            Assert.Contains("<td>9101</td>", realizadas);
            Assert.Contains("<td>9103</td>", realizadas);
            Assert.DoesNotContain("<td>9102</td>", realizadas);
            Assert.Contains("<td>9102</td>", await admin.Abrir("ReservasCanceladas/Index"));
        }

        [Fact]
        public void ReservasBBDD_crea_reservas_y_da_las_diez_mas_nuevas()
        {
            // DataDirectory is set to the folder of the test database before ReservasBBDD is
            // built.
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.GetDirectoryName(Environment.GetEnvironmentVariable("FIWARE_DB")));
            var reservas = new ReservasBBDD();
            // Eleven bookings, spots 9201 to 9211.
            for (int plaza = 9201; plaza <= 9211; plaza++)
                reservas.createReserva(plaza, DateTime.Now, DateTime.Now.AddHours(2), true);

            var nuevas = reservas.getReserva();
            // Ten newest, newest first: 9211 down to 9202, so 9201 is left out.
            Assert.Equal(Enumerable.Range(9202, 10).Reverse(), nuevas.Select(r => r.idPlaza));
            Assert.Equal(nuevas.Select(r => r.idReserva).OrderByDescending(i => i), nuevas.Select(r => r.idReserva));
        }
    }
}
