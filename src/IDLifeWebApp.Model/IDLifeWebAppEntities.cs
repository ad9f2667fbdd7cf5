using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace IDLifeWebApp.Model
{
    /// <summary>
    /// The catalogue's database, named by the IDLifeWebAppEntities connection string. Other programs
    /// fill it; its tables are made by schema.sql, never by Entity Framework.
    /// </summary>
    public class IDLifeWebAppEntities : DbContext
    {
        static IDLifeWebAppEntities()
        {
            Database.SetInitializer<IDLifeWebAppEntities>(null);
        }

        public IDLifeWebAppEntities() : base("name=IDLifeWebAppEntities") { }

        public ObjectSet<Key> KeyStore
        {
            get { return ((IObjectContextAdapter)this).ObjectContext.CreateObjectSet<Key>(); }
        }

        public ObjectSet<UserProfile> UserProfiles
        {
            get { return ((IObjectContextAdapter)this).ObjectContext.CreateObjectSet<UserProfile>(); }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Table names are the class names; the rest of the model is reached from Key.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Entity<Key>();
        }
    }
}
