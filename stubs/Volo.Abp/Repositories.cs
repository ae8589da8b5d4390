// Stand-in for the ABP framework (Volo.Abp.Ddd.Domain): the repository contracts this project calls.
// Own code written from this project's callers; not ABP's implementation.
using System.Linq.Expressions;
using Volo.Abp.Domain.Entities;

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity>
        where TEntity : class, IEntity
    {
        Task<IQueryable<TEntity>> GetQueryableAsync();

        Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate);

        Task<long> GetCountAsync();

        Task<List<TEntity>> GetPagedListAsync(int skipCount, int maxResultCount, string sorting);

        Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false);

        Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false);

        Task EnsureCollectionLoadedAsync<TProperty>(TEntity entity, Expression<Func<TEntity, IEnumerable<TProperty>>> propertyExpression)
            where TProperty : class;

        Task EnsurePropertyLoadedAsync<TProperty>(TEntity entity, Expression<Func<TEntity, TProperty>> propertyExpression)
            where TProperty : class;
    }

    public interface IRepository<TEntity, TKey> : IRepository<TEntity>
        where TEntity : class, IEntity<TKey>
    {
        /// <summary>Null when there is no entity with that id.</summary>
        Task<TEntity> FindAsync(TKey id, bool includeDetails = true);

        /// <summary>Throws <see cref="EntityNotFoundException"/> when there is no entity with that id.</summary>
        Task<TEntity> GetAsync(TKey id, bool includeDetails = true);

        /// <summary>Does nothing when there is no entity with that id.</summary>
        Task DeleteAsync(TKey id, bool autoSave = false);
    }
}
