/*
 * Stores ScriptableObject assets in typed databases and looks them up by UintID. Each
 * DatabaseSO<T> exposes its typed Elements array, and exposes the same contents untyped through
 * AllElements. That untyped view lets DatabasesContainer search every database without knowing T.
 * DatabasesContainer keeps the databases in the order it was given, so each lookup returns the
 * first match in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElleLia.Core.Architecture.Data
{
    /// <summary>
    /// An asset held by a database under its ID.
    /// </summary>
    public abstract class DatabaseElementSO : ScriptableObject
    {
        [SerializeField] private UintID _elementID;

        public UintID ElementID => _elementID;
        /// <summary>
        /// Defaults to the asset's name; subclasses may override it.
        /// </summary>
        public virtual string ElementName => name;
    }

    public abstract class DatabaseSO : ScriptableObject
    {
        public abstract IEnumerable<DatabaseElementSO> AllElements { get; }
    }

    public abstract class DatabaseSO<T> : DatabaseSO where T : DatabaseElementSO
    {
        public abstract T[] Elements { get; set; }

        /// <summary>
        /// A null Elements array becomes an empty sequence, so cross-database searches never
        /// enumerate null.
        /// </summary>
        public override IEnumerable<DatabaseElementSO> AllElements => Elements ?? Array.Empty<T>();

        /// <summary>
        /// Scans the array in order and returns the first element whose ID matches, skipping null
        /// slots. With no match it returns null, or throws KeyNotFoundException when throwOnNull is
        /// set.
        /// </summary>
        public T GetElementByID(UintID p_id, bool throwOnNull = false)
        {
            for (int i = 0; i < Elements.Length; i++)
            {
                if (Elements[i] != null && Elements[i].ElementID == p_id)
                {
                    return Elements[i];
                }
            }

            if (throwOnNull)
            {
                throw new KeyNotFoundException($"No {typeof(T).Name} of ID {p_id} in {name}");
            }
            return null;
        }
    }

    /// <summary>
    /// The project's databases.
    /// </summary>
    public class DatabasesContainer
    {
        private readonly List<DatabaseSO> _databases;

        public DatabasesContainer(IEnumerable<DatabaseSO> p_databases)
        {
            // Copies the sequence, so later changes to the source collection do not change which
            // databases are searched.
            _databases = new List<DatabaseSO>(p_databases);
        }

        public T GetElement<T>(bool throwOnNull = false) where T : DatabaseSO
        {
            // Find returns the first database that is a T or derives from it, or null when there
            // is none, so the cast never meets a wrong type.
            T database = (T)_databases.Find(x => x is T);
            if (database == null && throwOnNull)
            {
                throw new KeyNotFoundException($"No database of type {typeof(T).Name}");
            }
            return database;
        }

        public T[] GetDatabasesOfType<T>(bool throwOnNull = false) where T : DatabaseSO
        {
            List<T> databases = new List<T>();
            foreach (DatabaseSO database in _databases)
            {
                if (database is T typed)
                {
                    databases.Add(typed);
                }
            }

            // When nothing matches, an empty array is returned rather than null, unless
            // throwOnNull asks for the exception.
            if (databases.Count == 0 && throwOnNull)
            {
                throw new KeyNotFoundException($"No database of type {typeof(T).Name}");
            }
            return databases.ToArray();
        }

        /// <summary>
        /// The first element of type T with this ID in any database.
        /// </summary>
        public T GetDatabaseElement<T>(UintID p_id) where T : DatabaseElementSO
        {
            foreach (DatabaseSO database in _databases)
            {
                foreach (DatabaseElementSO element in database.AllElements)
                {
                    // Null slots fail the type test and are skipped. IDs may repeat across
                    // databases; if ID 3 is in both the first and second database, the first
                    // database's element is returned.
                    if (element is T typed && typed.ElementID == p_id)
                    {
                        return typed;
                    }
                }
            }
            return null;
        }
    }
}
