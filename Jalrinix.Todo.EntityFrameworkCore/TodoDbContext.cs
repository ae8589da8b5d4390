/*
 * Maps the to-do, processing, plan, project and template entities into one EF Core model. The
 * DbSets expose the roots that the repositories query. OnModelCreating adds the child tables those
 * roots own: composite keys that stop duplicates, and foreign keys that decide what a delete does.
 * All but one relationship cascade, so deleting a root deletes its children too.
 */
using Microsoft.EntityFrameworkCore;

namespace Jalrinix.Todo.EntityFrameworkCore;

public class TodoDbContext : DbContext
{
    public DbSet<Items.TodoItem> TodoItems { get; set; }

    public DbSet<Items.TodoItemSource> TodoItemSources { get; set; }

    public DbSet<Items.TodoItemTag> TodoItemTags { get; set; }

    public DbSet<Processing.TodoProcess> TodoProcesses { get; set; }

    public DbSet<Plans.MaintenancePlan> MaintenancePlans { get; set; }

    public DbSet<Projects.MaintenanceProject> MaintenanceProjects { get; set; }

    public DbSet<Projects.MaintenanceProjectDetail> MaintenanceProjectDetails { get; set; }

    public DbSet<Projects.MaintenanceProjectDetailResult> MaintenanceProjectDetailResults { get; set; }

    public DbSet<Projects.MaintenanceProjectGroup> MaintenanceProjectGroups { get; set; }

    public DbSet<ProjectTemplates.ProjectTemplate> ProjectTemplates { get; set; }

    public DbSet<ProjectTemplates.ProjectTemplateCategory> ProjectTemplateCategories { get; set; }

    public DbSet<ProjectTemplates.ProjectTemplateDetail> ProjectTemplateDetails { get; set; }

    public DbSet<ProjectTemplates.ProjectTemplateDetailGroup> ProjectTemplateDetailGroups { get; set; }

    public TodoDbContext(DbContextOptions<TodoDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);

        builder.Entity<Items.TodoItem>(b =>
        {
            // Restrict: a source that any item still references cannot be deleted. The delete
            // fails rather than touching the items.
            b.HasOne(x => x.Source).WithMany().HasForeignKey(x => x.SourceId).OnDelete(DeleteBehavior.Restrict);
            b.HasMany(x => x.Attachments).WithOne().HasForeignKey(x => x.TodoItemId).OnDelete(DeleteBehavior.Cascade);
            b.HasMany(x => x.IdTags).WithOne().HasForeignKey(x => x.TodoItemId).OnDelete(DeleteBehavior.Cascade);
        });

        builder.Entity<Items.TodoItemAttachment>(b => b.HasKey(x => new { x.TodoItemId, x.FileToken }));

        builder.Entity<Items.TodoItemIdTag>(b =>
        {
            b.HasKey(x => new { x.TodoItemId, x.TagId });
            // The tag link has no navigation, only TagId. Deleting a tag removes its links, so
            // items lose the tag instead of blocking the delete.
            b.HasOne<Items.TodoItemTag>().WithMany().HasForeignKey(x => x.TagId).OnDelete(DeleteBehavior.Cascade);
        });

        builder.Entity<Processing.TodoProcess>(b =>
        {
            b.HasMany(x => x.Items).WithOne().HasForeignKey(x => x.TodoProcessId).OnDelete(DeleteBehavior.Cascade);
        });

        builder.Entity<Processing.TodoProcessItem>(b =>
        {
            // An item joins a process at most once, and deleting either the process or the to-do
            // item removes this row.
            b.HasKey(x => new { x.TodoProcessId, x.TodoItemId });
            b.HasOne(x => x.TodoItem).WithMany().HasForeignKey(x => x.TodoItemId).OnDelete(DeleteBehavior.Cascade);
        });

        builder.Entity<Plans.MaintenancePlan>(b =>
        {
            b.HasMany(x => x.Details).WithOne().HasForeignKey(x => x.PlanId).OnDelete(DeleteBehavior.Cascade);
        });

        // One row per device in a plan; adding the same DeviceId twice to one plan violates the
        // key.
        builder.Entity<Plans.MaintenancePlanDetail>(b => b.HasKey(x => new { x.PlanId, x.DeviceId }));

        builder.Entity<Projects.MaintenanceProjectDetail>(b =>
        {
            b.HasMany(x => x.SpareParts).WithOne().HasForeignKey(x => x.ProjectDetailId).OnDelete(DeleteBehavior.Cascade);
            b.HasMany(x => x.Todos).WithOne().HasForeignKey(x => x.ProjectDetailId).OnDelete(DeleteBehavior.Cascade);
        });

        // Spare part names are unique within one project detail, and the key holds no separate id.
        builder.Entity<Projects.ProjectDetailSparePart>(b => b.HasKey(x => new { x.ProjectDetailId, x.Name }));

        builder.Entity<Projects.MaintenanceProjectDetailTodo>(b =>
        {
            // A to-do item links to a project detail at most once, and deleting the item drops the
            // link.
            b.HasKey(x => new { x.ProjectDetailId, x.TodoItemId });
            b.HasOne(x => x.TodoItem).WithMany().HasForeignKey(x => x.TodoItemId).OnDelete(DeleteBehavior.Cascade);
        });

        builder.Entity<Projects.MaintenanceProjectDetailResult>(b =>
        {
            b.HasMany(x => x.Attachments).WithOne().HasForeignKey(x => x.ResultId).OnDelete(DeleteBehavior.Cascade);
        });

        // Same rule as item attachments: a file token appears at most once per result.
        builder.Entity<Projects.MaintenanceProjectDetailResultAttachment>(b => b.HasKey(x => new { x.ResultId, x.FileToken }));

        builder.Entity<ProjectTemplates.ProjectTemplateDetail>(b =>
        {
            b.HasMany(x => x.SpareParts).WithOne().HasForeignKey(x => x.TemplateDetailId).OnDelete(DeleteBehavior.Cascade);
        });

        builder.Entity<ProjectTemplates.ProjectTemplateDetailSparePart>(b => b.HasKey(x => new { x.TemplateDetailId, x.Name }));
    }
}
