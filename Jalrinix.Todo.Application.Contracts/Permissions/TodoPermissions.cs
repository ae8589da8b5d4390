namespace Jalrinix.Todo.Permissions;

public static class TodoPermissions
{
    /// <summary>
    /// Every name below starts from GroupName. Because these are const, their values are copied
    /// into referencing assemblies at build time, so changing one means rebuilding those
    /// assemblies.
    /// </summary>
    public const string GroupName = "Todo";

    public static class TodoItemSources
    {
        public const string Default = GroupName + ".TodoItemSources";
        public const string Create = Default + ".Create";
        public const string Update = Default + ".Update";
        public const string Delete = Default + ".Delete";
    }

    public static class TodoItemTags
    {
        public const string Default = GroupName + ".TodoItemTags";
        public const string Create = Default + ".Create";
        public const string Update = Default + ".Update";
        public const string Delete = Default + ".Delete";
    }
}
