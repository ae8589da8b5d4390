// Stand-in for the ABP framework (Volo.Abp.EntityFrameworkCore): the EF Core repository base and the
// async query executer. Own code written from this project's callers; not ABP's implementation.
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;
using Volo.Abp.Uow;

namespace Volo.Abp.EntityFrameworkCore
{
    public class AbpEntityFrameworkCoreModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddTransient(typeof(IDbContextProvider<>), typeof(UnitOfWorkDbContextProvider<>));
        }
    }

    public interface IDbContextProvider<TDbContext> where TDbContext : DbContext
    {
        Task<TDbContext> GetDbContextAsync();

        Task SaveChangesAsync();
    }

    /// <summary>Hands out the DbContext of the current unit of work.</summary>
    public class UnitOfWorkDbContextProvider<TDbContext> : IDbContextProvider<TDbContext> where TDbContext : DbContext
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public UnitOfWorkDbContextProvider(IUnitOfWorkManager unitOfWorkManager)
        {
            _unitOfWorkManager = unitOfWorkManager;
        }

        private UnitOfWork CurrentUnitOfWork => _unitOfWorkManager.Current
            ?? throw new AbpException("A DbContext can only be used inside a unit of work.");

        public Task<TDbContext> GetDbContextAsync() => CurrentUnitOfWork.GetDbContextAsync<TDbContext>();

        public Task SaveChangesAsync() => CurrentUnitOfWork.SaveChangesAsync();
    }
}

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    using Volo.Abp.EntityFrameworkCore;

    public class EfCoreRepository<TDbContext, TEntity> : IRepository<TEntity>, ITransientDependency
        where TDbContext : DbContext
        where TEntity : class, IEntity
    {
        private readonly IDbContextProvider<TDbContext> _dbContextProvider;

        public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        protected Task<TDbContext> GetDbContextAsync() => _dbContextProvider.GetDbContextAsync();

        protected async Task<DbSet<TEntity>> GetDbSetAsync() => (await GetDbContextAsync()).Set<TEntity>();

        /// <summary>Overridden by a repository to include the child collections and navigations of its aggregate.</summary>
        public virtual async Task<IQueryable<TEntity>> WithDetailsAsync() => await GetQueryableAsync();

        public virtual async Task<IQueryable<TEntity>> GetQueryableAsync() => (await GetDbSetAsync()).AsQueryable();

        public async Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate)
        {
            return await (await WithDetailsAsync()).FirstOrDefaultAsync(predicate);
        }

        public async Task<long> GetCountAsync() => await (await GetQueryableAsync()).LongCountAsync();

        public async Task<List<TEntity>> GetPagedListAsync(int skipCount, int maxResultCount, string sorting)
        {
            var query = await GetQueryableAsync();
            if (!string.IsNullOrWhiteSpace(sorting))
            {
                query = query.OrderBy(sorting);
            }
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        /// <summary>
        /// Unlike ABP's repository, which gives an entity with an empty Guid id a new id before
        /// adding it, this stub adds the entity with whatever id it already has.
        /// </summary>
        public async Task<TEntity> InsertAsync(TEntity entity, bool autoSave = false)
        {
            await (await GetDbSetAsync()).AddAsync(entity);
            await SaveIfAsync(autoSave);
            return entity;
        }

        public async Task<TEntity> UpdateAsync(TEntity entity, bool autoSave = false)
        {
            var dbContext = await GetDbContextAsync();
            if (dbContext.Entry(entity).State == EntityState.Detached)
            {
                dbContext.Update(entity);
            }
            await SaveIfAsync(autoSave);
            return entity;
        }

        public async Task EnsureCollectionLoadedAsync<TProperty>(TEntity entity, Expression<Func<TEntity, IEnumerable<TProperty>>> propertyExpression)
            where TProperty : class
        {
            var collection = (await GetDbContextAsync()).Entry(entity).Collection(propertyExpression);
            if (!collection.IsLoaded)
            {
                await collection.LoadAsync();
            }
        }

        public async Task EnsurePropertyLoadedAsync<TProperty>(TEntity entity, Expression<Func<TEntity, TProperty>> propertyExpression)
            where TProperty : class
        {
            var reference = (await GetDbContextAsync()).Entry(entity).Reference(propertyExpression);
            if (!reference.IsLoaded)
            {
                await reference.LoadAsync();
            }
        }

        protected async Task DeleteEntityAsync(TEntity entity, bool autoSave)
        {
            (await GetDbSetAsync()).Remove(entity);
            await SaveIfAsync(autoSave);
        }

        /// <summary>
        /// Here autoSave saves every DbContext of the current unit of work, whereas ABP's
        /// repository saves only its own DbContext.
        /// </summary>
        private async Task SaveIfAsync(bool autoSave)
        {
            if (autoSave)
            {
                await _dbContextProvider.SaveChangesAsync();
            }
        }
    }

    public class EfCoreRepository<TDbContext, TEntity, TKey> : EfCoreRepository<TDbContext, TEntity>, IRepository<TEntity, TKey>
        where TDbContext : DbContext
        where TEntity : class, IEntity<TKey>
    {
        public EfCoreRepository(IDbContextProvider<TDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public async Task<TEntity> FindAsync(TKey id, bool includeDetails = true)
        {
            var query = includeDetails ? await WithDetailsAsync() : await GetQueryableAsync();
            var entity = Expression.Parameter(typeof(TEntity));
            var sameId = Expression.Equal(Expression.Property(entity, nameof(IEntity<TKey>.Id)), Expression.Constant(id, typeof(TKey)));
            return await query.FirstOrDefaultAsync(Expression.Lambda<Func<TEntity, bool>>(sameId, entity));
        }

        public async Task<TEntity> GetAsync(TKey id, bool includeDetails = true)
        {
            return await FindAsync(id, includeDetails) ?? throw new EntityNotFoundException(typeof(TEntity), id);
        }

        public async Task DeleteAsync(TKey id, bool autoSave = false)
        {
            var entity = await FindAsync(id, includeDetails: false);
            if (entity != null)
            {
                await DeleteEntityAsync(entity, autoSave);
            }
        }
    }
}

namespace Volo.Abp.Linq
{
    public interface IAsyncQueryableExecuter
    {
        Task<int> CountAsync<T>(IQueryable<T> queryable);

        Task<List<T>> ToListAsync<T>(IQueryable<T> queryable);
    }

    public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
    {
        public Task<int> CountAsync<T>(IQueryable<T> queryable) => queryable.CountAsync();

        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable) => queryable.ToListAsync();
    }
}
