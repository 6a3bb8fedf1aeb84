// Stand-in for the Entity Framework members that the site calls (none that works here is served), over PostgreSQL:
// tables are named after the sets, columns after the properties; the key is [Key].
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Linq;
using System.Reflection;
using Npgsql;

namespace System.Data.Entity
{
    public class DbContext
    {
        readonly string connectionString;
        readonly List<NpgsqlCommand> pending = new List<NpgsqlCommand>();

        public DbContext(string nameOrConnectionString)
        {
            // Only a configuration name is accepted here, with any "name=" prefix removed, whereas
            // Entity Framework also takes a raw connection string.
            connectionString = ConfigurationManager.ConnectionStrings[nameOrConnectionString.Replace("name=", "")].ConnectionString;
            foreach (var p in GetType().GetProperties().Where(p => p.PropertyType.Name == "DbSet`1"))
                p.SetValue(this, Activator.CreateInstance(p.PropertyType, this, p.Name));
        }

        public DbEntityEntry Entry(object entity)
        {
            var type = entity.GetType();
            var properties = type.GetProperties();
            var key = Key(type);
            var table = GetType().GetProperties().First(p => p.PropertyType.GetGenericArguments().Contains(type)).Name;
            return new DbEntityEntry { Modify = () => Queue("UPDATE " + table + " SET " + string.Join(", ", properties.Select((p, i) => p.Name + " = @p" + i))
                + " WHERE " + key.Name + " = @p" + properties.Length, entity, properties.Concat(new[] { key })) };
        }

        /// <summary>
        /// Queued commands run one by one on a new connection, with no transaction and no count
        /// returned, unlike Entity Framework's SaveChanges, which is transactional and returns an
        /// int.
        /// </summary>
        public void SaveChanges()
        {
            using (var connection = Open())
                pending.ForEach(command => { command.Connection = connection; command.ExecuteNonQuery(); });
            pending.Clear();
        }

        internal NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        internal static PropertyInfo Key(Type type) => type.GetProperties().First(p => p.IsDefined(typeof(KeyAttribute)));

        // @p0, @p1, ... are the values of the given properties of the entity.
        internal void Queue(string sql, object entity, IEnumerable<PropertyInfo> properties)
        {
            var command = new NpgsqlCommand(sql);
            foreach (var p in properties)
                command.Parameters.AddWithValue("p" + command.Parameters.Count, p.GetValue(entity) ?? DBNull.Value);
            pending.Add(command);
        }
    }

    public class DbEntityEntry
    {
        internal Action Modify;

        public EntityState State { set { if (value == EntityState.Modified) Modify(); } }
    }

    public class DbSet<T> : IEnumerable<T> where T : new()
    {
        readonly DbContext context;
        readonly string table;
        readonly PropertyInfo[] properties = typeof(T).GetProperties();
        readonly PropertyInfo key = DbContext.Key(typeof(T));

        public DbSet(DbContext context, string table)
        {
            this.context = context;
            this.table = table;
        }

        public void Add(T entity)
        {
            context.Queue("INSERT INTO " + table + " (" + string.Join(", ", properties.Select(p => p.Name)) + ") VALUES ("
                + string.Join(", ", properties.Select((p, i) => "@p" + i)) + ")", entity, properties);
        }

        public void Remove(T entity)
        {
            context.Queue("DELETE FROM " + table + " WHERE " + key.Name + " = @p0", entity, new[] { key });
        }

        /// <summary>
        /// Every read queries the database and returns an untracked copy, so edits reach the
        /// database only through Entry(...).State = Modified, unlike Entity Framework, which tracks
        /// found entities and detects their changes.
        /// </summary>
        public T Find(object keyValue) => Read(" WHERE " + key.Name + " = @p0", keyValue).FirstOrDefault();

        public IEnumerator<T> GetEnumerator() => Read("", null).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        List<T> Read(string where, object keyValue)
        {
            var rows = new List<T>();
            using (var connection = context.Open())
            using (var command = new NpgsqlCommand("SELECT * FROM " + table + where, connection))
            {
                command.Parameters.AddWithValue("p0", keyValue ?? DBNull.Value);
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var row = new T();
                        foreach (var p in properties)
                            p.SetValue(row, reader[p.Name] is DBNull ? null : reader[p.Name]);
                        rows.Add(row);
                    }
            }
            return rows;
        }
    }
}
