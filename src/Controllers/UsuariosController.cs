/*
 * Manages user accounts through Entity Framework: listing, viewing, self-registration, editing,
 * deactivation and deletion of Usuario rows. Most actions first check Session["idUser"] and send
 * visitors without a session to /Login/Index. They then load the logged-in user through
 * controlUsuario and treat the result of ObtenerRol as the admin flag. Non-admins are limited to
 * their own record and get 403 for anyone else's. One FiwareEntities context held in a field
 * serves the request and is released in Dispose, while some actions open a short-lived second
 * context only to reload the logged-in user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using FiwareProyecto.BaseDeDatos;
using FiwareProyecto.Models.ViewModels;

namespace FiwareProyecto.Controllers
{
    public class UsuariosController : CheckSecurity
    {
        //ATRIBUTOS
        private FiwareEntities db = new FiwareEntities();

        private LoginBBDD db1 = new LoginBBDD();

        // GET: Usuarios
        //Muestra la lista de todos los usuarios POR EMAIL
        public ActionResult Index()
        {
            Usuario c = new Usuario();
            ActionResult result;

            if (Session["idUser"] == null)
            {
                result = Redirect("/Login/Index");
            }
            else
            {
                bool esAdmin = false;
                string usuario = "";
                string password = "";
                int? idUser = 0;
                Usuario usuLogado = controlUsuario();
                bool existe = db1.Login(usuario, password, out idUser);
                // This local db hides the field only inside the using block; after the block, db
                // refers to the field context again.
                using (FiwareEntities db = new FiwareEntities())
                {
                    c = db.Usuario.FirstOrDefault(u => u.email == usuLogado.email);
                    esAdmin = ObtenerRol(c);
                }
                // Los introduzco en el ViewBag
                ViewBag.logado = c.email;
                // Views read logado and admin from the ViewBag to know who is signed in and
                // whether to show admin options.
                ViewBag.admin = esAdmin;

                List<Usuario> listaUsuario;

                // Si el usuario es admin le doy los TODOS los permisos.
                if (esAdmin == true)
                {
                    // Admins see every user row.
                    listaUsuario = db.Usuario.ToList();
                }
                else
                {
                    // Non-admins get at most their own row, matched on both the email and the
                    // password held by the logged-in Usuario.
                    listaUsuario = db.Usuario.Where(u => u.email == usuLogado.email && u.password == usuLogado.password).ToList();
                }

                if (Session["idUser"] == null)
                {
                    result = Redirect("/Login/Index");
                }
                else
                {
                    result = View(listaUsuario);
                }
            }
            return result;
        }

        // GET: Usuarios/Details/5
        public ActionResult Details(int? id)
        {
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            else
            {
                if (id == null)
                {
                    return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
                }
                Usuario usuLogado = controlUsuario();
                // Access rule shared by Details, Edit and Delete: a user may open their own id,
                // and an admin may open any id.
                if (usuLogado.idUsuario != id && !ObtenerRol(usuLogado)) return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
                Usuario usuario = db.Usuario.Find(id);
                if (usuario == null)
                {
                    return HttpNotFound();
                }
                return View(usuario);
            }
        }

        // GET: Usuarios/Create
        public ActionResult Create(string messageEmail = "")
        {
            // Filled when POST Create redirects back after finding a duplicate email, so the form
            // can show the reason.
            ViewBag.MessageEmail = messageEmail;
            return View();
        }

        // POST: Usuarios/Create
        // Para protegerse de ataques de publicación excesiva, habilite las propiedades específicas a las que quiere enlazarse. Para obtener 
        // más detalles, vea https://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create([Bind(Include = "idUsuario,email,nombre,apellidos,telefono,fechaBaja,fechaBorrado,password")] Usuario usuario)
        {
            Usuario p = new Usuario();
            // Registration only runs without a session; a signed-in user posting here falls
            // through to the final View(usuario) and nothing is saved.
            if (Session["idUser"] == null)
            {
                if (ModelState.IsValid)
                {
                    List<Roles> listaRolesDefecto = db.Roles.Where(r => r.idRol == 2).ToList();
                    usuario.fechaAlta = DateTime.Now;
                    usuario.activo = true;
                    // The stored password is the GetSHA256 hash of the submitted text, not the
                    // text itself.
                    usuario.password = CheckSecurity.GetSHA256(usuario.password);
                    // Every new account starts with exactly the roles whose idRol is 2.
                    usuario.Roles = db.Roles.Where(c => c.idRol == 2).ToList();

                    // Any() below queries the database, so this added but unsaved entity is not
                    // counted; the check only finds emails already stored.
                    db.Usuario.Add(usuario);

                    //Comprobación si el correo del usuario existe
                    bool existe = db.Usuario.Any(x => x.email == usuario.email);

                    if (existe)
                    {
                        return RedirectToAction("Create", new { messageEmail = "El email ya existe, compruebe sus datos o pongase en contacto con el servicio técnico" });
                    }
                    else
                    {
                        // Persists the user together with its role links in one call.
                        db.SaveChanges();
                        return Redirect("/Login/Index");
                    }
                }
            }
            return View(usuario);
        }

        // GET: Usuarios/Edit/5
        public async Task<ActionResult> Edit(int? id, string messageEdit = "")
        {
            // Filled when POST Edit redirects back after refusing a deactivation.
            ViewBag.MessageEdit = messageEdit;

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
                    // Logado comes from a fresh context; its idUsuario drives the permission check
                    // below.
                    Logado = db.Usuario.FirstOrDefault(u => u.email == usuLogado.email);
                    esAdmin = ObtenerRol(Logado);
                }

                // Los introduzco en el ViewBag
                ViewBag.logado = Logado.email;
                ViewBag.admin = esAdmin;
            }


            if (id == null)
            {
                return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
            }
            if (Logado.idUsuario != id && !ObtenerRol(Logado)) return new HttpStatusCodeResult(HttpStatusCode.Forbidden);

            // Loads the target user asynchronously from the field context.
            Usuario proy = await db.Usuario.FirstOrDefaultAsync(p => p.idUsuario == id);
            if (proy == null)
            {
                return HttpNotFound();
            }
            // The view model carries the full role list for the form alongside the user's current
            // values.
            return View(new UserViewModel
            {
                idUsuario = proy.idUsuario,
                Roles = db.Roles.ToList(),
                activo = proy.activo,
                fechaAlta = proy.fechaAlta,
                fechaBaja = proy.fechaBaja,
                fechaBorrado = proy.fechaBorrado,
                nombre = proy.nombre,
                apellidos = proy.apellidos,
                telefono = proy.telefono,
                password = proy.password
            });
        }

        // POST: Usuarios/Edit/5
        // Para protegerse de ataques de publicación excesiva, habilite las propiedades específicas a las que quiere enlazarse. Para obtener 
        // más detalles, vea https://go.microsoft.com/fwlink/?LinkId=317598.
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<ActionResult> Edit(UserViewModel proy)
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

                // Los introduzco en el ViewBag
                ViewBag.logado = Logado.email;
                ViewBag.admin = esAdmin;

                // An id with no matching row yields 400 here, not 404.
                Usuario pro = db.Usuario.Find(proy.idUsuario);
                if (pro == null) return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
                if (Logado.idUsuario != pro.idUsuario && !esAdmin) return new HttpStatusCodeResult(HttpStatusCode.Forbidden);

                // Reservations linked to this user through the Reserva–Usuario many-to-many
                // relation.
                IQueryable<Reserva> listaReserva = db.Reserva.Where(r => r.Usuario.Any(u => u.idUsuario == pro.idUsuario));



                // Blocks only when the form sets activo to false and the user has at least one
                // active reservation. Example: a user holding one active reservation who unticks
                // activo is sent back to Edit with the message.
                if (listaReserva.Any(c => c.activo == true && proy.activo == false))
                {
                    return RedirectToAction("Edit", new { id = proy.idUsuario, messageEdit = "Debe cancelar sus reservas antes de darse de baja" });
                }
                else
                {
                    pro.activo = proy.activo;
                    pro.fechaBaja = proy.fechaBaja;

                    if (proy.activo == false)
                    {
                        // On deactivation the form's dates are replaced: fechaBaja becomes the
                        // current time and fechaBorrado becomes today's date plus 15 days, at
                        // midnight.
                        proy.fechaBaja = DateTime.Now;
                        proy.fechaBorrado = DateTime.Today.AddDays(15);
                    }
                }

                pro.activo = proy.activo;
                pro.fechaBaja = proy.fechaBaja;
                pro.fechaBorrado = proy.fechaBorrado;
                pro.idUsuario = proy.idUsuario;

                // Reactivating clears both dates, so an active user never keeps a leave or
                // deletion date.
                if (proy.activo == true)
                {
                    proy.fechaBaja = null;
                    proy.fechaBorrado = null;
                }

                // These are the assignments that reach the database; the earlier copies to pro are
                // overwritten here.
                pro.activo = proy.activo;
                pro.fechaBaja = proy.fechaBaja;
                pro.fechaBorrado = proy.fechaBorrado;

                // Apart from status and dates, only name, surnames and phone are copied; email,
                // password and roles stay as stored.
                pro.nombre = proy.nombre;
                pro.apellidos = proy.apellidos;
                pro.telefono = proy.telefono;
                await db.SaveChangesAsync();
                return RedirectToAction("Index");
            }
        }

        // GET: Usuarios/Delete/5
        public ActionResult Delete(int? id, string messageEdit = "")
        {

            ViewBag.MessageEdit = messageEdit;
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            else
            {
                if (id == null)
                {
                    return new HttpStatusCodeResult(HttpStatusCode.BadRequest);
                }
                Usuario usuLogado = controlUsuario();
                // Same own-record-or-admin rule as Details.
                if (usuLogado.idUsuario != id && !ObtenerRol(usuLogado)) return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
                Usuario usuario = db.Usuario.Find(id);
                if (usuario == null)
                {
                    return HttpNotFound();
                }
                return View(usuario);
            }
        }

        // POST: Usuarios/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteConfirmed(int id)
        {
            if (Session["idUser"] == null)
            {
                return Redirect("/Login/Index");
            }
            else
            {
                Usuario usuLogado = controlUsuario();
                if (usuLogado.idUsuario != id && !ObtenerRol(usuLogado)) return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
                Usuario u = db.Usuario.Find(id);
                if (u == null) return HttpNotFound();

                // SACAMOS EL ROL DE ESE USUARIO PARA PASARSELO AL MÉTODO SIGUIENTE
                Roles rol = u.Roles.FirstOrDefault();

                // Con esto le estamos quitando al usuario el rol que tenga
                u.Roles.Remove(rol);

                // Deletion requires a leave date, so a user normally has to be deactivated through
                // Edit first.
                if (!u.fechaBaja.HasValue)
                {
                    return RedirectToAction("Delete", new { id = id, messageEdit = "El usuario debe de tener fecha de baja" });
                }
                else
                {
                    // These values are set on an entity that Remove then deletes in the same
                    // SaveChanges.
                    u.fechaBorrado = DateTime.Now;
                    u.activo = false;
                    db.Usuario.Remove(u);
                    db.SaveChanges();
                    // Ends the session when users delete themselves, so their next request goes
                    // back to the login page.
                    if (usuLogado.idUsuario == id) Session.Abandon();
                    return RedirectToAction("Index");
                }
            }
        }

        /// <summary>
        /// Releases the shared field context; the contexts from the using blocks have already been
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
