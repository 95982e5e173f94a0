/*
 * An Entity Framework 6 context over SQLite for users, roles and bookings, together with the
 * code-based configuration that plugs the SQLite provider into Entity Framework.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace FiwareProyecto
{
    /// <summary>
    /// Cuentas y reservas, en la base de datos SQLite que se crea con App_Data/Fiware.sql.
    /// </summary>
    public class FiwareEntities : DbContext
    {
        static FiwareEntities()
        {
            // With a null initializer Entity Framework never creates or changes the schema, so the
            // tables must already exist.
            Database.SetInitializer<FiwareEntities>(null);
        }

        public FiwareEntities() : base("name=FiwareEntities")
        {
        }

        public virtual DbSet<Usuario> Usuario { get; set; }
        public virtual DbSet<Roles> Roles { get; set; }
        public virtual DbSet<Reserva> Reserva { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Table names stay singular, as the class names: Usuario, Roles, Reserva.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // Many-to-many from users to roles through the join table UsuarioRoles (idUsuario,
            // idRol); Roles has no navigation back.
            modelBuilder.Entity<Usuario>().HasMany(u => u.Roles).WithMany()
                .Map(m => m.ToTable("UsuarioRoles").MapLeftKey("idUsuario").MapRightKey("idRol"));
            // Bookings link to users through ReservaUsuario (idReserva, idUsuario), with no
            // navigation back from Usuario.
            modelBuilder.Entity<Reserva>().HasMany(r => r.Usuario).WithMany()
                .Map(m => m.ToTable("ReservaUsuario").MapLeftKey("idReserva").MapRightKey("idUsuario"));
        }
    }

    /// <summary>
    /// Entity Framework la encuentra sola: registra el proveedor de SQLite, cuya conexión no da su fábrica.
    /// </summary>
    public class ConfiguracionSQLite : DbConfiguration, IDbProviderFactoryResolver
    {
        public ConfiguracionSQLite()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            // Registering this class as resolver makes Entity Framework call
            // ResolveProviderFactory when it needs the factory for a connection.
            SetProviderFactoryResolver(this);
        }

        public DbProviderFactory ResolveProviderFactory(DbConnection connection)
        {
            // SQLite connections get SQLiteFactory; any other connection falls back to the
            // standard DbProviderFactories lookup.
            return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
        }
    }
}
