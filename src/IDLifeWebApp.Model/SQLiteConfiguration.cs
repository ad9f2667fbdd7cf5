/*
 * Registers SQLite's ADO.NET factory and its EF6 provider services under the System.Data.SQLite
 * name, and tells Entity Framework how to map an open connection back to its factory.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace IDLifeWebApp.Model
{
    /// <summary>
    /// Registers the SQLite provider in code; Entity Framework finds this class beside the context.
    /// </summary>
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactoryResolver(new SQLiteFactoryResolver());
        }

        private class SQLiteFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                // A SQLiteConnection resolves straight to the SQLite factory; any other connection
                // falls back to the framework's registered factories.
                return connection is SQLiteConnection ? SQLiteFactory.Instance : DbProviderFactories.GetFactory(connection);
            }
        }
    }
}
