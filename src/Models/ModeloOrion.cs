/*
 * A generic NGSI v2 client whose instances share one static HttpClient. Each instance reads the
 * base address from appSettings and keeps the entity types for list queries. Reads ask for
 * options=keyValues, so the JSON maps straight onto T.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;

namespace FiwareProyecto.Models
{
    /// <summary>
    /// Las entidades de unos tipos del Orion Context Broker (NGSI v2), en la dirección "urlOrion" de Web.config.
    /// </summary>
    public class ModeloOrion<T>
    {
        protected static HttpClient client = new HttpClient();
        protected string url = ConfigurationManager.AppSettings["urlOrion"];
        private string tipos;

        public ModeloOrion(string tipos)
        {
            this.tipos = tipos;
        }

        public async Task<List<T>> GetContacts()
        {
            HttpResponseMessage res = await client.GetAsync(url + "?type=" + tipos + "&options=keyValues");
            return await res.Content.ReadAsAsync<List<T>>();
        }

        protected async Task<T> Leer(string id)
        {
            // The id is appended directly, so url has to end with the path separator, e.g. url
            // plus "71".
            HttpResponseMessage res = await client.GetAsync(url + id + "?options=keyValues");
            return await res.Content.ReadAsAsync<T>();
        }

        public async Task DeleteContact(string id)
        {
            await client.DeleteAsync(url + id);
        }
    }
}
