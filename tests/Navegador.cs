/*
 * A test browser: each instance has its own cookie container, so it keeps its own session, and it
 * follows redirects, recording the final path and status. Static helpers read and write the test
 * database named by FIWARE_DB directly. Parallel runs are disabled for the assembly, so tests
 * sharing the server and database run one at a time.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FiwareProyecto.Tests
{
    /// <summary>
    /// Un navegador contra el programa arrancado por "bash run.sh test" en http://127.0.0.1:8080/,
    /// y la base de datos de prueba que usa (FIWARE_DB).
    /// </summary>
    public class Navegador
    {
        private HttpClient cliente = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
        {
            BaseAddress = new Uri("http://127.0.0.1:8080/")
        };

        // La ruta de la última página mostrada, tras las redirecciones.
        public string Ruta;

        // El código HTTP de la última respuesta.
        public HttpStatusCode Codigo;

        public async Task<string> Abrir(string ruta, params string[] campos)
        {
            var pares = Enumerable.Range(0, campos.Length / 2).ToDictionary(i => campos[2 * i], i => campos[2 * i + 1]);
            // No fields means a GET; otherwise the pairs are posted as a form.
            HttpResponseMessage res = campos.Length == 0 ? await cliente.GetAsync(ruta) : await cliente.PostAsync(ruta, new FormUrlEncodedContent(pares));
            string html = await res.Content.ReadAsStringAsync();
            // Stored before the assert, so a caller that expects the failure can still read the
            // status.
            Codigo = res.StatusCode;
            // Any non-success status fails with xUnit's TrueException, carrying the page body as
            // message.
            Assert.True(res.IsSuccessStatusCode, html);
            // Redirects are followed, so the final request's path is the page actually reached.
            Ruta = res.RequestMessage.RequestUri.AbsolutePath;
            return html;
        }

        // Envía el formulario de la página con su token antifalsificación.
        public async Task<string> Enviar(string ruta, params string[] campos)
        {
            // Loads the form first and takes the token value from its hidden input, then posts the
            // fields with the token added.
            string token = Regex.Match(await Abrir(ruta), "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)").Groups[1].Value;
            return await Abrir(ruta, campos.Concat(new[] { "__RequestVerificationToken", token }).ToArray());
        }

        public Task<string> Registrar(string email)
        {
            // Fixed profile data; the password "clave" is the one Entrar uses by default.
            return Enviar("Usuarios/Create", "email", email, "nombre", "Ana", "apellidos", "Gil", "telefono", "600", "password", "clave");
        }

        public Task<string> Entrar(string email, string pass = "clave")
        {
            return Abrir("Login/Login", "usuario", email, "pass", pass);
        }

        // Una cuenta nueva, ya dentro; con admin, del rol 1.
        public async Task<string> Cuenta(bool admin = false)
        {
            string email = Guid.NewGuid().ToString("N") + "@prueba.es";
            await Registrar(email);
            // Registration gives role 2; the admin account is moved to role 1 before logging in.
            if (admin) Sql("UPDATE UsuarioRoles SET idRol = 1 WHERE idUsuario = @p0", IdDe(email));
            await Entrar(email);
            return email;
        }

        public static object Sql(string sql, params object[] valores)
        {
            using (var conexion = new SQLiteConnection("Data Source=" + Environment.GetEnvironmentVariable("FIWARE_DB")))
            {
                conexion.Open();
                var orden = new SQLiteCommand(sql, conexion);
                // Values bind in order as @p0, @p1 and so on.
                for (int i = 0; i < valores.Length; i++) orden.Parameters.AddWithValue("@p" + i, valores[i]);
                // Returns the first column of the first row; integers come back as long, hence
                // comparisons with 2L.
                return orden.ExecuteScalar();
            }
        }

        public static long IdDe(string email)
        {
            return (long)Sql("SELECT idUsuario FROM Usuario WHERE email = @p0", email);
        }

        public static void Reservar(string email, int idPlaza, bool activo)
        {
            // Two statements in one call: the booking, with the same entry and exit time, then its
            // link to the user through last_insert_rowid().
            Sql("INSERT INTO Reserva (idPlaza, fechaEntrada, fechaSalida, activo) VALUES (@p0, @p1, @p1, @p2);" +
                "INSERT INTO ReservaUsuario VALUES (last_insert_rowid(), @p3)", idPlaza, DateTime.Now, activo, IdDe(email));
        }
    }
}
