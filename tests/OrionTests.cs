/*
 * End-to-end tests of the parking and spot pages. Each test logs in a new account, creates
 * entities through the forms with its own fixed ids, and checks them through the list and detail
 * pages.
 */
using System.Threading.Tasks;
using Xunit;

namespace FiwareProyecto.Tests
{
    /// <summary>
    /// Parkings y plazas en el sustituto del Orion Context Broker (stubs/orion.py), que arranca run.sh test.
    /// </summary>
    public class OrionTests
    {
        [Fact]
        public async Task Parking_crear_ver_y_borrar()
        {
            var n = new Navegador();
            await n.Cuenta();
            // "nombre.value" binds the nested Atributo of ParkingViewModel; after creating, the
            // site redirects to the /Parking list, which links to the details of 71.
            Assert.Contains("/Parking/Details/71", await n.Abrir("Parking/create", "id", "71", "nombre.value", "ParkingSegovia"));
            Assert.Equal("/Parking", n.Ruta);
            Assert.Contains("ParkingSegovia", await n.Abrir("Parking/Details/71"));
            // The page reached after deleting no longer links to the entity.
            Assert.DoesNotContain("/Parking/Details/71", await n.Abrir("Parking/Delete/71"));
        }

        [Fact]
        public async Task Plazas_de_cada_ciudad_en_su_lista_y_editadas()
        {
            var n = new Navegador();
            await n.Cuenta();
            string valladolid = await n.Abrir("Plazas/create", "id", "V-1", "type", "Plaza-Valladolid", "estado.value", "Libre");
            // A Valladolid spot lands on /Plazas and a Segovia one on /Plazas/IndexP; each list
            // holds only its own type.
            Assert.Equal("/Plazas", n.Ruta);
            string segovia = await n.Abrir("Plazas/create", "id", "S-1", "type", "Plaza-Segovia", "estado.value", "Libre");
            Assert.Equal("/Plazas/IndexP", n.Ruta);
            Assert.Contains("/Plazas/Details/S-1", segovia);
            Assert.DoesNotContain("/Plazas/Details/V-1", segovia);
            valladolid = await n.Abrir("Plazas/Index");
            Assert.Contains("/Plazas/Details/V-1", valladolid);
            Assert.DoesNotContain("/Plazas/Details/S-1", valladolid);

            // Edit posts id and estado directly, with no antiforgery token.
            await n.Abrir("Plazas/Edit", "id", "V-1", "estado", "Ocupada");
            // Details show the type followed by the state.
            Assert.Contains("Plaza-Valladolid: Ocupada", await n.Abrir("Plazas/Details/V-1"));
            await n.Abrir("Plazas/Delete/S-1");
            Assert.DoesNotContain("/Plazas/Details/S-1", await n.Abrir("Plazas/IndexP"));
        }

        [Fact]
        public async Task Sin_sesion_no_se_crea_cambia_ni_borra()
        {
            var n = new Navegador();
            await n.Cuenta();
            await n.Abrir("Parking/create", "id", "73", "nombre.value", "ParkingSoria");
            await n.Abrir("Plazas/create", "id", "V-3", "type", "Plaza-Valladolid", "estado.value", "Libre");
            // No session cookie: each request ends on the login page, which is still a success
            // status, so nothing throws here.
            var anonimo = new Navegador();
            await anonimo.Abrir("Parking/Delete/73");
            await anonimo.Abrir("Parking/create", "id", "74", "nombre.value", "ParkingAvila");
            await anonimo.Abrir("Plazas/Delete/V-3");
            await anonimo.Abrir("Plazas/Edit", "id", "V-3", "estado", "Ocupada");
            await anonimo.Abrir("Plazas/create", "id", "V-4", "type", "Plaza-Valladolid", "estado.value", "Libre");
            // The logged-in account then checks nothing changed: 73 remains, 74 and V-4 were not
            // created, and V-3 is still free.
            string parkings = await n.Abrir("Parking/Index");
            Assert.Contains("/Parking/Details/73", parkings);
            Assert.DoesNotContain("/Parking/Details/74", parkings);
            Assert.Contains("Plaza-Valladolid: Libre", await n.Abrir("Plazas/Details/V-3"));
            Assert.DoesNotContain("/Plazas/Details/V-4", await n.Abrir("Plazas/Index"));
        }

        [Fact]
        public async Task Crear_con_un_id_que_ya_existe_se_queda_en_el_formulario()
        {
            var n = new Navegador();
            await n.Cuenta();
            await n.Abrir("Parking/create", "id", "72", "nombre.value", "ParkingValladolid");
            // A repeated id shows the error and stays on /Parking/create.
            Assert.Contains("Server Error. Please contact administrator.", await n.Abrir("Parking/create", "id", "72", "nombre.value", "ParkingSegovia"));
            Assert.Equal("/Parking/create", n.Ruta);
            await n.Abrir("Plazas/create", "id", "V-2", "type", "Plaza-Valladolid", "estado.value", "Libre");
            // A spot id already in use is refused even with the other city's type.
            Assert.Contains("Server Error. Please contact administrator.", await n.Abrir("Plazas/create", "id", "V-2", "type", "Plaza-Segovia", "estado.value", "Libre"));
        }
    }
}
