/*
 * Shows the options page only when the session's idUser, read as text, equals "20". Other
 * signed-in users get the ErrorUsuario view, and sessions without idUser are sent to the login
 * page.
 */
using FiwareProyecto.BaseDeDatos;
using FiwareProyecto.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace FiwareProyecto.Controllers
{
    public class OpcionesController : Controller
    {
        public ActionResult Index()
        {
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            else
            {
                if (Session["idUser"].ToString() == "20")
                {
                    return View();
                }
                else
                {
                    return View("ErrorUsuario");
                }
            }
        }
    }
}
