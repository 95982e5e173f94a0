/*
 * Lists cancelled reservations (those with activo false): all of them for an admin, or only those
 * linked to the signed-in user otherwise. Requests without Session["idUser"] are sent to the login
 * page. The current user comes from controlUsuario, inherited from CheckSecurity, and ObtenerRol
 * decides the admin flag. That user is re-read by email through a short-lived FiwareEntities
 * context, while the listings come from the controller's own db context.
 */
using FiwareProyecto.BaseDeDatos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace FiwareProyecto.Controllers
{
    public class ReservasCanceladasController : CheckSecurity
    {
        private FiwareEntities db = new FiwareEntities();

        private BaseDeDatos.LoginBBDD db1 = new BaseDeDatos.LoginBBDD();

        /// <summary>
        /// messageReservas defaults to empty and reaches the view through ViewBag.MessageReservas.
        /// </summary>
        public ActionResult Index(string messageReservas = "")
        {
            ViewBag.MessageReservas = messageReservas;
            Reserva reserva = new Reserva();
            Usuario usuarioLogado = new Usuario();

            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            else
            {
                bool Admin = false;
                string usuario = "";
                string pass = "";
                int? idUser = 0;
                Usuario usuLogado = controlUsuario();

                bool existe = db1.Login(usuario, pass, out idUser);
                using (var context = new FiwareEntities())
                {
                    // The user row is found by the email of the user that controlUsuario returns,
                    // and it is passed to ObtenerRol to set Admin.
                    usuarioLogado = context.Usuario.FirstOrDefault(u => u.email == usuLogado.email);
                    Admin = ObtenerRol(usuarioLogado);
                }
                ViewBag.logado = usuarioLogado.email;
                ViewBag.Admin = Admin;
                reserva.Usuario = db.Usuario.Where(c => c.idUsuario == usuLogado.idUsuario).ToList();
                List<Usuario> listUsuario = (Admin) ? db.Usuario.ToList() : db.Usuario.Where(u => u.email == usuLogado.email && u.password == usuLogado.password).ToList();
                if (Session["idUser"] == null)
                {
                    return Redirect("/Login/Index");
                }
                else
                {
                    Usuario usuarioReserva = db.Usuario.Where(u => u.email == usuLogado.email && u.password== usuLogado.password).FirstOrDefault();
                    // The user is matched by email and password, and the query keeps reservations
                    // whose Usuario collection holds that user's id. It runs only when ToList is
                    // called in the non-admin branch.
                    var reservasCanceladas = db.Reserva.Where(r => r.Usuario.Any(u => u.idUsuario == usuarioReserva.idUsuario));
                    DateTime ahora = DateTime.Now;
                    DateTime fecha = ahora.AddDays(-3);
                    List<Reserva> reservasDelUsuario = db.Reserva.Where(c => c.fechaSalida < fecha).ToList();
                    if (Admin)
                    {
                        // An admin sees every inactive reservation, whoever made it.
                        return View(db.Reserva.Where(c => c.activo == false).ToList());
                    }
                    else
                    {
                        return View(reservasCanceladas.Where(c => c.activo == false).ToList());
                    }
                }
            }
        }
    }
}
