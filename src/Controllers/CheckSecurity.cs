/*
 * Supports controller code by loading the signed-in user from the "idUser" session value, testing
 * whether that user's first role has id 1, matching an email and password against stored users,
 * and hashing text to lowercase hex SHA-256. One FiwareEntities context serves all lookups.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text;
using System.Net.Http;
using System.Web.Security;
using System.Security.Cryptography;
using FiwareProyecto.Models;

namespace FiwareProyecto.Controllers
{
    public class CheckSecurity : Controller
    {

        FiwareEntities db = new FiwareEntities();

        public Usuario controlUsuario()
        {

            object idUser = Session["idUser"];
            // Without a session entry there is no user; Find can also return null for an unknown
            // id.
            if (idUser == null)
            {
                return null;
            }
            Usuario p = db.Usuario.Find(idUser);
            return p;
        }

        public bool ObtenerRol(Usuario u)
        {
            // Only the first role counts; a user with no roles gives null, which is not 1, so
            // false.
            int? enc = u.Roles.FirstOrDefault()?.idRol;
            if (enc == 1)
            {
                return true;
            }
            else
                return false;
        }


        public bool Login(string usuario, string password, out int idUser)
        {
            //otenemos el id del Usuario usando el email y contrasena como condiciones.
            idUser = db.Usuario.Where(u => u.email == usuario && u.password == password).Select(u => u.idUsuario).FirstOrDefault();


            // FirstOrDefault yields 0 when nothing matches, so 0 means failed login.
            if (idUser != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public static string GetSHA256(string str)
        {
            SHA256 sha256 = SHA256.Create();
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] stream = null;
            StringBuilder sb = new StringBuilder();
            stream = sha256.ComputeHash(encoding.GetBytes(str));
            // Each of the 32 hash bytes becomes two hex digits, giving 64 characters.
            for (int i = 0; i < stream.Length; i++) sb.AppendFormat("{0:x2}", stream[i]);
            return sb.ToString();
        }


    }

}
