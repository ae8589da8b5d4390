/*
 * Child entity of a detail result that describes one stored file by token, name, type and size.
 * Its internal constructor means only code in the same assembly, such as
 * MaintenanceProjectDetailResult.AddAttachment, can create one.
 */
using Volo.Abp.Domain.Entities;

namespace Jalrinix.Todo.Projects;

public class MaintenanceProjectDetailResultAttachment : Entity
{
    public Guid ResultId { get; protected set; }

    /// <summary>
    /// FileToken is the key AddAttachment uses to detect duplicates within one result.
    /// </summary>
    public string FileToken { get; protected set; }

    public string? FileName { get; protected set; }

    public string? FileType { get; protected set; }

    public long FileSize { get; protected set; }

    protected MaintenanceProjectDetailResultAttachment()
    {
    }

    internal MaintenanceProjectDetailResultAttachment(Guid resultId, string fileToken, string fileName, string fileType, long fileSize)
    {
        ResultId = resultId;
        FileToken = fileToken;
        FileName = fileName;
        FileType = fileType;
        FileSize = fileSize;
    }
}
