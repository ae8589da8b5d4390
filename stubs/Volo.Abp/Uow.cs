// Stand-in for the ABP framework (Volo.Abp.Uow): an ambient unit of work that owns the DbContexts of
// one call and their transaction. Own code written from this project's callers; not ABP's implementation.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.Timing;
using Volo.Abp.Users;

namespace Volo.Abp.Uow
{
    /// <summary>Marks a method whose work must be saved or rolled back as one; every call that the
    /// host runs already runs in one unit of work, which inner calls share.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Interface)]
    public class UnitOfWorkAttribute : Attribute
    {
    }

    public interface IUnitOfWorkManager
    {
        UnitOfWork Current { get; }

        /// <summary>Starts a unit of work that becomes the current one until it is disposed.</summary>
        UnitOfWork Begin();
    }

    public class UnitOfWorkManager : IUnitOfWorkManager, ISingletonDependency
    {
        private static readonly AsyncLocal<UnitOfWork> CurrentUow = new();
        private readonly IServiceProvider _serviceProvider;

        public UnitOfWorkManager(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public UnitOfWork Current => CurrentUow.Value;

        public UnitOfWork Begin()
        {
            var outer = CurrentUow.Value;
            var uow = new UnitOfWork(_serviceProvider.CreateScope(), () => CurrentUow.Value = outer);
            CurrentUow.Value = uow;
            return uow;
        }
    }

    public class UnitOfWork : IDisposable
    {
        private readonly IServiceScope _scope;
        private readonly Action _onDisposed;
        private readonly Dictionary<Type, (DbContext Context, IDbContextTransaction Transaction)> _dbContexts = new();
        private bool _completed;

        public UnitOfWork(IServiceScope scope, Action onDisposed)
        {
            _scope = scope;
            _onDisposed = onDisposed;
        }

        /// <summary>The DbContext of this unit of work, created with a transaction when first asked for.</summary>
        public async Task<TDbContext> GetDbContextAsync<TDbContext>() where TDbContext : DbContext
        {
            if (!_dbContexts.TryGetValue(typeof(TDbContext), out var entry))
            {
                var context = _scope.ServiceProvider.GetRequiredService<TDbContext>();
                entry = (context, await context.Database.BeginTransactionAsync());
                _dbContexts[typeof(TDbContext)] = entry;
            }
            return (TDbContext)entry.Context;
        }

        /// <summary>Saves every DbContext, stamping new audited entities with the time and the user.</summary>
        public async Task SaveChangesAsync()
        {
            var clock = _scope.ServiceProvider.GetRequiredService<IClock>();
            var currentUser = _scope.ServiceProvider.GetRequiredService<ICurrentUser>();
            foreach (var (context, _) in _dbContexts.Values)
            {
                foreach (var entry in context.ChangeTracker.Entries().Where(x => x.State == EntityState.Added))
                {
                    if (entry.Entity is IHasCreationTime hasCreationTime && hasCreationTime.CreationTime == default)
                    {
                        hasCreationTime.CreationTime = clock.Now;
                    }
                    if (entry.Entity is IMayHaveCreator mayHaveCreator && mayHaveCreator.CreatorId == null)
                    {
                        mayHaveCreator.CreatorId = currentUser.Id;
                    }
                }
                await context.SaveChangesAsync();
            }
        }

        public async Task CompleteAsync()
        {
            await SaveChangesAsync();
            foreach (var (_, transaction) in _dbContexts.Values)
            {
                await transaction.CommitAsync();
            }
            _completed = true;
        }

        public void Dispose()
        {
            foreach (var (context, transaction) in _dbContexts.Values)
            {
                if (!_completed)
                {
                    transaction.Rollback();
                }
                transaction.Dispose();
            }
            _scope.Dispose();
            _onDisposed();
        }
    }
}
