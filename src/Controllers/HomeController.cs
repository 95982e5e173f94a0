/*
 * Serves the home, about and contact pages. Index sends visitors without an idUser session value
 * to the login page. Otherwise it looks up the signed-in user's record by email and passes that
 * email, and the admin flag from ObtenerRol, to the view.
 */
using FiwareProyecto.BaseDeDatos;
using FiwareProyecto.Models;
using System.Linq;
using System.Web.Mvc;

namespace FiwareProyecto.Controllers
{
    [Authorize] public class HomeController : CheckSecurity
    {
        LoginBBDD db1 = new LoginBBDD();
        public ActionResult Index()
        {
            Usuario c = new Usuario();
            // Session["idUser"] is set by LoginController.Login after a successful password check,
            // so null here means that step has not happened in this session.
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            else
            {
                bool esAdmin = false;
                int? idUser = 0;
                Usuario usuLogado = controlUsuario();
                using (FiwareEntities db = new FiwareEntities())
                {
                    c = db.Usuario.FirstOrDefault(u => u.email == usuLogado.email);
                    esAdmin = ObtenerRol(c);
                }
                this.ViewBag.logado = c.email;
                this.ViewBag.admin = esAdmin;
                return View();
                
            }
            
        }

        public ActionResult About()
        {
            ViewBag.Message = "Your application description page.";

            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";

            return View();
        }
    }
}
