using Volo.Abp.Domain.Entities;

namespace Jalrinix.Todo.Items;

public class TodoItemAttachment : Entity
{
    public Guid TodoItemId { get; protected set; }

    public string FileToken { get; protected set; }

    public long FileSize { get; protected set; }

    public string? FileName { get; protected set; }

    public string? FileType { get; protected set; }

    protected TodoItemAttachment()
    {
    }

    public TodoItemAttachment(Guid todoItemId, string fileToken, long fileSize, string fileName, string fileType)
    {
        TodoItemId = todoItemId;
        FileToken = fileToken;
        FileSize = fileSize;
        FileName = fileName;
        FileType = fileType;
    }
}
