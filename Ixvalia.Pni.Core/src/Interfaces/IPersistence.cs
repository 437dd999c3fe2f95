using System;
using System.Linq;
using System.Linq.Expressions;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This interface provides the generalized abstraction on the underlying persistence
    ///     mechanism used eg. DataBase, File etc,
    /// </summary>
    public interface IPersistence : IDisposable
    {
        /// <summary>
        ///     Returns all the records from the database for the type T.
        /// </summary>
        IQueryable<T> All<T>() where T : class;

        /// <summary>
        ///     This method returns all the records matchign the LINQ expression
        /// </summary>
        IQueryable<T> Filter<T>(Expression<Func<T, bool>> predicate) where T : class;

        /// <summary>
        ///     This method returns all the records matchign the LINQ expression
        /// </summary>
        IQueryable<T> Filter<T>(Expression<Func<T, bool>> filter, out int total, int index = 0, int size = 50)
            where T : class;

        /// <summary>
        ///     This method finds a record in the Type T based on LinqExpression passed.
        /// </summary>
        bool Contains<T>(Expression<Func<T, bool>> predicate) where T : class;

        /// <summary>
        ///     Find a record by its Key
        /// </summary>
        T Find<T>(params object[] keys) where T : class;

        /// <summary>
        ///     This method find a record in the Type T based on LinqExpression passed
        /// </summary>
        T Find<T>(Expression<Func<T, bool>> predicate) where T : class;

        /// <summary>
        ///     Creates or inserts a record of Type T
        /// </summary>
        T Create<T>(T t) where T : class;

        /// <summary>
        ///     Deletes a record of Type T from the persistence layere
        /// </summary>
        void Delete<T>(T t) where T : class;

        /// <summary>
        ///     This method deletes a record of Type T from the persistence layere based on the LINQ expression
        /// </summary>
        void Delete<T>(Expression<Func<T, bool>> predicate) where T : class;

        /// <summary>
        ///     Updates a record fo Type T with the new or modified data
        /// </summary>
        void Update<T>(T t) where T : class;

        /// <summary>
        ///     Returns a record of type T from the persistence layer
        /// </summary>
        T FirstOrDefault<T>(Expression<Func<T, bool>> expression) where T : class;

        /// <summary>
        ///     Save the Changes from the previous operations
        /// </summary>
        void SaveChanges();
    }
}
