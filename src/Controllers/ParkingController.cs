/*
 * Lists, shows, creates and deletes parking entities. Listing, details and deletion go through
 * ParkingModel, while create posts the view model as JSON straight to the address in the urlOrion
 * app setting. Index, create and Delete redirect to the login page when the session has no idUser.
 */
using FiwareProyecto.BaseDeDatos;
using FiwareProyecto.Models;
using FiwareProyecto.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace FiwareProyecto.Controllers
{
    public class ParkingController : CheckSecurity
    {
        private ParkingModel modelP;
        LoginBBDD db1 = new LoginBBDD();
        public ParkingController()
        {
            modelP = new ParkingModel();
        }

        // GET: Contacts   
        [AsyncTimeout(1000)]
        public async Task<ActionResult> Index()
        {
            // Logado is declared outside the branch because its email is read after it; the
            // redirect branch returns before that read.
            Usuario Logado = new Usuario();
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            else
            {
                bool esAdmin = false;
                string usuario = "";
                string pass = "";
                int? idUser = 0;
                Usuario usuLogado = controlUsuario();
                bool existe = db1.Login(usuario, pass, out idUser);
                using (FiwareEntities db = new FiwareEntities())
                {
                    Logado = db.Usuario.FirstOrDefault(u => u.email == usuLogado.email);
                    esAdmin = ObtenerRol(Logado);
                }
            }
            this.ViewBag.logado = Logado.email;

            // The list is fetched only after the session check, so a visitor without idUser never
            // triggers the call to ParkingModel.
            List<Parking> cList = await modelP.GetContacts();
            return View(cList);
        }

        // GET: Contact by ID
        public async Task<ActionResult> Details(int id)
        {
            Parking c = await modelP.GetContactByID(id);
            return View(c);
        }
        public ActionResult create()
        {
            return View();
        }

        [HttpPost]
        public ActionResult create(ParkingViewModel parking)
        {
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            using (var httpClient = new HttpClient())
            {
                // urlOrion must hold an absolute URI in the app settings, or the Uri constructor
                // throws before any request is sent.
                httpClient.BaseAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["urlOrion"]);


                var postTask = httpClient.PostAsJsonAsync(httpClient.BaseAddress, parking);
                // Blocks until the POST completes; only a success status leads to the redirect,
                // and any other status falls through to the model error below.
                postTask.Wait();
                var postResult = postTask.Result;
                if (postResult.IsSuccessStatusCode)
                {
                    return RedirectToAction("Index");
                }
            }

            // Reached when the server answered with a non-success status; the form is shown again
            // with the submitted values.
            ModelState.AddModelError(string.Empty, "Server Error. Please contact administrator.");

            return View(parking);
        }

        // GET: Contact delete
        public async Task<ActionResult> Delete(string id)
        {
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            await modelP.DeleteContact(id); // delete the record where Id = id
            return RedirectToAction("Index");
        }
    }
}
