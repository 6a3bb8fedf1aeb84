// Stand-in for the Entity Framework 4.1-5 members that MatchDayLive calls: DbContext, DbSet<T> and
// Entry(..).State. EF 5 is not served here, and EF 6 has no provider for a database that runs here
// (../shared/STACK.md), so this hands the storage on to PostgreSQL through Npgsql. A set's table is named
// after its property on the context, a column after each property of the entity, the key is the [Key] one.
// Add, Remove and Modified wait for SaveChanges, as in EF. System.Data.EntityState is Mono's own.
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
        readonly Dictionary<Type, string> tables = new Dictionary<Type, string>();
        readonly List<NpgsqlCommand> pending = new List<NpgsqlCommand>();

        public DbContext(string nameOrConnectionString)
        {
            connectionString = ConfigurationManager.ConnectionStrings[nameOrConnectionString.Replace("name=", "")].ConnectionString;
            foreach (var p in GetType().GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
            {
                tables[p.PropertyType.GetGenericArguments()[0]] = p.Name;
                p.SetValue(this, Activator.CreateInstance(p.PropertyType, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { this, p.Name }, null));
            }
        }

        public DbEntityEntry Entry(object entity)
        {
            return new DbEntityEntry(this, entity);
        }

        public int SaveChanges()
        {
            using (var connection = Open())
            {
                foreach (var command in pending)
                {
                    command.Connection = connection;
                    command.ExecuteNonQuery();
                }
            }
            int count = pending.Count;
            pending.Clear();
            return count;
        }

        internal NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        internal static PropertyInfo Key(Type type)
        {
            return type.GetProperties().First(p => p.IsDefined(typeof(KeyAttribute), false));
        }

        // Queues one parameterised statement; @p0.. are the values of the given properties, in order.
        internal void Queue(string sql, object entity, IEnumerable<PropertyInfo> properties)
        {
            var command = new NpgsqlCommand(sql);
            foreach (var p in properties)
                command.Parameters.AddWithValue("p" + command.Parameters.Count, p.GetValue(entity) ?? DBNull.Value);
            pending.Add(command);
        }

        internal void QueueUpdate(object entity)
        {
            var type = entity.GetType();
            var key = Key(type);
            var columns = type.GetProperties().Where(p => p != key).ToList();
            Queue("UPDATE " + tables[type] + " SET " + string.Join(", ", columns.Select((p, i) => p.Name + " = @p" + i))
                + " WHERE " + key.Name + " = @p" + columns.Count, entity, columns.Concat(new[] { key }));
        }
    }

    public class DbSet<T> : IEnumerable<T> where T : new()
    {
        readonly DbContext context;
        readonly string table;
        readonly PropertyInfo[] properties = typeof(T).GetProperties();

        internal DbSet(DbContext context, string table)
        {
            this.context = context;
            this.table = table;
        }

        public T Add(T entity)
        {
            context.Queue("INSERT INTO " + table + " (" + string.Join(", ", properties.Select(p => p.Name)) + ") VALUES ("
                + string.Join(", ", properties.Select((p, i) => "@p" + i)) + ")", entity, properties);
            return entity;
        }

        public T Remove(T entity)
        {
            var key = DbContext.Key(typeof(T));
            context.Queue("DELETE FROM " + table + " WHERE " + key.Name + " = @p0", entity, new[] { key });
            return entity;
        }

        public T Find(params object[] keyValues)
        {
            return Read(" WHERE " + DbContext.Key(typeof(T)).Name + " = @p0", keyValues[0]).FirstOrDefault();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return Read("", null).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        List<T> Read(string where, object key)
        {
            var rows = new List<T>();
            using (var connection = context.Open())
            using (var command = new NpgsqlCommand("SELECT * FROM " + table + where, connection))
            {
                command.Parameters.AddWithValue("p0", key ?? DBNull.Value);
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

    public class DbEntityEntry
    {
        readonly DbContext context;
        readonly object entity;
        EntityState state = EntityState.Unchanged;

        internal DbEntityEntry(DbContext context, object entity)
        {
            this.context = context;
            this.entity = entity;
        }

        public EntityState State
        {
            get { return state; }
            set
            {
                state = value;
                if (value == EntityState.Modified)
                    context.QueueUpdate(entity);
            }
        }
    }
}
