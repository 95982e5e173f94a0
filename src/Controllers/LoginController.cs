/*
 * Signs users in and out. Login first needs a Usuario row whose email equals the submitted name,
 * then checks the password through LoginBBDD.Login. Only when both pass does it set the forms
 * authentication cookie, the Email cookie and Session["idUser"], which the other controllers test
 * before serving pages. Logout signs out, blanks the Email cookie and abandons the session.
 */
using FiwareProyecto.BaseDeDatos;
using FiwareProyecto.Models;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace FiwareProyecto.Controllers
{
    public class LoginController : CheckSecurity
    {
        LoginBBDD db = new LoginBBDD();
        FiwareEntities db1 = new FiwareEntities();

        /// <summary>
        /// message carries the error text from a failed login through the redirect's query string;
        /// it is empty on a plain visit.
        /// </summary>
        public ActionResult Index(string message = "")
        {
            ViewBag.Message = message;
            return View();
        }

        // Autenticación de un usuario
        [HttpPost] public ActionResult Login(string usuario, string pass)
        {
            Usuario c = new Usuario();
            bool esAdmin = false;

            using (FiwareEntities db = new FiwareEntities())
            {
                c = db.Usuario.FirstOrDefault(u => u.email == usuario);
                // An unknown email stops here with the same message as a wrong password, so both
                // failures look alike to the user.
                if (c == null)
                {
                    return RedirectToAction("Index", new { message = "No encontramos sus datos" });
                }

                esAdmin = ObtenerRol(c);
            }

            ControllerContext.HttpContext.Response.SetCookie(new HttpCookie("Email", usuario));
            Usuario usuLogado = controlUsuario();
            int? idUser = 0;
            // idUser is filled in by LoginBBDD.Login and is stored in the session only when existe
            // is true.
            bool existe = this.db.Login(usuario, pass, out idUser);
            if (existe == true)
            {
                //Escribimos la cookie de autenticación
                FormsAuthentication.SetAuthCookie(usuario, true);

                //Grabamos los datos que necesitamos en la cookie
                ControllerContext.HttpContext.Response.SetCookie(new HttpCookie("Email", usuario));

                //Guardamos el identificador del usuario en la variable de sesión
                Session["idUser"] = idUser;

                ViewBag.logado = c.email;

                return Redirect("/Home/Index");
            }

            return RedirectToAction("Index", new { message = "No encontramos sus datos" });
        }

        // Deslogar un usuario
        [Authorize] public ActionResult Logout()
        {
            FormsAuthentication.SignOut();
            ControllerContext.HttpContext.Response.SetCookie(new HttpCookie("Email",null));
            Session.Abandon();

            return Redirect("/Login/Index");
        }
    }
}
