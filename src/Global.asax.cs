/*
 * Sets up the web application: at start it registers a single default route, and at the start of
 * each request it installs a synchronization context tied to that request's HttpContext.
 * Continuations posted to it run on the thread pool through the base Post, but always via Send,
 * which first restores HttpContext.Current.
 */
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace FiwareProyecto
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            // A path such as "Usuarios/Edit/1" goes to controller Usuarios, action Edit, id 1; an
            // empty path goes to Home/Index.
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        // Mono no sigue la petición tras un await: este contexto la devuelve a las acciones asíncronas.
        protected void Application_BeginRequest()
        {
            SynchronizationContext.SetSynchronizationContext(new ContextoPeticion(HttpContext.Current));
        }

        private class ContextoPeticion : SynchronizationContext
        {
            private HttpContext peticion;

            public ContextoPeticion(HttpContext peticion)
            {
                this.peticion = peticion;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                base.Post(s => Send(d, s), state);
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                HttpContext.Current = peticion;
                d(state);
            }
        }
    }
}
