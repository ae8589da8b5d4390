using Volo.Abp.Application.Dtos;

namespace Jalrinix.Todo.Items.Dtos;

public class TodoItemSourceDto : EntityDto<Guid>
{
    public string Name { get; set; }

    /// <summary>
    /// Token appears only on the read DTO. Neither input DTO can set it, yet
    /// CreateTodoItemDto.SourceToken refers to a source through it.
    /// </summary>
    public string Token { get; set; }

    public string SourceUrl { get; set; }

    public bool Enabled { get; set; }
}

/// <summary>
/// There is no Enabled here, so a source's enabled flag can be set only through
/// UpdateTodoItemSourceDto.
/// </summary>
public class CreateTodoItemSourceDto
{
    public string Name { get; set; }

    public string SourceUrl { get; set; }
}

public class UpdateTodoItemSourceDto
{
    public string Name { get; set; }

    public string SourceUrl { get; set; }

    public bool Enabled { get; set; }
}
