using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.Persistence
{
    /// <summary>
    /// Generic operations over a single DbContext. Add, remove and update only change tracking;
    /// nothing is written until SaveChanges runs.
    /// </summary>
    public class Persistence : IPersistence
    {
        /// <summary>
        /// Returns null when nothing matches.
        /// </summary>
        public T FirstOrDefault<T>(Expression<Func<T, bool>> expression) where T : class
        {
            return this.All<T>().FirstOrDefault<T>(expression);
        }

        /// <summary>
        /// Returns all the objects of type T in the database
        /// </summary>
        public IQueryable<T> All<T>() where T : class
        {
            // The query is deferred, so nothing runs until it is enumerated.
            return Context.Set<T>().AsQueryable<T>();
        }

        /// <summary>
        /// Returns all the object that matches the given predicate
        /// </summary>
        /// <param name="predicate">The predicate to filter objects</param>
        public virtual IQueryable<T> Filter<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            // The query is deferred. The predicate is translated by the provider when the result
            // is enumerated.
            return Context.Set<T>().Where(predicate).AsQueryable();
        }

        /// <summary>
        /// index is zero-based; a null filter returns every row. Example: index 2, size 50 skips
        /// 100 rows and takes 50.
        /// </summary>
        public virtual IQueryable<T> Filter<T>(Expression<Func<T, bool>> filter, out int total, int index = 0, int size = 50) where T : class
        {
            int skipCount = index * size;
            var _resetSet = filter != null ? Context.Set<T>().Where(filter).AsQueryable() : Context.Set<T>().AsQueryable();
            // Counted before Skip and Take, so total counts every matching row, not only this page.
            total = _resetSet.Count();
            // An index of zero takes the first page without a Skip.
            _resetSet = skipCount == 0 ? _resetSet.Take(size) : _resetSet.Skip(skipCount).Take(size);
            return _resetSet.AsQueryable();
        }

        /// <summary>
        /// Creates Object in the database
        /// </summary>
        /// <param name="tObject">Object to be created in the database</param>
        public virtual T Create<T>(T tObject) where T : class
        {
            // The entity is only tracked as Added; generated keys are filled in on SaveChanges.
            var newEntry = Context.Set<T>().Add(tObject);
            return newEntry.Entity;
        }

        /// <summary>
        /// Deletes the object from a database
        /// </summary>
        /// <param name="tObject">Object to be deleted</param>
        public virtual void Delete<T>(T tObject) where T : class
        {
            Context.Set<T>().Remove(tObject);
        }

        /// <summary>
        /// Updates the given existing object
        /// </summary>
        /// <param name="tObject">Object to be updated</param>
        public virtual void Update<T>(T tObject) where T : class
        {
            // The entry is taken before Attach; setting Modified marks every property to be
            // written on save.
            var entry = Context.Entry(tObject);
            Context.Set<T>().Attach(tObject);
            entry.State = EntityState.Modified;
        }

        /// <summary>
        /// Deletes all the data matching the given predicate
        /// </summary>
        /// <param name="predicate">Predicate to match the objects to be deleted</param>
        public virtual void Delete<T>(Expression<Func<T, bool>> predicate)
                    where T : class
        {
            // Loads each matching row and marks it for removal. The delete happens on SaveChanges.
            var objects = Filter<T>(predicate);
            foreach (var obj in objects)
                Context.Set<T>().Remove(obj);
        }

        /// <summary>
        /// Returns true if any object matches the given predicate
        /// </summary>
        public bool Contains<T>(Expression<Func<T, bool>> predicate)
            where T : class
        {
            // Returns false when no row matches.
            return Context.Set<T>().Count(predicate) > 0;
        }
        /// <summary>
        /// Returns the object with the given id
        /// </summary>
        /// <param name="keys">Id of the object</param>
        public virtual T Find<T>(params object[] keys) where T : class
        {
            // A tracked entity with these keys is returned without a database query; returns null
            // when not found.
            return Context.Set<T>().Find(keys);
        }

        /// <summary>
        /// Find the First Matching record
        /// </summary>
        /// <param name="predicate">Match Predicate</param>
        public virtual T Find<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            return Context.Set<T>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Saves the chanes done in the database context
        /// </summary>
        public virtual void SaveChanges()
        {
            Context.SaveChanges();
        }


        public DbContext Context { get; set; }

        /// <summary>
        /// Dispose the database context
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only disposes the context, which also closes the connection it opened.
            if (disposing && Context != null)
            {
                Context.Dispose();
            }
        }
    }
}
