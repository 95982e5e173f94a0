/*
 * Checks a login against the Usuario table: the email, the password after CheckSecurity.GetSHA256
 * and an active flag must all match, and idUser carries the found id.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data.Entity;
using FiwareProyecto.Controllers;

namespace FiwareProyecto.BaseDeDatos
{
    public class LoginBBDD
    {
        private FiwareEntities db = new FiwareEntities();

        public bool Login(string usuario, string pass, out int? idUser)
        {
            pass = CheckSecurity.GetSHA256(pass);

            // An inactive user fails like a wrong password, and idUser stays null.
            idUser = db.Usuario.FirstOrDefault(u => u.email == usuario && u.password == pass && u.activo == true)?.idUsuario;
            if(idUser != null)
            {
                return true;
            } else
            {
                return false;
            }

        }

    }
}
