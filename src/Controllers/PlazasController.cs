/*
 * Manages parking-space entities. Listing, details, editing and deletion go through PlazaModel,
 * while creation posts JSON directly to the urlOrion address. Index and IndexP run the same
 * session check and user lookup and load the same list, differing only in the view they render;
 * create chooses between them by the posted type. Create, the Edit POST and Delete redirect to the
 * login page when the session lacks idUser.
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
    public class PlazasController : CheckSecurity
    {
        private PlazaModel model;
        private FiwareEntities db = new FiwareEntities();
        LoginBBDD db1 = new LoginBBDD();
        public PlazasController()
        {
            model = new PlazaModel();
        }

        // GET: Contacts   
        [AsyncTimeout(1000)]
        public async Task<ActionResult> Index()
        {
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

            List <Plazas> cList = await model.GetContacts();
            return View(cList);
        }

        /// <summary>
        /// IndexP repeats Index step for step, including the 1000 millisecond timeout, and loads
        /// the same GetContacts list. Only its view differs, and create sends Plaza-Segovia entries
        /// here.
        /// </summary>
        [AsyncTimeout(1000)]
        public async Task<ActionResult> IndexP()
        {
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
            
            List <Plazas> cList = await model.GetContacts();
            return View(cList);
        }

        // GET: Contact by ID
        public async Task<ActionResult> Details(string id)
        {
            Plazas c = await model.GetContactByID(id);
            return View(c);
        }
        public ActionResult create()
        {
            return View();
        }

        [HttpPost]
        public ActionResult create(PlazasViewModel plazas)
        {
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            using (var httpClient = new HttpClient())
            {
                // urlOrion must hold an absolute URI in the app settings, or the Uri constructor
                // throws before the POST.
                httpClient.BaseAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["urlOrion"]);


                var postTask = httpClient.PostAsJsonAsync(httpClient.BaseAddress, plazas);
                // Blocks until the POST finishes; any non-success status skips the redirects and
                // reaches the model error below.
                postTask.Wait();
                var postResult = postTask.Result;
                if (postResult.IsSuccessStatusCode)
                {
                    // A created entity whose type is exactly "Plaza-Segovia" returns to IndexP;
                    // any other type, including null, returns to Index.
                    if (plazas.type == "Plaza-Segovia")
                    {
                        return RedirectToAction("IndexP");
                    }
                    return RedirectToAction("Index");
                }
            }

            ModelState.AddModelError(string.Empty, "Server Error. Please contact administrator.");

            return View(plazas);
        }

        // GET: Contact by ID
        public async Task<ActionResult> Edit(String id)
        {
            // Fetches the current entity by id so the edit form opens already filled in.
            Plazas person = await model.GetContactByID(id);
            return View(person);
        }

        // complete update contact
        [HttpPost]
        public async Task<ActionResult> Edit(Plazas c)
        {
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            // Any exception from EditContact, whatever its cause, becomes a generic model error,
            // and the form is shown again with the submitted values.
            try
            {
                await this.model.EditContact(c);
                // After a successful edit the user returns to Index, even for Plaza-Segovia
                // entries that create would send to IndexP.
                return RedirectToAction("Index");
            }
            catch
            {
                ModelState.AddModelError(string.Empty, "Server Error. Please contact administrator.");
                return View(c);
            }
        }

        // GET: Contact delete
        public async Task<ActionResult> Delete(string id)
        {
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            // Deletion also returns to Index whatever the entity's type.
            await model.DeleteContact(id); // delete the record where Id = id
            return RedirectToAction("Index");
        }
    }
}
