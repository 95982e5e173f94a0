<%@ Application Inherits="FiwareProyecto.MvcApplication" Language="C#" %>
