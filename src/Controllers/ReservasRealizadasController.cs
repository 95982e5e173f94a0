/*
 * Lists active reservations (those with activo true): every one for an admin, or only those linked
 * to the signed-in user otherwise. It mirrors the cancelled-reservations controller except for
 * that flag. A request with no Session["idUser"] is redirected to /Login/Index. The user comes
 * from the inherited controlUsuario, and ObtenerRol sets the admin flag from the stored user row.
 */
using FiwareProyecto.BaseDeDatos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace FiwareProyecto.Controllers
{
    public class ReservasRealizadasController : CheckSecurity
    {
        private FiwareEntities db = new FiwareEntities();

        private BaseDeDatos.LoginBBDD db1 = new BaseDeDatos.LoginBBDD();

        /// <summary>
        /// The optional message, empty by default, is handed to the view via
        /// ViewBag.MessageReservas.
        /// </summary>
        public ActionResult Index(string messageReservas="")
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
                    // A separate FiwareEntities context, disposed after this block, loads the
                    // stored user by email for the role check.
                    usuarioLogado = context.Usuario.FirstOrDefault(u => u.email == usuLogado.email);
                    Admin = ObtenerRol(usuarioLogado);
                }
                ViewBag.logado = usuarioLogado.email;
                ViewBag.Admin = Admin;
                reserva.Usuario = db.Usuario.Where(c => c.idUsuario == usuLogado.idUsuario).ToList();
                List< Usuario> listUsuario = (Admin) ? db.Usuario.ToList() : db.Usuario.Where(u => u.email == usuLogado.email && u.password == usuLogado.password).ToList();
                if (Session["idUser"] == null)
                {
                    return Redirect("/Login/Index");
                }
                else
                {
                    Usuario usuarioReserva = db.Usuario.Where(u => u.email == usuLogado.email && u.password == usuLogado.password).FirstOrDefault();
                    // usuarioReserva is the user whose email and password match the logged-in
                    // user. This query filters reservations to those whose Usuario collection
                    // includes that user's id.
                    var reservasRealizadas = db.Reserva.Where(r => r.Usuario.Any(u => u.idUsuario == usuarioReserva.idUsuario));
                    DateTime ahora = DateTime.Now;
                    DateTime fecha = ahora.AddDays(-3);
                    List<Reserva> reservasDelUsuario = db.Reserva.Where(c => c.fechaSalida < fecha).ToList();
                    if (Admin)
                    {
                        // For admins the filter is on activo alone, so reservations from all users
                        // appear.
                        return View(db.Reserva.Where(c => c.activo == true).ToList());
                    }
                    else
                    {
                        return View(reservasRealizadas.Where(c => c.activo == true).ToList());
                    }
                }
            }
        }
    }
}
