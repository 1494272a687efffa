// Stand-in for the SQL Server database that FenririoDBContext reaches in production: an
// in-memory IDbContext doing what EF does that the code relies on: identity Ids, lookup by Id,
// an Update of a detached copy replacing the stored row, and the relations that
// FenririoDBContext.OnModelCreating maps, kept in step on each save. It starts from seed.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;
using PalGain.Core;
using peltaRia.Data.Domain.Account;
using peltaRia.Data.Domain.Backstage;

namespace SqlServerStandIn
{
    public class InMemoryDbContext : IDbContext
    {
        internal readonly object Lock = new object();
        private readonly Dictionary<Type, IStoredSet> _sets = new Dictionary<Type, IStoredSet>();

        public IDbSet<TEntity> Set<TEntity>() where TEntity : BaseEntity
        {
            return (IDbSet<TEntity>)SetFor(typeof(TEntity));
        }

        private IStoredSet SetFor(Type type)
        {
            lock (Lock)
            {
                IStoredSet set;
                if (!_sets.TryGetValue(type, out set))
                {
                    set = (IStoredSet)Activator.CreateInstance(typeof(InMemoryDbSet<>).MakeGenericType(type), this);
                    _sets[type] = set;
                }
                return set;
            }
        }

        public IEnumerable<TElement> SqlQuery<TElement>(string sql, params object[] parameters)
        {
            throw new NotSupportedException("SQL runs only against SQL Server.");
        }

        /// <summary>
        /// Raw SQL throws here, whereas an EF context sends it to the database.
        /// </summary>
        public int ExecuteSqlCommand(string sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters)
        {
            throw new NotSupportedException("SQL runs only against SQL Server.");
        }

        /// <summary>
        /// Inserts the new children (Id 0) added to a parent's list, then sets each mapped relation from its
        /// key: the registration's lab and round, the lists of both, and the round's answer
        /// (deleted with its round).
        /// </summary>
        public int SaveChanges()
        {
            lock (Lock)
            {
                var labs = SetFor(typeof(UserRequestInfo));
                var rounds = SetFor(typeof(QCDistribution));
                var registrations = SetFor(typeof(QCDistributionRegisterInfo));
                var answers = SetFor(typeof(StandAnswerInfo));
                foreach (QCDistribution round in rounds.Rows)
                {
                    foreach (var registration in (round.QCDistributionRegisters ?? new List<QCDistributionRegisterInfo>()).Where(r => r.Id == 0))
                    {
                        registration.QCDistributionId = round.Id;
                        registrations.AddRow(registration);
                    }
                    if (round.StandAnswer != null && round.StandAnswer.Id == 0)
                    {
                        answers.AddRow(round.StandAnswer);
                    }
                }
                foreach (UserRequestInfo lab in labs.Rows)
                {
                    foreach (var registration in (lab.QCDistributionRegisterInfos ?? new List<QCDistributionRegisterInfo>()).Where(r => r.Id == 0))
                    {
                        registration.LabId = lab.Id;
                        registrations.AddRow(registration);
                    }
                }
                var allRegistrations = registrations.Rows.Cast<QCDistributionRegisterInfo>().ToList();
                foreach (var registration in allRegistrations)
                {
                    registration.LabInfo = (UserRequestInfo)labs.Find(registration.LabId);
                    registration.QCDistributionInfo = (QCDistribution)rounds.Find(registration.QCDistributionId);
                }
                foreach (QCDistribution round in rounds.Rows)
                {
                    round.QCDistributionRegisters = Refill(round.QCDistributionRegisters, allRegistrations.Where(r => r.QCDistributionId == round.Id));
                    if (round.StandAnswer != null)
                    {
                        round.StandAnswer.QCDistInfo = round;
                    }
                }
                foreach (UserRequestInfo lab in labs.Rows)
                {
                    lab.QCDistributionRegisterInfos = Refill(lab.QCDistributionRegisterInfos, allRegistrations.Where(r => r.LabId == lab.Id));
                }
                foreach (StandAnswerInfo answer in answers.Rows.ToList())
                {
                    if (answer.QCDistInfo == null || !rounds.Holds(answer.QCDistInfo))
                    {
                        answers.RemoveRow(answer);
                    }
                }
                // Always 0, whereas EF's SaveChanges returns the number of entries it wrote.
                return 0;
            }
        }

        private static List<T> Refill<T>(List<T> list, IEnumerable<T> items)
        {
            list = list ?? new List<T>();
            var wanted = items.ToList();
            if (!list.SequenceEqual(wanted))
            {
                list.Clear();
                list.AddRange(wanted);
            }
            return list;
        }

        /// <summary>
        /// Adds the rows of a seed file: an object whose names are entity class names, each
        /// with an array of rows.
        /// </summary>
        public void LoadSeed(string seedFile)
        {
            var entityTypes = typeof(BaseEntity).Assembly.GetTypes().Concat(typeof(UserRequestInfo).Assembly.GetTypes())
                .Where(t => typeof(BaseEntity).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            foreach (var table in JObject.Parse(File.ReadAllText(seedFile)).Properties())
            {
                var type = entityTypes.Single(t => t.Name == table.Name);
                foreach (var row in (JArray)table.Value)
                {
                    SetFor(type).AddRow(row.ToObject(type));
                }
            }
            SaveChanges();
        }
    }

    internal interface IStoredSet
    {
        IEnumerable<BaseEntity> Rows { get; }

        bool Holds(object entity);

        void AddRow(object entity);

        void RemoveRow(object entity);

        BaseEntity Find(int id);
    }

    internal class InMemoryDbSet<T> : IDbSet<T>, IStoredSet where T : BaseEntity
    {
        private readonly InMemoryDbContext _context;
        private readonly List<T> _rows = new List<T>();
        private int _lastId;

        public InMemoryDbSet(InMemoryDbContext context)
        {
            _context = context;
        }

        private T[] Snapshot()
        {
            lock (_context.Lock)
            {
                return _rows.ToArray();
            }
        }

        public IEnumerable<BaseEntity> Rows
        {
            get { return Snapshot(); }
        }

        public bool Holds(object entity)
        {
            lock (_context.Lock)
            {
                return _rows.Contains((T)entity);
            }
        }

        public void AddRow(object entity)
        {
            Add((T)entity);
        }

        public void RemoveRow(object entity)
        {
            Remove((T)entity);
        }

        public BaseEntity Find(int id)
        {
            lock (_context.Lock)
            {
                return _rows.FirstOrDefault(p => p.Id == id);
            }
        }

        /// <summary>
        /// Only the first key value is read, converted to int.
        /// </summary>
        public T Find(params object[] keyValues)
        {
            return (T)Find(Convert.ToInt32(keyValues[0]));
        }

        /// <summary>
        /// The Id is given here at once, whereas EF gives an identity key only when SaveChanges
        /// writes the row.
        /// </summary>
        public T Add(T entity)
        {
            lock (_context.Lock)
            {
                if (!_rows.Contains(entity))
                {
                    if (entity.Id <= 0)
                    {
                        entity.Id = ++_lastId;
                    }
                    _lastId = Math.Max(_lastId, entity.Id);
                    _rows.Add(entity);
                }
                return entity;
            }
        }

        /// <summary>
        /// Every row with the same Id goes at once, even a different instance; EF's Remove marks a
        /// tracked entity deleted until SaveChanges and throws for one it does not track.
        /// </summary>
        public T Remove(T entity)
        {
            lock (_context.Lock)
            {
                _rows.RemoveAll(p => p.Id == entity.Id);
                return entity;
            }
        }

        /// <summary>
        /// A detached copy's values replace those of the stored row with its Id; its relations
        /// are set again from the keys on save.
        /// </summary>
        public T Attach(T entity)
        {
            lock (_context.Lock)
            {
                var stored = _rows.FirstOrDefault(p => p.Id == entity.Id);
                if (stored == null)
                {
                    return Add(entity);
                }
                if (!ReferenceEquals(stored, entity))
                {
                    // EF throws when another instance with the same key is already tracked; here
                    // the stored instance stays and takes only the copy's primitive, enum, string,
                    // decimal and DateTime values.
                    foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite && IsColumn(p.PropertyType)))
                    {
                        property.SetValue(stored, property.GetValue(entity, null), null);
                    }
                }
                return stored;
            }
        }

        private static bool IsColumn(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
        }

        public T Create()
        {
            return Activator.CreateInstance<T>();
        }

        public TDerivedEntity Create<TDerivedEntity>() where TDerivedEntity : class, T
        {
            return Activator.CreateInstance<TDerivedEntity>();
        }

        public ObservableCollection<T> Local
        {
            // A new copy on each read, not EF's live collection that follows later adds and
            // removes.
            get { return new ObservableCollection<T>(Snapshot()); }
        }

        public Type ElementType
        {
            get { return typeof(T); }
        }

        public Expression Expression
        {
            // Each query runs with LINQ to Objects over a copy of the rows taken when it is built,
            // not as SQL on a server.
            get { return Snapshot().AsQueryable().Expression; }
        }

        public IQueryProvider Provider
        {
            get { return Snapshot().AsQueryable().Provider; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)Snapshot()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
