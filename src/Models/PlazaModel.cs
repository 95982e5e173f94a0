using System.Net.Http;
using System.Threading.Tasks;

namespace FiwareProyecto.Models
{
    public class PlazaModel : ModeloOrion<Plazas>
    {
        public PlazaModel() : base("Plaza-Valladolid,Plaza-Segovia")
        {
        }

        public Task<Plazas> GetContactByID(string id)
        {
            return Leer(id);
        }

        // Cambia los atributos de la plaza; id y type no se cambian.
        public async Task EditContact(Plazas c)
        {
            HttpResponseMessage res = await client.PostAsJsonAsync(url + c.id + "/attrs?options=keyValues", new { c.estado });
            res.EnsureSuccessStatusCode();
        }
    }
}
