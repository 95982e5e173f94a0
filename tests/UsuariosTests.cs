/*
 * End-to-end tests of the user pages: which accounts a plain user or an administrator may see,
 * edit and delete, and the rules for leaving and deleting.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Xunit;
using Xunit.Sdk;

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
            // A plain user's list shows only their own account.
            Assert.DoesNotContain(emailAdmin, lista);
            lista = await admin.Abrir("Usuarios/Index");
            Assert.Contains(email, lista);
            Assert.Contains(emailAdmin, lista);
            Assert.Contains(email, await n.Abrir("Usuarios/Details/" + Navegador.IdDe(email)));
        }

        [Fact]
        public async Task Sin_ser_administrador_no_se_ve_ni_se_cambia_otra_cuenta()
        {
            var n = new Navegador();
            string id = Navegador.IdDe(await n.Cuenta()).ToString();
            string otro = Navegador.IdDe(await new Navegador().Cuenta()).ToString();
            // The other account gets a leave date, so only the ownership check can refuse the
            // Delete below.
            Navegador.Sql("UPDATE Usuario SET fechaBaja = @p0 WHERE idUsuario = @p1", DateTime.Now, otro);
            // Three GETs on the other account, and posts of the user's own Edit and Delete forms
            // whose fields name the other account.
            foreach (Func<Task<string>> pagina in new Func<Task<string>>[] {
                () => n.Abrir("Usuarios/Details/" + otro), () => n.Abrir("Usuarios/Edit/" + otro), () => n.Abrir("Usuarios/Delete/" + otro),
                () => n.Enviar("Usuarios/Edit/" + id, "idUsuario", otro, "nombre", "Eva", "activo", "true"),
                () => n.Enviar("Usuarios/Delete/" + id, "id", otro) })
            {
                // Each must answer 403: Abrir's assert throws TrueException, and Codigo still
                // holds the status.
                await Assert.ThrowsAsync<TrueException>(pagina);
                Assert.Equal(HttpStatusCode.Forbidden, n.Codigo);
            }
            // The name set by Registrar is unchanged, so the Edit did not apply.
            Assert.Equal("Ana", Navegador.Sql("SELECT nombre FROM Usuario WHERE idUsuario = @p0", otro));
        }

        [Fact]
        public async Task El_administrador_edita_otra_cuenta_segun_sus_reservas_y_sin_cambiar_su_rol()
        {
            var admin = new Navegador();
            await admin.Cuenta(admin: true);
            string email = await new Navegador().Cuenta();
            long id = Navegador.IdDe(email);
            Navegador.Reservar(email, 8002, true);
            // Even an administrator cannot deactivate an account that has an active booking.
            Assert.Contains("Debe cancelar sus reservas antes de darse de baja", await admin.Enviar("Usuarios/Edit/" + id,
                "idUsuario", id.ToString(), "nombre", "Eva", "activo", "false"));
            await admin.Enviar("Usuarios/Edit/" + id, "idUsuario", id.ToString(), "nombre", "Eva", "activo", "true");
            // The form sends no roles, yet the account keeps role 2.
            Assert.Equal(2L, Navegador.Sql("SELECT idRol FROM UsuarioRoles WHERE idUsuario = @p0", id));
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
            // The refused leave left the account active.
            Assert.Equal(true, Navegador.Sql("SELECT activo FROM Usuario WHERE idUsuario = @p0", id));

            // Cancels the booking directly, so the same form can now succeed.
            Navegador.Sql("UPDATE Reserva SET activo = 0 WHERE idPlaza = 8001");
            await n.Enviar("Usuarios/Edit/" + id, campos);
            Assert.Equal("/Usuarios", n.Ruta);
            // A leave sets activo to 0, fills both dates and saves the new name.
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
            // Deleting is refused while fechaBaja is empty.
            Assert.Contains("El usuario debe de tener fecha de baja", await admin.Enviar("Usuarios/Delete/" + id));

            Navegador.Sql("UPDATE Usuario SET fechaBaja = @p0 WHERE idUsuario = @p1", DateTime.Now, id);
            // With a leave date, the account is removed and the administrator lands on /Usuarios.
            Assert.DoesNotContain(email, await admin.Enviar("Usuarios/Delete/" + id));
            Assert.Equal("/Usuarios", admin.Ruta);
            Assert.Equal(0L, Navegador.Sql("SELECT COUNT(*) FROM Usuario WHERE idUsuario = @p0", id));

            var n = new Navegador();
            id = Navegador.IdDe(await n.Cuenta());
            Navegador.Sql("UPDATE Usuario SET fechaBaja = @p0 WHERE idUsuario = @p1", DateTime.Now, id);
            // A user deleting their own account ends on /Login/Index.
            await n.Enviar("Usuarios/Delete/" + id);
            Assert.Equal("/Login/Index", n.Ruta);
        }
    }
}
