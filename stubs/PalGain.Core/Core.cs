// Stand-in for PalGain.Core, the maker's framework, which no registry serves: the entity base,
// the data-access contracts with one repository over IDbContext, the engine (a small container
// that the site's start fills) and Consts. Only the members that the project calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace PalGain.Core
{
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public interface IDbContext
    {
        IDbSet<TEntity> Set<TEntity>() where TEntity : BaseEntity;

        IEnumerable<TElement> SqlQuery<TElement>(string sql, params object[] parameters);

        int ExecuteSqlCommand(string sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters);

        int SaveChanges();
    }

    public interface IRespository<T> where T : BaseEntity
    {
        IQueryable<T> Table { get; }

        T GetById(object id);

        void Insert(T entity);

        void Update(T entity);

        void Delete(T entity);
    }

    /// <summary>
    /// The repository over IDbContext: each call saves at once.
    /// </summary>
    public class EfRepository<T> : IRespository<T> where T : BaseEntity
    {
        private readonly IDbContext _context;

        public EfRepository(IDbContext context)
        {
            _context = context;
        }

        private IDbSet<T> Entities
        {
            get { return _context.Set<T>(); }
        }

        public IQueryable<T> Table
        {
            get { return Entities; }
        }

        public T GetById(object id)
        {
            return Entities.Find(id);
        }

        public void Insert(T entity)
        {
            Entities.Add(entity);
            _context.SaveChanges();
        }

        public void Update(T entity)
        {
            var dbContext = _context as DbContext;
            if (dbContext == null)
            {
                // The stand-in's Attach replaces the stored row by a detached copy.
                Entities.Attach(entity);
            }
            else if (dbContext.Entry(entity).State == EntityState.Detached)
            {
                Entities.Attach(entity);
                dbContext.Entry(entity).State = EntityState.Modified;
            }
            _context.SaveChanges();
        }

        public void Delete(T entity)
        {
            Entities.Remove(entity);
            _context.SaveChanges();
        }
    }

    /// <summary>
    /// The container: services are registered by the site's start; Resolve builds other concrete
    /// types through their widest public constructor, resolving each argument.
    /// </summary>
    public class PalGainEngine
    {
        private static readonly PalGainEngine _instance = new PalGainEngine();
        private readonly ConcurrentDictionary<Type, Func<Type, object>> _factories = new ConcurrentDictionary<Type, Func<Type, object>>();

        public static PalGainEngine Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Registers a factory for a type, or for an open generic type such as IRespository&lt;&gt;
        /// (the factory then gets the closed type asked for).
        /// </summary>
        public void Register(Type serviceType, Func<Type, object> factory)
        {
            _factories[serviceType] = factory;
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            Func<Type, object> factory;
            if (_factories.TryGetValue(type, out factory)
                || (type.IsGenericType && _factories.TryGetValue(type.GetGenericTypeDefinition(), out factory)))
            {
                return factory(type);
            }
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InvalidOperationException("Nothing is registered for " + type.FullName);
            }
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }

    /// <summary>
    /// The receiver of the settings' extension methods.
    /// </summary>
    public class Consts
    {
        private static readonly Consts _instance = new Consts();

        public static Consts Instance
        {
            get { return _instance; }
        }
    }
}
