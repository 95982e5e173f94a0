using System;
using System.Threading.Tasks;
using Xunit;

namespace FiwareProyecto.Tests
{
    public class UsuariosTests
    {
        [Fact]
        public async Task Lista_y_detalles_propios_o_de_todos_para_el_administrador()
        {
            var n = new Navegador();
            string email = await n.Cuenta();
            var admin = new Navegador();
            string emailAdmin = await admin.Cuenta(admin: true);

            string lista = await n.Abrir("Usuarios/Index");
            Assert.Contains(email, lista);
            Assert.DoesNotContain(emailAdmin, lista);
            lista = await admin.Abrir("Usuarios/Index");
            Assert.Contains(email, lista);
            Assert.Contains(emailAdmin, lista);
            Assert.Contains(email, await n.Abrir("Usuarios/Details/" + Navegador.IdDe(email)));
        }

        [Fact]
        public async Task Baja_rechazada_con_reservas_activas_y_con_fechas_sin_ellas()
        {
            var n = new Navegador();
            string email = await n.Cuenta();
            long id = Navegador.IdDe(email);
            Navegador.Reservar(email, 8001, true);
            string[] campos = { "idUsuario", id.ToString(), "nombre", "Eva", "apellidos", "Sanz", "telefono", "700", "activo", "false" };
            Assert.Contains("Debe cancelar sus reservas antes de darse de baja", await n.Enviar("Usuarios/Edit/" + id, campos));
            Assert.Equal(true, Navegador.Sql("SELECT activo FROM Usuario WHERE idUsuario = @p0", id));

            Navegador.Sql("UPDATE Reserva SET activo = 0 WHERE idPlaza = 8001");
            await n.Enviar("Usuarios/Edit/" + id, campos);
            Assert.Equal("/Usuarios", n.Ruta);
            Assert.Equal(1L, Navegador.Sql("SELECT COUNT(*) FROM Usuario WHERE idUsuario = @p0 AND activo = 0 AND nombre = 'Eva'" +
                " AND fechaBaja IS NOT NULL AND fechaBorrado IS NOT NULL", id));
        }

        [Fact]
        public async Task Borrado_solo_con_fecha_de_baja()
        {
            var admin = new Navegador();
            await admin.Cuenta(admin: true);
            string email = await new Navegador().Cuenta();
            long id = Navegador.IdDe(email);
            Assert.Contains("El usuario debe de tener fecha de baja", await admin.Enviar("Usuarios/Delete/" + id));

            Navegador.Sql("UPDATE Usuario SET fechaBaja = @p0 WHERE idUsuario = @p1", DateTime.Now, id);
            Assert.DoesNotContain(email, await admin.Enviar("Usuarios/Delete/" + id));
            Assert.Equal("/Usuarios", admin.Ruta);
            Assert.Equal(0L, Navegador.Sql("SELECT COUNT(*) FROM Usuario WHERE idUsuario = @p0", id));
        }
    }
}
