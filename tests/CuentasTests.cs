/*
 * End-to-end tests of registration and login, run through Navegador against the running site and
 * its SQLite database. Each test makes new accounts with random emails, then checks the path
 * reached after redirects, the page text, and rows read straight from the database.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace FiwareProyecto.Tests
{
    public class CuentasTests
    {
        [Fact]
        public async Task Registro_entrada_y_salida()
        {
            var n = new Navegador();
            string email = Guid.NewGuid().ToString("N") + "@prueba.es";
            await n.Registrar(email);
            Assert.Equal("/Login/Index", n.Ruta);
            // A new registration gets role 2, the plain user role.
            Assert.Equal(2L, Navegador.Sql("SELECT idRol FROM UsuarioRoles WHERE idUsuario = @p0", Navegador.IdDe(email)));
            // Registering the same email again stays on the form with an error.
            Assert.Contains("El email ya existe", await n.Registrar(email));

            Assert.Contains("Ha entrado como " + email + " (usuario)", await n.Entrar(email));
            Assert.Equal("/Home/Index", n.Ruta);
            // After logout the session is gone, so even Home/Index redirects to login.
            await n.Abrir("Login/Logout");
            Assert.Equal("/Login/Index", n.Ruta);
            await n.Abrir("Home/Index");
            Assert.Equal("/Login/Index", n.Ruta);
        }

        [Fact]
        public async Task Las_paginas_son_del_usuario_de_la_sesion_y_no_del_email_de_otra_entrada()
        {
            var n = new Navegador();
            string email = await n.Cuenta();
            string emailAdmin = await new Navegador().Cuenta(admin: true);
            // A failed login with another account's email leaves the earlier session as it was;
            // the next page still shows the first user.
            Assert.Contains("No encontramos sus datos", await n.Entrar(emailAdmin, "otra"));
            Assert.Contains("Ha entrado como " + email + " (usuario)", await n.Abrir("Home/Index"));
        }

        [Fact]
        public async Task Entrada_rechazada_por_email_clave_o_baja()
        {
            var n = new Navegador();
            string email = await n.Cuenta();
            string inactivo = await new Navegador().Cuenta();
            // The second account is switched off directly in the database.
            Navegador.Sql("UPDATE Usuario SET activo = 0 WHERE email = @p0", inactivo);
            // Unknown email, wrong password and inactive account must each be refused, staying on
            // /Login.
            foreach (var (usuario, pass) in new[] { ("nadie@prueba.es", "clave"), (email, "otra"), (inactivo, "clave") })
            {
                // A new Navegador per attempt, so no session cookie carries over between cases.
                var otro = new Navegador();
                Assert.Contains("No encontramos sus datos", await otro.Entrar(usuario, pass));
                Assert.Equal("/Login", otro.Ruta);
            }
        }

        [Fact]
        public async Task Sin_sesion_las_paginas_van_a_Login()
        {
            var n = new Navegador();
            foreach (string pagina in new[] { "Home/Index", "Usuarios/Index", "Usuarios/Edit/1", "ReservasRealizadas/Index", "ReservasCanceladas/Index", "Opciones/Index", "Parking/Index", "Plazas/Index" })
            {
                await n.Abrir(pagina);
                Assert.Equal("/Login/Index", n.Ruta);
            }
        }

        [Fact]
        public async Task Inicio_y_paginas_de_informacion()
        {
            var n = new Navegador();
            string email = await n.Cuenta(admin: true);
            Assert.Contains("Ha entrado como " + email + " (administrador)", await n.Abrir("Home/Index"));
            Assert.Contains("Your application description page.", await n.Abrir("Home/About"));
            Assert.Contains("Your contact page.", await n.Abrir("Home/Contact"));
        }

        [Fact]
        public async Task Opciones_solo_para_el_usuario_20()
        {
            var n = new Navegador();
            await n.Cuenta();
            // A logged-in plain user gets a no-access message instead of a redirect.
            Assert.Contains("no tiene acceso", await n.Abrir("Opciones/Index"));
            var veinte = new Navegador();
            string email = Guid.NewGuid().ToString("N") + "@prueba.es";
            await veinte.Registrar(email);
            // The options page is for idUsuario 20 only: any other account with that id is removed
            // and the new one is renumbered to 20 before it logs in.
            Navegador.Sql("DELETE FROM Usuario WHERE idUsuario = 20 AND email <> @p0; UPDATE Usuario SET idUsuario = 20 WHERE email = @p0", email);
            await veinte.Entrar(email);
            Assert.Contains("Opciones de administración", await veinte.Abrir("Opciones/Index"));
        }
    }
}
