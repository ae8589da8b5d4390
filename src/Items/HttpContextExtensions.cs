/*
 * Reads the "Imei" request header from the current HTTP context, returning an empty string when
 * the request does not carry it.
 */
using Microsoft.AspNetCore.Http;

namespace Jalrinix.Todo.Items;

public static class HttpContextExtensions
{
    public static string GetAppCode(this HttpContext httpContext)
    {
        if (httpContext.Request.Headers.ContainsKey("Imei"))
        {
            return httpContext.Request.Headers["Imei"]!;
        }
        return string.Empty;
    }
}
