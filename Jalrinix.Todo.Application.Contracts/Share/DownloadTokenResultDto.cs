/*
 * Wraps one string token as a result object returned to callers.
 */
namespace Jalrinix.Todo.Share.Dtos;

public class DownloadTokenResultDto
{
    public string Token { get; set; }
}
